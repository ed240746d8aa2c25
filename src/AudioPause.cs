using UnityEngine;

/// <summary>
/// The saved sound on/off setting
/// </summary>
public class AudioPause
{
    public static bool IsAudioEnabled()
    {
        return PlayerPrefs.GetInt("audio_enabled", 1) != 0;
    }
}
