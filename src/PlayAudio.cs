using UnityEngine;

/// <summary>
/// Plays an audio clip by ID (e.g. from a button)
/// </summary>
public class PlayAudio : MonoBehaviour
{
    public void PlayClip(string id)
    {
        AudioController.Play(id);
    }
}
