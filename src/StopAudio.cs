using UnityEngine;

/// <summary>
/// Stops an audio clip by ID (e.g. from a button)
/// </summary>
public class StopAudio : MonoBehaviour
{
    public void StopClip(string id)
    {
        AudioController.Stop(id);
    }
}
