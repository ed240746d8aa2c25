/*
 * Keeps a 3D preview of the selected character and hat in a holder, rebuilding it only when either
 * selection has changed since the last Refresh. Start builds the first preview, and PopUp_FPP
 * calls Refresh after a purchase.
 */
using UnityEngine;

public class ModeSelect_CharacterDisplay : MonoBehaviour
{
	//------------------------------------
	// Inspector Variables
	//------------------------------------

	public GameObject characterHolder;

	//------------------------------------
	// Static Variables
	//------------------------------------

	public static ModeSelect_CharacterDisplay instance;

	//------------------------------------
	// Member Variables
	//------------------------------------

	GameData.CharacterData currentCharacter;
	GameData.HatData currentHat;

	//------------------------------------
	// Unity Methods
	//------------------------------------

	void Awake()
	{
		instance = this;
	}

	void OnDestroy()
	{
		instance = null;
	}

	public void Start()
	{
		Refresh();
	}

	//------------------------------------
	// Public Methods
	//------------------------------------

	public void Refresh()
	{
		var selectedCharacter = GameData.SelectedCharacter();
		var selectedHat = GameData.SelectedHat();

		// Caching both selections avoids a destroy-and-rebuild when Refresh runs with nothing
		// changed.
		if (currentCharacter != selectedCharacter || currentHat != selectedHat)
		{
			// reset

			UnityUtil.DestroyAllChildren(characterHolder);

			// set character

			TennisUtils.AddCharacterToUI(selectedCharacter, selectedHat, characterHolder);

			// save

			currentCharacter = selectedCharacter;
			currentHat = selectedHat;
		}
	}
}
