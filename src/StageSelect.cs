/*
 * Drives the normal-series stage select panel. Awake caches the Panel, every StageSelectButton
 * child (inactive ones too) and the first ordered series. Show and OnReturnFromStageInfo turn the
 * panel on and re-run Initialise, so each button reflects the current unlock, PR and completion
 * state. A tapped button is matched to its child index under stageHandler, and that index is the
 * event number sent to the stage info screen. The static instance is set in Awake and cleared in
 * OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSelect : MonoBehaviour
{
    [System.Serializable]
	public class StageBackgroundImage
    {
        public GameObject courtPrefab;
        public Sprite courtBackgroundImage;
    }

	//---------------------------------------------------------------------------------------

	public static StageSelect instance;

    public StageInfo stageInfoScreen;
    public StageInfo_Endless endlessMode;
    public PopUp_FPP fpp;
    public GameObject stageHandler;
    public List<StageBackgroundImage> backgroundImages;

    GameData.SeriesData seriesData;

	StageSelectButton[] stageSelectButtons;
	Panel panel;

    //---------------------------------------------------------------------------------------

    public void Awake()
    {
        instance = this;
        this.panel = this.GetComponent<Panel>();
		this.stageSelectButtons = this.GetComponentsInChildren<StageSelectButton>(true);
		this.seriesData = GameData.instance.orderedSeries[0];
    }

    public void OnDestroy()
    {
        instance = null;
    }

	/// <summary>
	/// Buttons are paired with data.events by index, so the series needs at least one event per
	/// button or the indexing throws. An unlocked event with enough PR plays its open animation,
	/// and an unlocked event short on PR shows the PR lock node. A locked event keeps its current
	/// look and has its Button component disabled.
	/// </summary>
	public void Initialise(GameData.SeriesData data)
	{
        ActionCamera.instance.summerSlam = false;
        this.seriesData = data;

        for (int i = 0; i < stageSelectButtons.Length; i++)
        {
			GameData.SeriesData.Event eventData = GameData.GetEvent(seriesData.seriesNumber, i);
            bool unlocked = GameData.IsEventUnlocked(seriesData.seriesNumber, i);
			// Example: with a current PR of 40 and a requirement of 50, hasPR is false, so an
			// unlocked event shows lockedNodePR while its Button stays enabled.
			bool hasPR = PlayerStats.CalcCurrentPlayerPR() >= eventData.prRequirement;

			if (unlocked)
			{
                if (hasPR) {
                    stageSelectButtons[i].contentAnimator.Play("Open_Idle");
                } else {
                    stageSelectButtons[i].lockedNodePR.SetActive(true);
                }
			}

            stageSelectButtons[i].ShowCompletionMedal(GameData.IsEventCompleted(seriesData.seriesNumber, i));

            stageSelectButtons[i].SetEventData(data.events[i]);
            stageSelectButtons[i].GetComponent<UnityEngine.UI.Button>().enabled = unlocked;
        }
	}

	public void OnReturnFromStageInfo()
	{
        this.panel.Transition(this.panel.defaultOnTransition);
		Initialise(seriesData);
	}

    //---------------------------------------------------------------------------------------

	public void JustCompletedEvent(int series, int eventNumber)
    {
		// Only series 0 is handled. Finishing event 3 shows the endless-mode tutorial, event 2 the
		// rate-us tutorial and event 1 the FPP pop-up. Each is guarded by a GameData check, and
		// each tutorial is followed by the GameData call that ends it.
		if (series == 0 && eventNumber == 3)
        {
            if (GameData.ShowEndlessModeTutorial())
            {
                TutorialScreens.ShowEndlessModeTutorial();
                GameData.EndEndlessModeTutorial();
            }
        }
        else if (series == 0 && eventNumber == 2)
        {
            if (GameData.ShowRateUsTutorial())
            {
                TutorialScreens.ShowRateUsTutorial();
                GameData.EndRateUsTutorial();

            }
        }
        else if (series == 0 && eventNumber == 1)
        {
            if (GameData.IsFppActive() == false && !GameData.HasFppExpired())
            {
                GameData.TriggerFpp();
                fpp.GetComponent<Panel>().Transition("On");
            }
        }
    }

	public void OnStageSelected(GameObject button)
	{
		// The loop stops at the smaller of the child count and the event count, so a button with
		// no matching event opens nothing.
		for (int i = 0; i < stageHandler.transform.childCount && i < seriesData.events.Count; i++)
		{
			if (stageHandler.transform.GetChild(i).gameObject == button) {
				stageInfoScreen.Show(seriesData.seriesNumber, i, false);
				break;
			}
		}
	}
		
	public void Show()
	{
        this.panel.Transition(this.panel.defaultOnTransition);
		Initialise(seriesData);
        AudioController.Play("UI_PreVS_Enter");
	}

	public void Hide()
	{
        this.panel.Transition(this.panel.defaultOffTransition);
        AudioController.Play("UI_PreVS_Exit");
	}
}
