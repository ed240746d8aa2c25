/*
 * Toggles the end-of-round art through a static instance; Show reveals it and starts the round and
 * end music cues, while Hide conceals it, stops the round cue and plays the end cue.
 */
using UnityEngine;

public class EOR : MonoBehaviour
{
    public static EOR instance = null;
    public GameObject artContainer;
    public GameObject winnerLocation;
    public GameObject loserLocation;

    private void Awake()
    {
        instance = this;
        artContainer.SetActive(false);
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Show()
    {
        artContainer.SetActive(true);

        AudioController.Play("Music_EOR");
        AudioController.Play("Music_End");
    }

    public void Hide()
    {
        artContainer.SetActive(false);

        AudioController.Stop("Music_EOR");
        AudioController.Play("Music_End");
    }
}
