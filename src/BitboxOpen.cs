// Tennis - BitboxOpen.cs
/////////////////////
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;
using PigeonCoopToolkit.Effects.Trails;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Handles the unlock reveal sequence.
/// </summary>
public class BitboxOpen : MonoBehaviour
{
	/// <summary>
	/// Invoked once the reveal ends, from Sweet, or straight away when a reward cannot be matched.
	/// </summary>
	public delegate void BitboxCallback();

	// FIELDS - Public
	/////////////////////
	public GameObject logoCamera;
	public GameObject characterHolder;
	public GameObject racketHolder;
	public GameObject hatHolder;
	public GameObject commonNode;
	public GameObject rareNode;
	public GameObject epicNode;
	public Text itemText;

	public GameObject rarityTextCommon;
	public GameObject rarityTextRare;
	public GameObject rarityTextEpic;

	/// <summary>
	/// Seconds between the reveal starting and the unlock sound, passed to PlayUnlockAudio.
	/// </summary>
	public float sfxDelay=0.5f;
	
	// FIELDS - Private
	/////////////////////
	private BitboxCallback callback;

	/// <summary>
	/// Shows the UI with a random reward.
	/// </summary>
	public void Show(BitboxCallback cb, GameData.RewardData reward)
	{
		callback = cb;
		gameObject.SetActive(true);
		logoCamera.SetActive(true);

		// Restarts the "On" state from time 0 on layer 0, so a reveal that is already showing
		// replays from the start.
		GetComponent<Animator>().Play("On", 0, 0f);

		// All three holders are cleared, since a previous reveal may have used a different one.
		UnityUtil.DestroyAllChildren(characterHolder);
		UnityUtil.DestroyAllChildren(racketHolder);
		UnityUtil.DestroyAllChildren(hatHolder);
		string title = "BitboxOpen";
		Dictionary<string, object> attributes = new Dictionary<string,object>();
		attributes.Add("Type",reward.itemType);
		attributes.Add("Name",reward.itemName);
		// Records the reward's type and name as a custom analytics event before the reward is
		// checked, so unmatched rewards are logged as well.
		Analytics.CustomEvent(title,attributes);
		
		// A reward is shown only when its type is one of the three strings and its name is a key
		// in the matching dictionary; in this overload the item is unlocked after its model is
		// placed.
		if(reward.itemType=="character" && GameData.instance.characters.ContainsKey(reward.itemName))
		{
			GameData.CharacterData characterData = GameData.instance.characters[reward.itemName];
			InitialiseReward(characterData.prefab, characterHolder, characterData.quality, false);
			GameData.UnlockCharacter(characterData.identifier);
			// A character plays its own selection sound; rackets and hats play "Hit".
			StartCoroutine(PlayUnlockAudio(GameData.instance.characters[characterData.identifier].sfxSelected, sfxDelay));
		}
		else if(reward.itemType=="racket" && GameData.instance.rackets.ContainsKey(reward.itemName))
		{
			GameData.RacketData racketData = GameData.instance.rackets[reward.itemName];
			InitialiseReward(racketData.prefab, racketHolder, racketData.quality, false);
			GameData.UnlockRacket(racketData.identifier);
			StartCoroutine(PlayUnlockAudio("Hit", sfxDelay));
		}
		else if(reward.itemType=="hat" && GameData.instance.hats.ContainsKey(reward.itemName))
		{
			GameData.HatData hatData = GameData.instance.hats[reward.itemName];
			InitialiseReward(hatData.prefab, hatHolder, hatData.quality, true);
			GameData.UnlockHat(hatData.identifier);
			StartCoroutine(PlayUnlockAudio("Hit", sfxDelay));
		}
		else
		{
			Debug.LogWarning("no reward prize defined");
			// No model or sound is set up, but the callback still runs at once and the text below
			// is still set.
			callback();
		}

		itemText.text = GameData.GetRewardDisplayName(reward);
	}

