/*
 * Handles the in-match pause menu. Enabling it hides the HUD pause button and disabling it brings
 * the button back, while its methods pause or resume the match and track whether the menu is
 * showing. Exit may first play an interstitial ad, then returns to the main menu and clears the
 * match. Restart starts a new match with the current endless and summer slam flags.
 */
using UnityEngine;

public class PauseMenu : MonoBehaviour
{
    //------------------------------------
    // Static Variables
    //------------------------------------

    public static PauseMenu instance;

    //------------------------------------
    // Public Properties
    //------------------------------------

	public bool isShowing { get; private set; }

    //------------------------------------
    // Unity Methods
    //------------------------------------

    public void Awake()
    {
        instance = this;
		isShowing = false;
    }

	public void OnDestroy()
    {
        instance = null;
    }

	void OnEnable()
	{
		HUD.instance.ShowOrHidePauseButtion(false);
	}

    void OnDisable()
    {
        HUD.instance.ShowOrHidePauseButtion(true);
    }

	//------------------------------------
	// Public Methods
	//------------------------------------

	public void OnPauseButtonPressed()
	{
		// pause the match

		TennisCourt.instance.PauseMatch(true);

		// set flag

		isShowing = true;
	}

    public void OnPause()
    {
        // Stops the panel from being shown and the match paused a second time while the menu is
        // already up.
        if (isShowing)
        {
            return;
        }

		// show panel

		var panel = GetComponent<Panel>();
		panel.Transition(panel.defaultOnTransition);

		// pause the match

		TennisCourt.instance.PauseMatch(true);

		// set flag

		isShowing = true;
    }

	public void OnUpause()
	{
		// unpause the match

		TennisCourt.instance.PauseMatch(false);

		// set flag

		isShowing = false;
	}

	//------------------------------------
	// Public Methods
	//------------------------------------

	public void RestartPressed()
	{
        // display title animation

        ActionCamera.instance.SetMainMenu(true);

        // restart the match

        GameState.instance.StartMatch(GameState.instance.playingEndlessMode, GameState.instance.playingSummerSlam);
	}

	public void ExitPressed()
	{
		if (
			GameData.ShowAds() 
			&& GameData.CanShowInterstitial() 
			&& AdManager.InterstitialAdAvailable()
		)
		{
			// The same method is passed for both callbacks, so the exit goes ahead whether the ad
			// finishes or fails.
			AdManager.ShowIntersitialAd(ExitPressedAfterAd, ExitPressedAfterAd);
		}
		else
		{
            ExitPressedAfterAd();
		}
	}

	void ExitPressedAfterAd()
	{
		// data

		if (GameData.CanShowInterstitial())
		{
			GameData.OnAdvertisementShown();
		}

		// return to main menu

		GameState.instance.ReturnToMainMenu();
		// Unpausing also resets isShowing, so the next OnPause shows the panel again.
		OnUpause();
		ServeGauge.Hide(false);
		ChargeGauge.Hide(false);
		// The gauges are hidden and the match cleared after the return to the main menu has
		// started.
		TennisCourt.instance.ClearMatch();
	}
}
