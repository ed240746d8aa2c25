// Stand-in for the Heyzap ad network: an ad is always ready, a video plays to its end at once;
// shows are logged, nothing is displayed.
namespace Heyzap
{
	public class HZInterstitialAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static AdDisplayListener listener;

		/// <summary>
		/// Always true in this stub, unlike Heyzap, which reports whether an ad has been fetched
		/// and is ready.
		/// </summary>
		public static bool IsAvailable() { return true; }

		public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }

		public static void Show()
		{
			UnityEngine.Debug.Log("[ads] interstitial shown");
			if (listener == null) return;
			listener("show", "default");
			listener("hide", "default");
		}
	}

	public class HZIncentivizedAd
	{
		public delegate void AdDisplayListener(string state, string tag);

		static AdDisplayListener listener;

		public static bool IsAvailable() { return true; }

		public static void SetDisplayListener(AdDisplayListener displayListener) { listener = displayListener; }

		public static void Show()
		{
			// The listener is called at once with a complete result, unlike Heyzap, which shows
			// the video and can report incomplete or failed.
			UnityEngine.Debug.Log("[ads] rewarded video shown to its end");
			if (listener == null) return;
			listener("show", "default");
			listener("incentivized_result_complete", "default");
			listener("hide", "default");
		}
	}

	public class HZBannerShowOptions
	{
		public string Position;
	}

	public class HZBannerAd
	{
		public static bool IsShowing;

		public static void ShowWithOptions(HZBannerShowOptions options)
		{
			IsShowing = true;
			UnityEngine.Debug.Log("[ads] banner shown" + (options != null && options.Position != null ? " at " + options.Position : ""));
		}

		public static void Destroy()
		{
			IsShowing = false;
			UnityEngine.Debug.Log("[ads] banner destroyed");
		}
	}
}
