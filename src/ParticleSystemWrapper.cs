using UnityEngine;

/// <summary>
/// If none of the ParticleSystems in the GameObject's children are playing, it destroys itself.
/// Useful for managing when particle effects should be destroyed
/// </summary>
public class ParticleSystemWrapper : MonoBehaviour
{
	private ParticleSystem[] particleSystems;
	
	private void Awake()
	{
		particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);
	}

	private void Update ()
	{
		bool isPlaying = true;
		if(particleSystems != null)
		{
			foreach(ParticleSystem system in particleSystems)
			{
				if(system.isPlaying)
					isPlaying = false;
			}
		}

		if(isPlaying)
		{
			Destroy(gameObject);
		}
	}
}
