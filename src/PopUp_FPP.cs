/*
 * Runs the purchase popup for the limited offer. It keeps its countdown current, logs analytics
 * for Buy and Exit, and starts the purchase behind a connecting popup. On success it records the
 * purchase, refreshes the mode-select character preview and names the unlocked character in a
 * generic popup. On failure it shows an error whose dismissal brings this popup back.
 */
using System.Collections.Generic;
using UnityEngine.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class PopUp_FPP : MonoBehaviour
{
	//------------------------------------
	// Inspector Variables
	//------------------------------------

	public Text countdownText;

	//------------------------------------
	// Unity Methods
	//------------------------------------

	void Update()
	{
		if (GameData.IsFppActive() && countdownText != null)
		{
			countdownText.text = GameData.GetFppCountdownText();
		}

		// This is set again every frame, so any change to the canvas group's raycast blocking
		// lasts at most one frame.
		GetComponent<CanvasGroup>().blocksRaycasts = true;
	}

    //------------------------------------
    // Public Methods
    //------------------------------------

    public void OnBuyButtonPressed()
	{
        var eventName = "FPP";
        var eventData = new Dictionary<string, object>();
        eventData.Add("Button Pressed", "Buy");
        Analytics.CustomEvent(eventName, eventData);

        gameObject.SetActive(false);
		PopUp_Connecting.Show();

		var productName = "FPP";

		// Both callbacks hide the connecting popup, so it stays up until the purchase outcome
		// arrives.
		PurchaseHandler.BuyProduct(productName, OnPurchaseComplete, PurchaseFailed);		
		gameObject.SetActive(false);
	}

	public void OnExitButtonPressed()
	{
		var eventName = "FPP";
        var eventData = new Dictionary<string, object>();
        eventData.Add("Button Pressed", "Exit");
        Analytics.CustomEvent(eventName, eventData);
		gameObject.SetActive(false);
		GetComponent<Panel>().Transition("Off");
	}

	void OnPurchaseComplete(string succeeded)
	{
		PopUp_Connecting.Hide();

		AudioController.Play("UI_Purchase");
		GameData.FppPurchaseComplete();
		ModeSelect_CharacterDisplay.instance.Refresh();

		// The characters list is indexed by the offer's character id, read after
		// FppPurchaseComplete has been recorded.
		var character = GameData.instance.characters[GameData.GetFppCharacterID()];

        PopUp_Generic.Show("Success", character.name + " Unlocked!", "Ok", OnFppSuccessPopupDismissed);
	}

	void PurchaseFailed(string failed)
	{
		PopUp_Connecting.Hide();
		AudioController.Play("Out");

		var message = "Could Not Complete Purchase";

		PopUp_Generic.Show("Error", message, "OK", OnFppFailedPopupDismissed);
	}

    void OnFppSuccessPopupDismissed()
    {

    }

	void OnFppFailedPopupDismissed()
	{
		// Re-opens the offer so the player can try the purchase again.
		GetComponent<Panel>().Transition("On");
	}
}
