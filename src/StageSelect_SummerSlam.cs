/*
 * Stage select for the summer series, parallel to the normal one. Awake seeds it from
 * orderedSeriesSS, Initialise uses the SS variants of the GameData event queries and sets
 * ActionCamera.summerSlam to true, and OnStageSelected passes true to the stage info screen. Show
 * and OnReturnFromStageInfo turn the panel on and refresh every button through Initialise. A tap
 * is mapped to the button's child index under stageHandler. The class keeps its own static
 * instance, set in Awake and cleared in OnDestroy.
 */
using UnityEngine;
using System.Collections.Generic;

public class StageSelect_SummerSlam : MonoBehaviour
{
    [System.Serializable]
    public class StageBackgroundImage
    {
        public GameObject courtPrefab;
        public Sprite courtBackgroundImage;
    }

    //---------------------------------------------------------------------------------------

    public static StageSelect_SummerSlam instance;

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
        this.seriesData = GameData.instance.orderedSeriesSS[0];
    }

    public void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Besides enabled, this also sets Button.interactable. It is true when the event is unlocked
    /// and the PR requirement is met, and false when the event is unlocked but short on PR. Locked
    /// events leave interactable unchanged and are blocked by enabled = false instead, so a button
    /// only becomes clickable after a later Initialise finds the requirement met.
    /// </summary>
    public void Initialise(GameData.SeriesData data)
    {
        ActionCamera.instance.summerSlam = true;
        this.seriesData = data;

        for (int i = 0; i < stageSelectButtons.Length; i++)
        {
            GameData.SeriesData.Event eventData = GameData.GetEventSS(seriesData.seriesNumber, i);
            bool unlocked = GameData.IsEventUnlockedSS(seriesData.seriesNumber, i);
            // Example: a PR of 55 against a requirement of 60 leaves hasPR false. The PR lock node
            // shows and interactable becomes false, while enabled stays true because the event is
            // unlocked.
            bool hasPR = PlayerStats.CalcCurrentPlayerPR() >= eventData.prRequirement;

            if (unlocked)
            {
                if (hasPR)
                {
                    stageSelectButtons[i].contentAnimator.Play("Open_Idle");
                    stageSelectButtons[i].GetComponent<UnityEngine.UI.Button>().interactable = true;
                }
                else
                {
                    stageSelectButtons[i].lockedNodePR.SetActive(true);
                    stageSelectButtons[i].GetComponent<UnityEngine.UI.Button>().interactable = false;
                }
            }

            stageSelectButtons[i].ShowCompletionMedal(GameData.IsEventCompletedSS(seriesData.seriesNumber, i));

            // data.events is indexed by button position, so the series must hold at least as many
            // events as there are StageSelectButton children.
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
        // Same series-0 follow-ups as the normal stage select, keyed on the numbers passed in:
        // event 3 gives the endless tutorial, event 2 the rate-us tutorial and event 1 the FPP
        // pop-up.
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
        // The child index under stageHandler is the event number. The last argument is true here,
        // where the normal stage select passes false.
        for (int i = 0; i < stageHandler.transform.childCount && i < seriesData.events.Count; i++)
        {
            if (stageHandler.transform.GetChild(i).gameObject == button)
            {
                stageInfoScreen.Show(seriesData.seriesNumber, i, true);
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
