using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.Analytics;

public class CoinStore : MonoBehaviour
{
    public static CoinStore inst = null;
    [System.Serializable]
    public class IAPButton {
        public string iapPurchaseID;
        public int coinsAwarded;
        public Text textPurchasePrice;
        public Text textCoinsAwarded;
    };

    public CoinDisplay coinDisplay;
    public CharacterSelect2D characterSelect;

	[Header("Advertising")]
    public GameObject watchAdButton;
    public string advertisementID = "rewardedVideoResultsScreen";
    public int coinsRewarded = 50;

	[Header("IAP")]
	public List<IAPButton> buttons;

    private int indexOfPurchasedCoinPack;
	[HideInInspector] public bool shouldReturnToCharacterSelectScreen = false;

    // Timer used to hide the cion store during startup. This is because the coin store is only needed if the player runs out of coins. Optimisation.
    private bool performInitialHide = true;
    private float initialHideTimer = 0.5f;

	void Awake()
	{
        inst = this;
	}

	void Update()
	{
        // Perform optimised initial hide
        initialHideTimer -= Time.deltaTime;
        if (initialHideTimer <= 0f && performInitialHide)
        {
            gameObject.SetActive(false);
            performInitialHide = false;
        }

		// Update button labels
		for(int i = 0; i < buttons.Count;++i)
		{
			buttons[i].textCoinsAwarded.text = buttons[i].coinsAwarded.ToString();
			buttons[i].textPurchasePrice.text = GameData.GetIAPPrice(buttons[i].iapPurchaseID);

		}

        // Show or hide the watch ad button
        watchAdButton.SetActive(GameData.ShowAds() && AdManager.IncentivizedAdAvaialable());
    }

    // Exit the coin store and set input state
    public void OnExitCoinStore()
    {
        coinDisplay.OnExitCoinStore();

		// The coin store was activated as a result of an attempt to purchase an item using coins. Go back to the Char Select screen after this.
		if(shouldReturnToCharacterSelectScreen)
        {
            characterSelect.OnReturnFromCoinStore();
            shouldReturnToCharacterSelectScreen = false;
        }

		// Analytics: Exited coin store
		Analytics.CustomEvent("CoinStore", new Dictionary<string, object>
		{
			{ "Button Pressed", "Exit" }
		});
    }

    // Watch a rewarded ad
    public void WatchAdButtonPressed()
    {
        // Show the rewarded ad
        AdManager.ShowVideoAd(this.OnWatchAdResult, null, null);

        // Show the ad again only after the cooldown
        GameData.OnAdvertisementShown();

		// Analytics: Watched Ad
		Analytics.CustomEvent("CoinStore", new Dictionary<string, object>
		{
			{ "Button Pressed", "Watch Ad" }
		});
    }

    // Rewarded ad has finished, give the coins
    void OnWatchAdResult()
    {
        GameData.AdjustCoinCount(coinsRewarded);

		// Analytics: Completed Ad
		Analytics.CustomEvent("Rewarded Ad", new Dictionary<string, object>
		{
            {"Location", "Coin Store"}
		});
    }

    // Handle IAP coin purchase
    public void OnIAPButtonPressed(int index)
    {
        if(index < buttons.Count)
        {
			// Analytics: IAP button pressed on Coin Store
			Analytics.CustomEvent("CoinStore", new Dictionary<string, object>
			{
				{ "Button Pressed", "IAP - Index:" + index }
			});

            // Cache purchased value
            indexOfPurchasedCoinPack = index;

            // Show "connecting spinner" pop up
            PopUp_Connecting.Show();

            // Attempt to purchase coins with the designated product ID
            PurchaseHandler.BuyProduct(buttons[index].iapPurchaseID, this.OnPurchaseComplete, this.PurchaseFailed);

            // Disable the coin store screen
            base.gameObject.SetActive(false);
        }
    }

    public void OnPurchaseComplete(string sucess)
	{       
		// Play sound FX
		AudioController.Play("UI_Purchase");

        // Purchase complete, give player the coins, dismiss connecting screen and adavce to purchase result pop up
        PopUp_Connecting.Hide();

        // Give player the coins
        GameData.AdjustCoinCount(buttons[indexOfPurchasedCoinPack].coinsAwarded);

        // Show the popup after everything else has occured (both this frame and next from sequencing in PopupManager):
        PopUp_Generic.Show("Success", "Purchase Complete", "OK", OnPurchaseResultPopupDismissed);

        // Disable interstitials if you have purchased more coins. This is a reward to players.
        if (indexOfPurchasedCoinPack > 0)
        {
            GameData.DisableInterstitials();
        }
    }
    
    public void PurchaseFailed(string fail)
	{
		// Purchase failed, dismiss connecting screen and advance to purchase result pop up
		PopUp_Connecting.Hide();
		AudioController.Play("Out");
       
        PopUp_Generic.Show("Error", "Could Not Complete Purchase", "OK", OnPurchaseResultPopupDismissed);
    }
    
    // Transition to the On state for a Panel
    public void OnPurchaseResultPopupDismissed()
    {
        Panel panel = base.gameObject.GetComponent<Panel>();
        panel.Transition("On");
    }
}
