/*
 * Provides one shared message popup at a fixed path. Show fills in its header, message and button
 * text and stores a dismissal callback; Close hides the popup and then runs that callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PopUp_Generic : MonoBehaviour
{
	public delegate void OnPopUpDismissed();

	//------------------------------------
	// Inspector Variables
	//------------------------------------

	public Text headerText;
	public Text messageText;
	public Text buttonText;

	//------------------------------------
	// Member Variables
	//------------------------------------

	OnPopUpDismissed callback;

    //------------------------------------
    // Public Methods
    //------------------------------------

	public static void Show(string header, string message, string button, OnPopUpDismissed callback)
    {
        // get popup

        var popup = GameObject.Find("UI_Container/Canvas_CharSelect/Popup_Generic").GetComponent<PopUp_Generic>();

        // configure

		popup.headerText.text = header;
		popup.messageText.text = message;
		popup.buttonText.text = button;
		// Only one callback is held, so a second Show before Close replaces the first caller's
		// callback.
		popup.callback = callback;

        // show

        popup.gameObject.SetActive(true);
        popup.GetComponent<Panel>().Transition(popup.GetComponent<Panel>().defaultOnTransition);
    }

	public void Close()
	{
        // hide

        gameObject.SetActive(false);

		// invoke callback

		if (callback != null)
		{
			// Hiding comes first, so a callback that calls Show again leaves the popup visible; a
			// null callback is skipped.
			callback();
		}
	}
}
