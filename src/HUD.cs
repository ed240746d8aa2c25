/*
 * Wraps this object's Panel behind a static instance, transitioning the HUD on or off and
 * controlling the pause button's visibility.
 */
using UnityEngine;

public class HUD : MonoBehaviour
{
    public static HUD instance = null;

    private Panel panel;                        // HUD panel reference
    public PanelNotifier pauseButtonPanelNotifier;    // Pause button reference
    public GameObject pauseButton;              // Pause button reference

    void Awake()
    {
        instance = this;
        panel = GetComponent<Panel>();
    }

    void OnEnable()
    {
        // Each enable starts with the pause button hidden; only Show turns it back on, and Hide
        // leaves it unchanged.
        ShowOrHidePauseButtion(false);
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void Show()
    {
        panel.Transition(panel.defaultOnTransition);
        ShowOrHidePauseButtion(true);
    }

    public void Hide()
    {
        panel.Transition(panel.defaultOffTransition);
    }

    public void ShowOrHidePauseButtion(bool visible)
    {
        // The pause button is optional; when unassigned this does nothing.
        if(pauseButton != null)
        {
            pauseButton.SetActive(visible);
        }
    }
}
