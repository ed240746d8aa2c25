/*
 * Drives the mode-select menu. Each frame it re-reads game data to toggle the offer button and its
 * countdown, the new-items and bitbox notifications, and the locked or unlocked endless mode
 * display. Pressing the offer button logs an analytics event and transitions the offer popup on.
 * Show and Hide run the panel's default transitions.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;

public class ModeSelect : MonoBehaviour
{
	//------------------------------------
	// Inspector Variables
	//------------------------------------

	public GameObject newItemsNotification;
	public GameObject canAffordBitboxNotification;

	[Header("Endless")]
	public GameObject endlessModeLocked;
	public GameObject endlessModeUnlocked;

	[Header("FPP")]
	public GameObject fppButton;
	public PopUp_FPP fppDisplay;
	public UnityEngine.UI.Text fppCountdownText;

	[Header("Advertising")]
	public string advertisementID = "modeSelectRewardedVideo"; // for UnityAds only

	//------------------------------------
	// Static Variables
	//------------------------------------

	public static ModeSelect instance;

	//------------------------------------
	// Member Variables
	//------------------------------------

	Panel panel;

	//------------------------------------
	// Unity Methods
	//------------------------------------

	void Awake()
	{
		instance = this;
		panel = GetComponent<Panel>();
	}

	void OnDestroy()
	{
		instance = null;
	}

    public void Update()
    {
		// These are polled every frame rather than set on change, so they stay in step with game
		// data while the menu is active.
		fppButton.SetActive(GameData.IsFppActive());
		fppCountdownText.text = GameData.GetFppCountdownText();
		newItemsNotification.SetActive(GameData.IsUnlockedItemsNotificationVisible());
		// The notification is shown once the coin count reaches 500 or more.
		canAffordBitboxNotification.SetActive(GameData.GetCoins() >= 500);

        var showEndlessModeTutorial = GameData.ShowEndlessModeTutorial();
		// Exactly one of the two endless displays is active at a time.
		endlessModeLocked.SetActive(showEndlessModeTutorial);
		endlessModeUnlocked.SetActive(!showEndlessModeTutorial);
	}

	//------------------------------------
	// Public Methods
	//------------------------------------

	public void Show()
	{
		panel.Transition(panel.defaultOnTransition);
	}

	public void Hide()
	{
		panel.Transition(panel.defaultOffTransition);
	}

	public void OnFppButtonPressed()
	{

        var eventName = "FPP";
        var eventData = new Dictionary<string, object>();
        // Shares the FPP event name with the Buy and Exit presses in PopUp_FPP; the Button Pressed
        // value tells the three sources apart.
        eventData.Add("Button Pressed", "From Menu");
        Analytics.CustomEvent(eventName, eventData);
        fppDisplay.GetComponent<Panel>().Transition("On");
	}

	public void ShowExitPopup()
	{
		Popup_Quit.Show();
	}
}
