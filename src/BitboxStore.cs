using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using UnityEngine.Analytics;

/// <summary>
/// Store screen for buying unlocks with coins. Bitbox!!!
/// </summary>
public class BitboxStore : MonoBehaviour
{
	// INSPECTOR - Properties
	/////////////////////
	[Header("UI Screens")]
	public BitboxOpen bitboxOpen;

	public CoinStore coinStore;
	public CoinDisplay coinDisplay;

	[Header("Buttons")]
	public Button commonButton;

	public Button rareButton;
	public Button epicButton;

	public Text commonButtonText;
	public Text rareButtonText;
	public Text epicButtonText;

	public int commonPurchaseCost = 100;
	public int rarePurchaseCost = 250;
	public int epicPurchaseCost = 500;

	/// <summary>
	/// Perform any initialisation on this object, ie when starting the app
	/// We do this calling code, rather than Awake, so we can view this object in the UIEditor pre-runtime.
	/// </summary>
	public void Initialise()
	{
		Initialise(commonButton, commonButtonText, commonPurchaseCost, 0);
		Initialise(rareButton, rareButtonText, rarePurchaseCost, 1);
		Initialise(epicButton, epicButtonText, epicPurchaseCost, 2);
	}

	/// <summary>
	/// Setup for a single button
	/// </summary>
	private void Initialise(Button button, Text text, int cost, int quality)
	{
		if( GameData.HaveUnlockedAllItemsOfQuality(quality) == true )
		{
			button.interactable = false;
			text.text = "FULL";
		}
		else
		{
			button.interactable = true;	
			text.text = cost.ToString();
		}
	}

	/// <summary>
	/// Buy a new character or make coinStore appear if can't afford common
	/// </summary>
	public void BuyCommon()
	{
		string title = "Bitbox";
		Dictionary<string, object> attributes = new Dictionary<string,object>();
		attributes.Add("Bought","Common");
		Analytics.CustomEvent(title,attributes);
		BuyCharacter(commonPurchaseCost, 0);

		AudioController.Play("BitBox_Start");
		AudioController.Play("BitBox_End");
	}

	/// <summary>
	/// Buy a new character or make coinStore appear if can't afford rare
	/// </summary>
	public void BuyRare()
	{
		string title = "Bitbox";
		Dictionary<string, object> attributes = new Dictionary<string,object>();
		attributes.Add("Bought","Rare");
		Analytics.CustomEvent(title,attributes);
		BuyCharacter(rarePurchaseCost, 1);

		AudioController.Play("BitBox_Start");
		AudioController.Play("BitBox_End");
	}

	/// <summary>
	/// Buy a new character or make coinStore appear if can't afford epic
	/// </summary>
	public void BuyEpic()
	{
		string title = "Bitbox";
		Dictionary<string, object> attributes = new Dictionary<string,object>();
		attributes.Add("Bought","Epic");
		Analytics.CustomEvent(title,attributes);
		BuyCharacter(epicPurchaseCost, 2);

		AudioController.Play("BitBox_Start");
		AudioController.Play("BitBox_End");
	}

	/// <summary>
	/// Buys a random locked item of the given quality.
	/// </summary>
	private void BuyCharacter(int cost, int quality)
	{
		var character = GetRandomLockedCharacter(quality);
		var racket = GetRandomLockedRacket(quality);
		var hat = GetRandomLockedHat(quality);

		var valid = new List<int>();

		if(character != null)
			valid.Add(0);
		if(racket != null)
			valid.Add(1);
		if(hat != null)
			valid.Add(2);

		if (valid.Count == 0 ) return; // nothing to buy, everything unlocked

		if(GameData.GetCoins() < cost)
		{
			coinDisplay.OnEnterCoinStore();

			coinStore.GetComponent<Panel>().Transition("On");

		}
		else
		{
			GameData.AdjustCoinCount(-cost);

			switch(valid[Random.Range(0,valid.Count)])
			{
			case 0:
				bitboxOpen.Show(BitboxUnlockSequenceComplete, character);
				break;
			case 1:
				bitboxOpen.Show(BitboxUnlockSequenceComplete, racket);
				break;
			case 2:
				bitboxOpen.Show(BitboxUnlockSequenceComplete, hat);
				break;
			}

			Initialise(); // refresh the buy buttons

			gameObject.SetActive(false);
		}
	}

	private void BitboxUnlockSequenceComplete()
	{
		gameObject.SetActive(true);
		GetComponent<Panel>().Transition(GetComponent<Panel>().defaultOnTransition);
		ActionCamera.instance.logoCamera.SetActive(true);
	}

	/// <summary>
	/// Get a random locked character.
	/// </summary>
	public static GameData.CharacterData GetRandomLockedCharacter(int quality)
	{
		var validCharacters = new List<GameData.CharacterData>();

		foreach(var character in GameData.instance.orderedCharacters)
		{
			if(character.quality == quality && !GameData.IsCharacterUnlocked(character.identifier) && !GameData.IsFppCharacter(character.identifier) )
			{
				validCharacters.Add(character);
			}
		}
		// if no valid characters to unlock, return null
		if(validCharacters.Count==0)
		{
			return null;
		}

		// create a random index that references one of the valid characters
		int index = Random.Range(0, validCharacters.Count);
		return validCharacters[index];
	}

    /// <summary>
    /// Get a random locked racket.
    /// </summary>
    public static GameData.RacketData GetRandomLockedRacket(int quality)
    {
        var validRackets = new List<GameData.RacketData>();

        foreach (var racket in GameData.instance.orderedRackets)
        {
            if (racket.quality == quality && !GameData.IsRacketUnlocked(racket.identifier))
            {
                validRackets.Add(racket);
            }
        }
        // if no valid rackets to unlock, return null
        if (validRackets.Count == 0)
        {
            return null;
        }

        // create a random index that references one of the valid rackets
        int index = Random.Range(0, validRackets.Count);
        return validRackets[index];
    }


    /// <summary>
    /// Get a random locked hat.
    /// </summary>
    public static GameData.HatData GetRandomLockedHat(int quality)
    {
        var validHats = new List<GameData.HatData>();

        foreach (var hat in GameData.instance.orderedHats)
        {
            if (hat.quality == quality && !GameData.IsHatUnlocked(hat.identifier))
            {
                validHats.Add(hat);
            }
        }
        // if no valid hats to unlock, return null
        if (validHats.Count == 0)
        {
            return null;
        }

        // create a random index that references one of the valid hats
        int index = Random.Range(0, validHats.Count);
        return validHats[index];
    }

	/// <summary>
	/// Returns the committed unlock cost required to unlock the specified quality.
	/// 0 is common, 1 is rare and 2 is epic.
	/// </summary>
	public int UnlockCostForQuality(int quality)
	{
		return quality == 2 ? epicPurchaseCost : quality == 1 ? rarePurchaseCost : commonPurchaseCost;
	}
}
