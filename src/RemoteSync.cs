/*
 * Holds ad settings, defaulting to a cooldown of 90 and no banner, and refreshes them whenever
 * Unity Remote Settings reports an update.
 */
using UnityEngine;

public class RemoteSync : MonoBehaviour 
{
	public static int InterstitialCooldown { get; private set; }
	public static bool BannerAd { get; private set; }

	void Awake()
    {
		InterstitialCooldown = 90;
		BannerAd = false;
		RemoteSettings.Updated += new RemoteSettings.UpdatedEventHandler(UpdateRemoteSettings);
    }

	void OnDestroy()
	{
		RemoteSettings.Updated -= new RemoteSettings.UpdatedEventHandler(UpdateRemoteSettings);
	}

	void UpdateRemoteSettings()
    {
		// Current values are passed as defaults, so a missing key keeps the previous setting.
		InterstitialCooldown = RemoteSettings.GetInt("InterstitialCooldown", InterstitialCooldown);
		BannerAd = RemoteSettings.GetBool("BannerAd", BannerAd);
	}
}