    /// <summary>
    /// Shows the UI with the given character.
    /// </summary>
    public void Show(BitboxCallback cb, GameData.CharacterData character)
    {
        callback = cb;
        gameObject.SetActive(true);
        logoCamera.SetActive(true);

        // Unlocks the character in GameData before any visuals are set up.
        GameData.UnlockCharacter(character.identifier);

        GetComponent<Animator>().Play("On", 0, 0f);

        UnityUtil.DestroyAllChildren(characterHolder);
        UnityUtil.DestroyAllChildren(racketHolder);
        UnityUtil.DestroyAllChildren(hatHolder);

        InitialiseReward(character.prefab, characterHolder, character.quality, false);
        // Shows the item's name in capitals; the reward overload takes its text from
        // GameData.GetRewardDisplayName instead.
        itemText.text = character.name.ToUpper();
        StartCoroutine(PlayUnlockAudio(character.sfxSelected, sfxDelay));
    }

    /// <summary>
    /// Shows the UI with the given racket.
    /// </summary>
    public void Show(BitboxCallback cb, GameData.RacketData racket)
    {
        callback = cb;
        gameObject.SetActive(true);
        logoCamera.SetActive(true);

        GameData.UnlockRacket(racket.identifier);

        GetComponent<Animator>().Play("On", 0, 0f);

        UnityUtil.DestroyAllChildren(characterHolder);
        UnityUtil.DestroyAllChildren(racketHolder);
        UnityUtil.DestroyAllChildren(hatHolder);

        InitialiseReward(racket.prefab, racketHolder, racket.quality, false);
        itemText.text = racket.name.ToUpper();
        StartCoroutine(PlayUnlockAudio("Hit", sfxDelay));
    }

    /// <summary>
    /// Shows the UI with the given hat.
    /// </summary>
    public void Show(BitboxCallback cb, GameData.HatData hat)
    {
        callback = cb;
        gameObject.SetActive(true);
        logoCamera.SetActive(true);

        GameData.UnlockHat(hat.identifier);

        GetComponent<Animator>().Play("On", 0, 0f);

        UnityUtil.DestroyAllChildren(characterHolder);
        UnityUtil.DestroyAllChildren(racketHolder);
        UnityUtil.DestroyAllChildren(hatHolder);

        InitialiseReward(hat.prefab, hatHolder, hat.quality, true);
        itemText.text = hat.name.ToUpper();
        StartCoroutine(PlayUnlockAudio("Hit", sfxDelay));
    }

    /// <summary>
    /// Called via animation event. Turns off the logo camera and calls the callback.
    /// </summary>
    public void Sweet()
	{
		// The logo camera switched on in Show is turned off before control returns to the caller.
		logoCamera.SetActive(false);
		callback();
	}

	/// <summary>
	/// Places the reward model under the holder and shows its rarity.
	/// </summary>
	private void InitialiseReward(GameObject prefab, GameObject parent, int quality, bool isHat)
	{
		UnityUtil.DestroyAllChildren(parent);

		// Hats go through TennisUtils.AddHatToUI with effect removal on, which aligns the hat by
		// its Hat_Locator child when present and disables trails and particle objects.
		if(isHat)
		{
			//method has some special logic to find hat locator
			TennisUtils.AddHatToUI(prefab, parent, true);
		}
		else
		{
			var instance = GameObject.Instantiate(prefab);
			// Passing false keeps the prefab's local position, rotation and scale relative to the
			// holder instead of its world pose.
			instance.transform.SetParent(parent.transform, false);
			UnityUtil.SetLayerRecursive(instance, parent);
		}
		
		// Quality 0, 1 and 2 select common, rare and epic for both the backing node and the label;
		// any other value hides all six.
		commonNode.SetActive(quality==0);
		rareNode.SetActive(quality==1);
		epicNode.SetActive(quality==2);

		rarityTextCommon.SetActive(quality==0);
		rarityTextRare.SetActive(quality==1);
		rarityTextEpic.SetActive(quality==2);
	}
	private IEnumerator PlayUnlockAudio(string sfx, float delay)
	{
		// WaitForSeconds uses scaled game time, so a zero timeScale holds the sound back.
		yield return new WaitForSeconds(delay);
		Debug.Log("PLAYING UNLOCK AUDIO "+sfx);
		AudioController.Play(sfx);
	}
}
