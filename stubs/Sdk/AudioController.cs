// Stand-in for the audio toolkit's AudioController: an audio device stand-in that keeps what is
// playing and whether sound is muted; nothing is heard.
using System.Collections.Generic;

public class AudioController
{
	public static HashSet<string> Playing = new HashSet<string>();
	public static List<string> Played = new List<string>();
	public static bool IsMuted;

	public static void Play(string audioID)
	{
		if (string.IsNullOrEmpty(audioID)) return;
		Playing.Add(audioID);
		Played.Add(audioID);
	}

	public static void Stop(string audioID)
	{
		if (string.IsNullOrEmpty(audioID)) return;
		Playing.Remove(audioID);
	}

	public static void MuteSound(bool mute) { IsMuted = mute; }
}
