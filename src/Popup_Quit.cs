using UnityEngine;

/// <summary>
/// The quit confirmation popup, found by its fixed path in the UI hierarchy
/// </summary>
public class Popup_Quit : MonoBehaviour
{
    /// <summary>
    /// Shows the popup
    /// </summary>
    public static void Show()
    {
        var popup = GameObject.Find("UI_Container/Canvas_CharSelect/Popup_Quit").GetComponent<Popup_Quit>();
        popup.gameObject.SetActive(true);
        popup.GetComponent<Panel>().Transition(popup.GetComponent<Panel>().defaultOnTransition);
    }

    /// <summary>
    /// Confirm button: quits the application
    /// </summary>
    public void Quit()
    {
        Application.Quit();
    }

    /// <summary>
    /// Cancel button: hides the popup
    /// </summary>
    public void Close()
    {
        GetComponent<Panel>().PerformDefaultTransitionOff();
    }
}
