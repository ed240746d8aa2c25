/// <summary>
/// Audio helpers
/// </summary>
public class AudioUtil
{
    /// <summary>
    /// Play an audio ID, ignoring empty IDs
    /// </summary>
    public static void Play(string id)
    {
        if (!string.IsNullOrEmpty(id))
        {
            AudioController.Play(id);
        }
    }
}
