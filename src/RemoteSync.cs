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

	void UpdateRemoteSettings()
    {
		InterstitialCooldown = RemoteSettings.GetInt("InterstitialCooldown");
		BannerAd = RemoteSettings.GetBool("BannerAd");
	}
}
