/*
 * Shows or hides a connecting popup found by its fixed path in the UI hierarchy. PopUp_FPP shows
 * it while a purchase runs and hides it in either purchase callback.
 */
using UnityEngine;

public class PopUp_Connecting : MonoBehaviour
{
	//------------------------------------
	// Public Methods
	//------------------------------------

	public static void Show()
	{
		var popup = GameObject.Find("UI_Container/Canvas_CharSelect/Popup_Connecting").GetComponent<PopUp_Connecting>();
		popup.gameObject.SetActive(true);
		popup.GetComponent<Panel>().Transition(popup.GetComponent<Panel>().defaultOnTransition);
	}

	public static void Hide()
	{
		GameObject.Find("UI_Container/Canvas_CharSelect/Popup_Connecting").SetActive(false);
	}
}
