using Heyzap;

/// <summary>
/// Wrapper over the ad network: interstitials, rewarded videos and the banner
/// </summary>
public class AdManager
{
    public static bool IncentivizedAdAvaialable()
    {
        return HZIncentivizedAd.IsAvailable();
    }

    public static bool InterstitialAdAvailable()
    {
        return HZInterstitialAd.IsAvailable();
    }

    /// <summary>
    /// Show an interstitial: done when it closes, failed if it could not be shown
    /// </summary>
    public static void ShowIntersitialAd(System.Action done, System.Action failed)
    {
        bool finished = false;

        HZInterstitialAd.SetDisplayListener((string state, string tag) =>
        {
            if (finished)
            {
                return;
            }

            if (state == "hide")
            {
                finished = true;
                done();
            }
            else if (state == "failed")
            {
                finished = true;
                failed();
            }
        });

        HZInterstitialAd.Show();
    }

    /// <summary>
    /// Show a rewarded video: completed when watched to the end, skipped if closed early, failed if it could not be shown
    /// </summary>
    public static void ShowVideoAd(System.Action completed, System.Action failed, System.Action skipped)
    {
        bool finished = false;

        HZIncentivizedAd.SetDisplayListener((string state, string tag) =>
        {
            if (finished)
            {
                return;
            }

            System.Action callback = null;

            if (state == "incentivized_result_complete")
            {
                callback = completed;
            }
            else if (state == "incentivized_result_incomplete")
            {
                callback = skipped;
            }
            else if (state == "failed")
            {
                callback = failed;
            }
            else
            {
                return;
            }

            finished = true;

            if (callback != null)
            {
                callback();
            }
        });

        HZIncentivizedAd.Show();
    }

    /// <summary>
    /// Show the banner at the bottom of the screen
    /// </summary>
    public static void ShowBannerAd()
    {
        HZBannerShowOptions options = new HZBannerShowOptions();
        options.Position = "bottom";
        HZBannerAd.ShowWithOptions(options);
    }
}
