/*
 * Runs the title menu. It registers itself as the static instance, starts the menu music and shows
 * or hides its panel. It also handles the splash play button, which on the very first play jumps
 * straight into the first event and otherwise hands over to the next menu panel.
 */
using UnityEngine;

public class MainMenu : MonoBehaviour
{
	//------------------------------------
	// Inspector Variables
	//------------------------------------

	public GameObject playButton;

	//------------------------------------
	// Static Variables
	//------------------------------------

	public static MainMenu instance;

	//------------------------------------
	// Member Variables
	//------------------------------------

	Panel panel;

	//------------------------------------
	// Unity Methods
	//------------------------------------

	void Awake()
	{
		// Static handle for other code; OnDestroy clears it so a destroyed menu is not reached
		// through it.
		instance = this;
		panel = GetComponent<Panel>();

		AudioController.Play("Music_Main");
		AudioController.Play("Music_Start");
	}

	void OnDestroy()
	{
		instance = null;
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

	public void SplashScreen_PlayButtonPressed()
	{
		// starting the game for the first time

		if (GameData.IsFirstPlay())
		{
			// The first play starts at event 0, 0 instead of going through the mode menu.
			GameData.SetCurrentEvent(0, 0);
			ActionCamera.instance.PlayTitleOut(false, false);
			GetComponent<Panel>().Transition("Off");

			playButton.GetComponent<PlayAudio>().PlayClip("Music_End");
			playButton.GetComponent<StopAudio>().StopClip("Music_MainND");
			playButton.GetComponent<StopAudio>().StopClip("Music_Main");

			// Ending first play last makes every later press take the standard branch.
			GameData.EndFirstPlay();
        }
		// standard start up sequence

		else
		{
			// trigger a panel notifier to find the next target

			playButton.GetComponent<PanelNotifier>().TransitionAll();

			// play audio

			playButton.GetComponent<PlayAudio>().PlayClip("UI_TapToPlay");

			GetComponent<PlayAnimation>().name = "Off";
		}
	}

	public void ShowExitPopup()
	{
		Popup_Quit.Show();
	}
}
