/*
 * Runs the end-of-match results screen. Show fills in names and scores, then after
 * prizePanelDisplayDelay seconds either offers an item prize to claim through bitboxOpen or shows
 * Next. Next animates the exp bar, then the level-up screen if the level changes, then the coin
 * bar, which starts paused. The coin bar's completion commits coins and opens the rewarded-video
 * and bitbox panels. GetReward rebuilds the reward on every call, and the exit paths may play an
 * interstitial before returning to the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class Results_Screen : MonoBehaviour
{
	//------------------------------------
	// Inspector Variables
	//------------------------------------

	[Header("UI Screens")]
	public BitboxOpen bitboxOpen;
	public CharacterSelect2D characterSelect;
    public CharacterSelect3D characterSelect3D;
	public LevelUp_Screen levelUpScreen;

	[Header("Win Details")]
	public Text loseGameSetMatch;
	public Text loseOpponentName;
	public Text loseOpponentScore;
	public Text loseOpponentScoreName;
	public Text losePlayerScore;
	public Text losePlayerScoreName;
	public GameObject loseButtonRestart;
    public GameObject loseButtonRestartCoins;
	public GameObject loseButtonExit;
	public GameObject loseButtonContinue;

	[Header("Lose Details")]
	public Text winGameSetMatch;
	public Text winPlayerName;
	public Text winOpponentScore;
	public Text winOpponentScoreName;
	public Text winPlayerScore;
	public Text winPlayerScoreName;
	public GameObject nextButton;
	public GameObject continueButton;
	public GameObject claimPrizeNode;
	public LevelUp_ProgressBar progressBarExp;
	public BitBox_ProgressBar progressBarCoins;

	[Header("BitboxReward")]
	public BitBox_UnlockPanel bitboxUnlockPanel;
	public GameObject bitboxUnlockPanelLocked;

	[Header("Advertising")]
	public GameObject watchVideo;
	public GameObject watchVideoLocked;
	public GameObject watchVideoUnlocked;
	public string advertisementID = "rewardedVideoResultsScreen"; // for UnityAds only
	public string interstitialID = "endOfRoundInterstitial"; // for UnityAds only

	//------------------------------------
	// Constants
	//------------------------------------

	public const float REWARD_CHANCE_COIN = 0.5f;
	public const float REWARD_CHANCE_ITEM = 1.0f;

	//------------------------------------
	// Member Variables
	//------------------------------------
	[HideInInspector]
	public bool playerDidWin;
	[HideInInspector]
	public bool hasShownVideo;

	/// <summary>
	/// Holds the tutorial check from Show, because that check is ended straight away and
	/// OnPrizeClaimed needs the answer later.
	/// </summary>
	bool shouldShowPRTutorial; // only for challenge mode gauntlet
	/// <summary>
	/// Seconds between the screen appearing and the prize controls being set up.
	/// </summary>
	public float prizePanelDisplayDelay = 2f;

	//------------------------------------
	// Public Methods
	//------------------------------------

	// display to results screen

	public void Show(bool playerWins)
	{
        // should show PR tutorial

        if (GameData.ShowTutorialChallengeMatch1())
        {
			GameData.EndTutorialChallengeMatch1();
            shouldShowPRTutorial = true;
        }
        else
        {
            shouldShowPRTutorial = false;
        }

		// data 

		playerDidWin = playerWins;
        hasShownVideo = false;

		// display

		gameObject.SetActive(true);
		GetComponent<Panel>().Transition(GetComponent<Panel>().defaultOnTransition);
		// The animator trigger picks the win or lose sequence.
		GetComponent<Animator>().SetTrigger(playerDidWin ? "Win" : "Lose");

		// Both stay hidden until the prize controls or the finished coin bar bring them up.
		nextButton.SetActive(false);
        continueButton.SetActive(false);

		if (playerDidWin)
		{
			winPlayerName.text = TennisCourt.instance.player.basePlayer.characterData.name.ToUpper();
			winOpponentScore.text = ScoreBoard.instance.opponentScore.ToString();
			winPlayerScore.text = ScoreBoard.instance.playerScore.ToString();
			winOpponentScoreName.text = TennisCourt.instance.opponent.basePlayer.characterData.name.ToUpper();
			winPlayerScoreName.text = winPlayerName.text;
		}
		else
		{
			loseOpponentName.text = TennisCourt.instance.opponent.basePlayer.characterData.name.ToUpper();
			loseOpponentScore.text = ScoreBoard.instance.opponentScore.ToString();
			losePlayerScore.text = ScoreBoard.instance.playerScore.ToString();
			loseOpponentScoreName.text = loseOpponentName.text;
			losePlayerScoreName.text = TennisCourt.instance.player.basePlayer.characterData.name.ToUpper();

			// disable restart button if we're playing endless mode

			var endless = GameState.instance.playingEndlessMode;

			// In endless mode a loss offers only Continue, and otherwise Restart and Exit; the
			// coin restart button is always hidden here.
			loseButtonRestart.gameObject.SetActive(!endless);
			loseButtonRestartCoins.gameObject.SetActive(false);
			loseButtonExit.gameObject.SetActive(!endless);
			loseButtonContinue.gameObject.SetActive(endless);
		}

		// prize panel

		StartCoroutine(PrizeClaimDelay(playerDidWin));
	}

    IEnumerator PrizeClaimDelay(bool playerWins)
    {
        yield return new WaitForSeconds(prizePanelDisplayDelay);
        InitialisePrizeClaimingControls(playerWins);
    }

	// restart

	public void RestartPressed()
	{
        // display title animation

        ActionCamera.instance.SetMainMenu(true);

        // restart the match

        GameState.instance.StartMatch(GameState.instance.playingEndlessMode, GameState.instance.playingSummerSlam);
	}

	// claim prize

	public void ClaimPrizePressed()
	{
		// bitboxOpen receives a freshly built reward and calls OnPrizeClaimed back when done.
		bitboxOpen.Show(OnPrizeClaimed, GetReward());
        claimPrizeNode.SetActive(false);
    }

	public void OnPrizeClaimed()
	{
		// endless mode

        if (GameState.instance.playingEndlessMode)
		{
			// go direct to next endless mode match

			GetComponent<Animator>().Play("Win_Off");
			// Endless mode skips the tutorial and standard branches and goes straight into the exp
			// and coin bars.
			NextPressed();
		}
		// first PR tutorial

		else if (shouldShowPRTutorial)
		{
		    TutorialScreens.ShowFirstPRTutorial(OnFirstTutorialPopupDimissed);
		}
		// standard progression

		else
		{
            // no item reward, just show the next and continue buttons

			InitialisePrizeClaimingControls(false);
		}
	}

    public void OnFirstTutorialPopupDimissed()
    {
		TutorialScreens.ShowSecondPRTutorial(OnSecondTutorialPopupDismissed);
    }

    public void OnSecondTutorialPopupDismissed()
    {
        // Runs after the second tutorial popup; character select opens after a half-second wait.
        StartCoroutine(LaunchCharacterSelect());
    }

    public void OnReturnFromCharacterSelectScreen()
    {
        // restore results screen

        gameObject.SetActive(true);
        // Undoes what LaunchCharacterSelect hid or switched on, then carries on as if Next had
        // been pressed.
        TennisCourt.instance.player.gameObject.SetActive(true);
        TennisCourt.instance.opponent.gameObject.SetActive(true);
        ActionCamera.instance.logoCamera.SetActive(false);

        // skip through to next stage (endless mode level or whatever)

		GetComponent<Animator>().Play("Win_Off");
		NextPressed();

        // set flag

        characterSelect.shouldReturnToResultsScreen = false;
    }

    IEnumerator LaunchCharacterSelect()
    {
        yield return new WaitForSeconds(0.5f);

        characterSelect3D.gameObject.SetActive(true);
        characterSelect3D.GetComponent<Panel>().Transition("On");
        characterSelect.gameObject.SetActive(true);
        characterSelect.GetComponent<Panel>().Transition("On");
        // Initialise runs before LaunchHatTutorial, once both panels are active and transitioning
        // on.
        characterSelect.Initialise();
        characterSelect.LaunchHatTutorial();

        // set flag

        characterSelect.shouldReturnToResultsScreen = true;

        // hide self and set background photo

        gameObject.SetActive(false);
        // Hiding both players and enabling the logo camera sets the background behind character
        // select.
        TennisCourt.instance.player.gameObject.SetActive(false);
        TennisCourt.instance.opponent.gameObject.SetActive(false);
        ActionCamera.instance.logoCamera.SetActive(true);
    }

	public void NextPressed()
    {
        var characterData = GameData.SelectedCharacter();
		var reward = GetReward();

		// exp progress bar

		var expStart = GameData.GetExpPoints(characterData);
		// A null reward counts as 0 exp. For example, 120 exp plus a 30 exp reward runs the bar
		// from 120 to 150; the exp is saved only later, in ProgressBarComplete_Exp.
		var expEnd = expStart + (reward == null ? 0 : reward.exp);

		progressBarExp.Trigger(ProgressBarComplete_Exp, expStart, expEnd, characterData.quality);

		// coins progress bar

		var coinsStart = GameData.GetCoins();
        // The same null rule applies to coins; the coin total is saved in
        // ProgressBarComplete_Coins.
        var coinsEnd = coinsStart + (reward == null ? 0 : reward.coins);

		// The coin bar is triggered now with its final range but paused at once, so it waits until
		// LevelUpSequence_Complete unpauses it.
		progressBarCoins.Trigger(ProgressBarComplete_Coins, coinsStart, coinsEnd);

		// coins progress bar needs to wait until the exp progress bar has completed

		progressBarCoins.SetPaused(true);
    }

	public void ExitPressed()
	{
		if (
			GameData.ShowAds()
			&& GameData.CanShowInterstitial()
			&& AdManager.InterstitialAdAvailable()
		)
		{
			// Both callbacks are the same, so the exit goes ahead whether or not the ad plays
			// through.
			AdManager.ShowIntersitialAd(OnInterstitialFinished, OnInterstitialFinished);
		}
		else
		{
			OnInterstitialFinished();
		}
	}

	void OnInterstitialFinished()
	{
        // data

        if (GameData.CanShowInterstitial())
		{
			GameData.OnAdvertisementShown();
		}

        // delay for a bit to allow the ad to totally dismiss

        StartCoroutine(OnInterstitialFinished_Delay(0.25f));
	}

    IEnumerator OnInterstitialFinished_Delay(float time)
    {
        yield return new WaitForSeconds(time);
        // Puts the animator in its off state before the screen closes.
        GetComponent<Animator>().Play("Off_Idle");
		CloseRewardsScreen();
    }

	public void ExitPressed_LoseScreen()
	{
		if (
			GameData.ShowAds() 
			&& GameData.CanShowInterstitial() 
			&& AdManager.InterstitialAdAvailable()
		)
		{
			AdManager.ShowIntersitialAd(OnInterstitialFinished_LoseScreen, OnInterstitialFinished_LoseScreen);
		}
		else
		{
            OnInterstitialFinished_LoseScreen();
		}
	}

    void OnInterstitialFinished_LoseScreen()
    {
        // data

        if (GameData.CanShowInterstitial())
		{
			GameData.OnAdvertisementShown();
		}

        // delay for a bit to allow the ad to totally dismiss

        StartCoroutine(OnInterstitialFinished_LoseScreen_Delay(0.25f));
    }

    IEnumerator OnInterstitialFinished_LoseScreen_Delay(float time)
    {
        yield return new WaitForSeconds(time);
        GetComponent<Animator>().Play("Off_Idle");
		// The lose path goes straight to the main menu without CloseRewardsScreen, so endless mode
		// never advances from here.
		GameState.instance.ReturnToMainMenu();
    }

	public void ProgressBarComplete_Exp()
	{
		var characterData = GameData.SelectedCharacter();
		var reward = GetReward();
		// This is read before AddExpPoints below, so expStart is still the pre-reward total and
		// the level comparison can see a change.
		var expStart = GameData.GetExpPoints(GameData.SelectedCharacter());
		var expEnd = expStart + (reward == null ? 0 : reward.exp);

		var levelStart = GameData_ExpCurve.CalculateLevel(expStart, characterData.quality);
		var levelEnd = GameData_ExpCurve.CalculateLevel(expEnd, characterData.quality);

		// A different end level shows the level-up screen; otherwise the coin bar is resumed
		// directly.
		if (levelStart != levelEnd)
		{
			levelUpScreen.Show(LevelUpSequence_Complete, expStart, expEnd);
		}
		else
		{
			LevelUpSequence_Complete();
		}

		// Saved after the level check, since reading the exp after this call would already include
		// the reward.
		GameData.AddExpPoints(characterData, reward == null ? 0 : reward.exp);
	}

	public void ProgressBarComplete_Coins()
	{
		var reward = GetReward();
		// Commits the coins the bar has just animated, before the bitbox panel below is built.
		GameData.AdjustCoinCount(reward == null ? 0 : reward.coins);

		GetComponent<Animator>().SetTrigger("Rewards_UnlockOn");
		InitialiseAdvertismentPanel();
		InitialiseBitboxPanel();
		continueButton.SetActive(true);
		continueButton.GetComponent<Button>().interactable = true;
	}

	public void LevelUpSequence_Complete()
	{
		// A half-second pause before the coin bar resumes, whichever path reached here.
		StartCoroutine(StartAnimatingCoinsProgressBar(0.5f));
	}

	IEnumerator StartAnimatingCoinsProgressBar(float delay)
	{
		yield return new WaitForSeconds(delay);

		// start coins progress bar

		progressBarCoins.SetPaused(false);
		progressBarCoins.PlayTickSFX();
	}

	void InitialisePrizeClaimingControls(bool playerWins)
	{
		// show claim prize button

        if (playerWins)
        {
			// get reward

			var reward = GetReward();

			// Random.value lies between 0 and 1 inclusive, so an itemChance of 1.0 always passes
			// and 0.25 passes about a quarter of the time.
			if (reward != null && Random.value <= reward.itemChance)
			{
				// no point showing if they already have the item

                var characterDisplayed = false;
                var racketDisplayed = false;
                var hatDisplayed = false;

				// Only a locked item is offered; an unlocked item or an unknown itemType leaves
				// all three flags false and falls through to the Next button.
				switch (reward.itemType)
				{
                    case "character": characterDisplayed = !GameData.IsCharacterUnlocked(reward.itemName); break;
                    case "racket": racketDisplayed = !GameData.IsRacketUnlocked(reward.itemName); break;
                    case "hat": hatDisplayed = !GameData.IsHatUnlocked(reward.itemName); break;
				}

				if (characterDisplayed || racketDisplayed || hatDisplayed)
				{
                    // prize claim sequence

                    AudioController.Play("UI_Reward");
                    // This loop keeps playing until the next GetReward call stops it.
                    AudioController.Play("UI_Reward_Lp");
                    ActionCamera.instance.logoCamera.SetActive(true);
                    claimPrizeNode.SetActive(true);
                    claimPrizeNode.GetComponent<Animator>().SetTrigger("On");
                    // Next stays disabled until the prize is claimed, and the return skips the
                    // standard controls.
                    nextButton.GetComponent<Button>().interactable = false;

					// exit

					return;
				}
			}
        }

        // standard ui controls

		claimPrizeNode.GetComponent<Animator>().SetTrigger("Off");
        nextButton.GetComponent<Button>().interactable = true;
        nextButton.SetActive(true);
   }

	/// <summary>
	/// Rebuilds the reward on each call instead of caching it; every call also stops the reward
	/// loop sound started in InitialisePrizeClaimingControls.
	/// </summary>
	GameData.RewardData GetReward()
	{
        // stop audio

		AudioController.Stop("UI_Reward_Lp");

		// custom reward for endless mode

		if (TennisCourt.instance.isEndlessMode)
		{
			// come up with a custom prize for this stage

			var currentStage = GameData_EndlessMode.CurrentEndlessStage();
			// Rewards are read for the stage after the current one; for example, a current stage
			// of 4 reads the entry for stage 5.
			var stageRewards = GameData_EndlessMode.instance.FindRewardForStageNumber(currentStage + 1);

			// if we ran out, just return experience

			if (stageRewards == null)
			{
				// With no entry, the reward is the current stage's exp alone, with no coins or
				// item.
				return new GameData.RewardData
				{
					exp = GameData_EndlessMode.instance.currentStageData.expReward
				};
			}

			// construct reward data
            
			var reward = new GameData.RewardData();

			reward.exp = GameData_EndlessMode.instance.currentStageData.expReward;
			// Coins come from altCoinReward but are zeroed below when the stage still has an item
			// to unlock.
			reward.coins = stageRewards.altCoinReward;

			if (!stageRewards.alreadyUnlocked)
			{
				// The item type goes to the first non-empty name in the order character, racket,
				// hat; an empty character and a named racket give a racket reward.
				reward.itemType = stageRewards.character != string.Empty ? "character" : 
								  stageRewards.racket != string.Empty ? "racket" : "hat";

                reward.itemName = stageRewards.character != string.Empty ? stageRewards.character :
								  stageRewards.racket != string.Empty ? stageRewards.racket : stageRewards.hat;

				// A stage item is always offered, with no coins alongside it.
				reward.itemChance = REWARD_CHANCE_ITEM;
				reward.coins = 0;
			}

			return reward;
		}
		// default reward
		else
		{
			// Callers treat a null event reward as zero exp and zero coins.
			return TennisCourt.instance.currentEvent.reward;
		}
	}

	public void CloseRewardsScreen()
	{
		// return to main menu

		if (TennisCourt.instance.isEndlessMode)
		{
			// advance to next level

			if (playerDidWin)
			{
				// Endless mode advances a stage only after a win; after a loss the stage is left
				// where it was.
				GameData_EndlessMode.Advance();
			}

			// return to main menu

			GetComponent<Panel>().Transition(GetComponent<Panel>().defaultOffTransition);
			GameState.instance.ReturnToMainMenu();
		}
		else
		{
			GameState.instance.ReturnToMainMenu();

		}
    }

	//------------------------------------
	// Private Methods
	//------------------------------------

	public void InitialiseBitboxPanel()
	{
		// try to align the reward level of the bitbox to that of our progress bar

		for (var i = progressBarCoins.unlockQuality; i >= 0; i--)
		{
            // randomly select a character/racket/hat to display

            var character = BitboxStore.GetRandomLockedCharacter(i);
            // The search runs from the coin bar's unlockQuality down to 0 and uses the first
            // quality with any locked character, racket or hat. For example, with unlockQuality 2,
            // nothing left at 2 and a racket at 1, the panel is set for quality 1.
            var racket = BitboxStore.GetRandomLockedRacket(i);
            var hat = BitboxStore.GetRandomLockedHat(i);

            // no valid unlockables

            if (character == null && racket == null && hat == null)
            {
                // the current quality doesn't have any left, try a lesser quality
                continue;
            }

            // valid unlockables

            bitboxUnlockPanel.Trigger(i, character, racket, hat);
			bitboxUnlockPanelLocked.SetActive(false);
            return;
        }

		// if we've exhausted the loop then just show the locked bitbox
        
		bitboxUnlockPanel.TriggerLocked();
        // Reached when no quality from unlockQuality down to 0 has anything locked, which includes
        // a negative unlockQuality.
        bitboxUnlockPanelLocked.SetActive(true);
	}

	public void OnBitBoxOpenSequenceComplete()
	{
		// The bar is reset to the saved coin total after the box is opened, then the panel is
		// rebuilt for whatever is still locked.
		progressBarCoins.RefreshDisplay(GameData.GetCoins());
		InitialiseBitboxPanel();
	}

	public void InitialiseAdvertismentPanel()
	{
        // The offer opens only if ads are on, a rewarded video is ready, and none has been shown
        // on this screen.
        var showAds = GameData.ShowAds() && AdManager.IncentivizedAdAvaialable() && !hasShownVideo;
        watchVideoLocked.SetActive(!showAds);
        watchVideoUnlocked.SetActive(showAds);
	}

	public void WatchAdvertisement()
	{
		// The same handler is passed for both failure callbacks.
		AdManager.ShowVideoAd(WatchAdvertismentResult, WatchAdFailed, WatchAdFailed);
        GameData.OnAdvertisementShown();
	}

	void WatchAdvertismentResult()
	{
        // coins

		var coinsStart = GameData.GetCoins();
		GameData.AdjustCoinCount(GameData.instance.coinsAwardedForWatchingVideo);
		// The total is read before the award, so the bar runs from the old count to the new one;
		// for example, 400 plus an award of 50 runs from 400 to 450. Unlike the bar's first run
		// from NextPressed, no completion callback is passed.
		progressBarCoins.Trigger(null, coinsStart, GameData.GetCoins());

        // reset bitbox panel

		watchVideoLocked.SetActive(true);
		// The offer is locked once a video has paid out.
		watchVideoUnlocked.SetActive(false);

        // data

        GameData.OnAdvertisementShown();

		// analytics

        var eventName = "Rewarded Ad";
        var eventData = new Dictionary<string, object>();
        eventData.Add("Location", "Results Screen");
        Analytics.CustomEvent(eventName, eventData);
	}

	void WatchAdFailed()
	{
        // reset bitbox panel

        watchVideoLocked.SetActive(true);
        // Any failure locks the offer as well.
        watchVideoUnlocked.SetActive(false);

		// data

        GameData.OnAdvertisementShown();
	}
}
