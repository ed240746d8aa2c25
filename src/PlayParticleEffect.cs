/*
 * Plays the listed particle systems, either those whose GameObject name equals a given name or all
 * of them, and skips empty slots.
 */
using UnityEngine;

public class PlayParticleEffect : MonoBehaviour
{
	public ParticleSystem[] targets;

	public void Play(string pfxName)
	{
		for(int i = 0; i < targets.Length; i++)
		{
			if (targets[i] == null)
			{
				continue;
			}

			if(targets[i].gameObject.name == pfxName)
				targets[i].Play();
		}
	}

	public void PlayAll()
	{
		for(int i = 0; i < targets.Length; i++)
		{
			if (targets[i] != null)
				targets[i].Play();
		}
	}
}
