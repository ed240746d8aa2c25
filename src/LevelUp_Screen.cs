/*
 * Shows a level-up screen for the player's character. It puts a fresh copy of the character's
 * prefab on the logo camera layer, then fills in the name, the player rating before and after, the
 * new level, and a progress bar. Results_Screen calls Show with the experience before and after a
 * reward when the two totals fall in different levels.
 */
using UnityEngine;
using UnityEngine.UI;

public class LevelUp_Screen : MonoBehaviour
{
	public delegate void LevelUpCallback();

	//------------------------------------
	// Inspector Variables
	//------------------------------------

	// text

	public Text nameText;
	/// <summary>
	/// Player rating at the starting level; prText1 shows the rating at the ending level.
	/// </summary>
	public Text prText0;
	public Text prText1;
	public Text newLevelText;

	// progress bar

	public Image barFillImage;
	public Text barLevelText;

	// character display

	public GameObject characterHolder;

	//------------------------------------
	// Member Variables
	//------------------------------------

	LevelUpCallback callback;

	//------------------------------------
	// Public Methods
	//------------------------------------

	public void Show(LevelUpCallback cb, int startExp, int endExp)
	{
		callback = cb;
		gameObject.SetActive(true);
		// The object is activated before its panel's on-transition is run.
		GetComponent<Panel>().Transition(GetComponent<Panel>().defaultOnTransition);

		// character to display

		var character = TennisCourt.instance.player.GetComponent<TennisPlayer_Base>().characterData;

		// setup character display

		InitialiseCharacter(character);
		InitialiseText(character, startExp, endExp);

		// The logo camera is switched on because the character copy is moved onto its layer;
		// without it the character would not appear.
		ActionCamera.instance.logoCamera.SetActive(true);
	}

	/// <summary>
	/// The continue button: closes the screen and calls back the caller of Show.
	/// </summary>
	public void Close()
	{
		GetComponent<Panel>().Transition(GetComponent<Panel>().defaultOffTransition);
		callback();
	}

	//------------------------------------
	// Private Methods
	//------------------------------------

	void InitialiseCharacter(GameData.CharacterData characterData)
	{
		AudioController.Play("UI_Level_Up");

		// Clears any character left from an earlier showing, so only one copy stands in the
		// holder.
		UnityUtil.DestroyAllChildren(characterHolder);

		var obj = Object.Instantiate(characterData.prefab);
		// Passing false keeps the prefab's local position, rotation and scale relative to the
		// holder rather than its world placement.
		obj.transform.SetParent(characterHolder.transform, false);

		// Moves the whole instantiated hierarchy onto the logo camera layer so that camera draws
		// every part of it.
		UnityUtil.SetLayerRecursive(obj, ActionCamera.LOGO_CAMERA_LAYER);
	}

	void InitialiseText(GameData.CharacterData characterData, int startExp, int endExp)
	{
		Debug.Log("BASE POWER: " + characterData.basePower);
		// Both levels are read from the same curve for the character's quality, so they can be
		// compared directly.
		var levelStart = GameData_ExpCurve.CalculateLevel(startExp, characterData.quality);
		var levelEnd = GameData_ExpCurve.CalculateLevel(endExp, characterData.quality);
		var selectedRacket = GameData.SelectedRacket();
		var selectedHat = GameData.SelectedHat();
		// The two stat sets differ only in level, so the rating change shown is the level's effect
		// alone with the current racket and hat.
		var playerStatsStart = new PlayerStats(GameData.SelectedCharacter(), selectedRacket, selectedHat, levelStart, false);
		var playerStatsEnd = new PlayerStats(GameData.SelectedCharacter(), selectedRacket, selectedHat, levelEnd, false);

		// set text

		nameText.text = characterData.name.ToUpper();
		prText0.text = playerStatsStart.rating.ToString();
		prText1.text = playerStatsEnd.rating.ToString();
		// One is added for display, so an end level of 2 shows as LEVEL 3.
		barLevelText.text = "LEVEL " + (levelEnd + 1);

        // set progress bar

        var expStartLevel = GameData_ExpCurve.ExpRequiredForLevel(levelEnd);
        var expEndLevel = GameData_ExpCurve.ExpRequiredForLevel(levelEnd + 1);
		// Fill is how far endExp has gone into the new level: past its threshold, divided by the
		// gap to the next level's. For example, thresholds of 100 and 300 with endExp 250 give
		// 150 / 200 = 0.75. The float casts keep the division from truncating to a whole number.
		// At max exp the bar is full, as the exp bar shows it.
		barFillImage.fillAmount = endExp >= GameData_ExpCurve.MaxExp(characterData.quality) ? 1f
			: (float)(endExp - expStartLevel) / (float)(expEndLevel - expStartLevel);
	}
}
