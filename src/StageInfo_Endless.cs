/*
 * Drives the endless mode screen. It shows a scroll list of every stage, each marked defeated,
 * current or upcoming with its reward, plus the selected character preview. Its buttons play, go
 * back, retry after a loss, watch an ad to retry, exit or change character. Initialise rebuilds
 * the list from GameData_EndlessMode and snaps the scroll to the current stage, and each button
 * handler records an "Endless Mode" analytics event before acting.
 * StageInfo_Endless_ScrollViewEntry reads the locked material and shader from the static instance
 * set in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class StageInfo_Endless : MonoBehaviour
{
    public static StageInfo_Endless instance;

    // transition controllers
    private Panel panel;
    private Panel panel2D;

    [Header("UI Screens")]
    public GameObject stageInfo2D;
    public CharacterSelect2D characterSelect2D;
    public CharacterSelect3D characterSelect3D;
    public CoinStore coinStore;
    public CoinDisplay coinDisplay;
    public PopUp_FPP fpp;

    [Header("Player Character")]
    public GameObject characterHolder;
    public GameObject racketHolder;
    public Text characterName;
    public Text prRating;
    GameObject characterInstance;
    GameObject racketInstance;
    
    [Header("Scroll View")]
    public GameObject matchInfoPrefab;
    public GameObject scrollViewContentNode;
    public int scrollViewPadding = 4;
    
    [Header("Buttons")]
    public GameObject playButton;
    public GameObject backButton;
    public GameObject retryButton;
    public Text retryButtonCostText;
    public GameObject exitButton;

    [Header("Locked Shaders")]
    public Material lockedCharacterMaterial;
    public Shader lockedCharacterShader_Texture;

    public GameObject watchAdButton;

    [Header("Ads")]
    public string advertisementID = "rewardedVideoEndlessRetry";

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void Initialise(bool showLoseScreen)
    {
        AudioController.Play("UI_PreVS_Enter");

        // The panels are fetched here rather than in Awake, so the handlers that transition them
        // need Initialise to have run first.
        panel = GetComponent<Panel>();
        panel.Transition(panel.defaultOnTransition);

        panel2D = stageInfo2D.GetComponent<Panel>();
        panel2D.Transition(panel2D.defaultOnTransition);

        // delete all child nodes
        UnityUtil.DestroyAllChildren(scrollViewContentNode);

        // get the array of opponents
        List<GameData_EndlessMode.StageData> allStages = GameData_EndlessMode.instance.allStages;
        // The current stage index is zero-based, and every stage below it counts as defeated.
        int opponentIndex = GameData_EndlessMode.CurrentEndlessStage();

        // populate the scroll view UI
        for(int i=allStages.Count-1; i>=0; i--)
        {
            // Entries are added from the last stage down to the first, so the top child of the
            // content node is the final stage and the bottom one is stage 1.
            GameObject nodeInstance = Instantiate(matchInfoPrefab);
            StageInfo_Endless_ScrollViewEntry entry = nodeInstance.GetComponent<StageInfo_Endless_ScrollViewEntry>();

            // parent
            entry.transform.SetParent(scrollViewContentNode.transform, false);

            // initialise
            entry.Initialise(allStages[i], i, opponentIndex > i);

            // With a current index of 3, stage index 5 gets Upcoming, index 3 gets Current and
            // index 1 gets Defeated.
            string stageAnimState = (i > opponentIndex) ? "Upcoming" : (i == opponentIndex) ? "Current" : "Defeated";
            entry.opponentTypeAnimator.SetTrigger(stageAnimState);

            // Rewards are looked up by the one-based stage number; a stage without a reward entry
            // gets no reward display.
            GameData_EndlessMode.StageRewards rewards = GameData_EndlessMode.instance.FindRewardForStageNumber(i + 1);
            if (rewards != null)
            {
                entry.InitialiseReward(rewards, opponentIndex > i);
            }
        }

        // Runs as a coroutine because the snap must wait until the end of the frame, after the new
        // entries are laid out.
        StartCoroutine(SnapScrollRectToStage(opponentIndex));

        // set state
        playButton.gameObject.SetActive(!showLoseScreen);
        backButton.gameObject.SetActive(!showLoseScreen);

        // After a loss, retry and exit replace play and back. The ad button also needs a ready
        // video and endless mode's permission for a video retry.
        retryButton.gameObject.SetActive(showLoseScreen);
        exitButton.gameObject.SetActive(showLoseScreen);
        watchAdButton.gameObject.SetActive(showLoseScreen && CanWatchVideoToRetry());
        retryButtonCostText.text = GameData_EndlessMode.RetryCost().ToString();
        
        InitialisePlayer();
    }

    // setup UI
    private void InitialisePlayer()
    {
        Destroy(characterInstance);
        Destroy(racketInstance);

        characterInstance = TennisUtils.AddCharacterToUI(GameData.SelectedCharacter(), GameData.SelectedHat(), characterHolder);
        racketInstance = TennisUtils.AddRacketToUI(GameData.SelectedRacket(), racketHolder, true);

        characterName.text = GameData.SelectedCharacter().name;
        // The rating shown here comes from CalcPRRatingForCurrentSelections, not from a
        // PlayerStats object.
        prRating.text = GameData.CalcPRRatingForCurrentSelections().ToString();
    }
    
    // center the scroll node so the current target  is displayed
    public IEnumerator SnapScrollRectToStage(int index)
    {
        // must be in a coroutine for the ScrollRect to update!
        yield return new WaitForEndOfFrame();

        ScrollRect scroll = GetComponentInChildren<ScrollRect>();
        float contentHeight = scroll.content.rect.height;
        int childCount = scroll.content.transform.childCount;
        // The stage index is mirrored because the children were added in reverse. With 10 children
        // and index 2, childIndex is 7, and the position is 1 - 7/9, about 0.22, where 1 is the
        // top of the list.
        int childIndex = childCount - index - 1; // tricky due to ordering
        scroll.verticalNormalizedPosition = 1.0f - ((float)(childIndex) / (float)(childCount -1 ));
        scroll.velocity = Vector2.zero; // kill any movement
    }

    // transition to mode select page
    public void OnBackButtonPressed()
    {
        const string customEventName = "Endless Mode";
        Dictionary<string, object> customEventValues = new Dictionary<string, object>();
        customEventValues.Add("Button Pressed", "Back");
        Analytics.CustomEvent(customEventName, customEventValues);

        ModeSelect.instance.Show();
        panel.Transition(panel.defaultOffTransition);
        panel2D.Transition(panel2D.defaultOffTransition);
    }

    // push to match
    public void OnPlayButtonPressed()
    {
        const string customEventName = "Endless Mode";
        Dictionary<string, object> customEventValues = new Dictionary<string, object>();
        customEventValues.Add("Button Pressed", "Play");
        Analytics.CustomEvent(customEventName, customEventValues);

        ActionCamera.instance.PlayTitleOut(true, false);
        panel.Transition(panel.defaultOffTransition);
        panel2D.Transition(panel2D.defaultOffTransition);
        CoinDisplay.Get().GetComponent<Panel>().PerformDefaultTransitionOff();
        AudioController.Play("UI_PreVS_Exit");
    }

    // retract to mainmenu
    public void OnExitButtonPressed()
    {
        // Exit resets the endless stage to -1 and then reuses the back handler, so an Exit press
        // records both an Exit and a Back event.
        const string customEventName = "Endless Mode";
        Dictionary<string, object> customEventValues = new Dictionary<string, object>();
        customEventValues.Add("Button Pressed", "Exit");
        Analytics.CustomEvent(customEventName, customEventValues);

        // reset endless mode index
        GameData_EndlessMode.SetEndlessStage(-1);

        // exit screen
        OnBackButtonPressed();
    }

    // tickets or credit
    public void OnRetryButtonPressed()
    {
        const string customEventName = "Endless Mode";
        Dictionary<string, object> customEventValues = new Dictionary<string, object>();
        customEventValues.Add("Button Pressed", "Retry");
        Analytics.CustomEvent(customEventName, customEventValues);

        // Retry decides whether the retry goes ahead. On success the match starts and the menu
        // music is swapped for Music_End; otherwise the coin store panel is opened.
        if (GameData_EndlessMode.Retry())
        {
            OnPlayButtonPressed();
            AudioController.Stop("Music_Main");
            AudioController.Stop("Music_MainND");
            AudioController.Play("Music_End");
        }
        else
        {
            coinStore.GetComponent<Panel>().Transition("On");
            coinDisplay.OnEnterCoinStore();
        }
    }

    /// <summary>
    /// The ad button is offered only when the ad manager has a rewarded video ready and endless
    /// mode allows a video retry.
    /// </summary>
    public bool CanWatchVideoToRetry()
    {
        // can retry using video ad
        return AdManager.IncentivizedAdAvaialable() && GameData_EndlessMode.CanRetryVideo();
    }

    public bool CanPayCoinsToRetry()
    {
        // can retry using coins
        return GameData_EndlessMode.CanRetryCoins();
    }

    public void OnWatchAdButtonPressed()
    {
        const string customEventName = "Endless Mode";
        Dictionary<string, object> customEventValues = new Dictionary<string, object>();
        customEventValues.Add("Button Pressed", "WatchAd");
        Analytics.CustomEvent(customEventName, customEventValues);

        // Only a completion callback is passed, so the match starts from OnWatchAdCompleted and
        // never from this handler.
        AdManager.ShowVideoAd(OnWatchAdCompleted, null, null); // use absstract ad manager
        GameData.OnAdvertisementShown();
    }

    private void OnWatchAdCompleted()
    {
        // Starts the match the same way Play does, then records with GameData_EndlessMode that
        // this retry used a video.
        OnPlayButtonPressed();
        GameData_EndlessMode.DidRetryWithVideo();
    }

    public void OnChangeCharacterButtonPressed()
    {
        const string customEventName = "Endless Mode";
        Dictionary<string, object> customEventValues = new Dictionary<string, object>();
        customEventValues.Add("Button Pressed", "ChangeChar");
        Analytics.CustomEvent(customEventName, customEventValues);

        panel.Transition(panel.defaultOffTransition);
        panel2D.Transition(panel2D.defaultOffTransition);

        // Both panels of this screen go off and both character select panels come on. The return
        // flag is set after Initialise, marking that character select was opened from endless
        // mode.
        characterSelect2D.GetComponent<Panel>().Transition(characterSelect2D.GetComponent<Panel>().defaultOnTransition);
        characterSelect2D.Initialise();
        characterSelect2D.shouldReturnToEndlessMode = true;
        characterSelect3D.GetComponent<Panel>().Transition(characterSelect3D.GetComponent<Panel>().defaultOnTransition);
    }

    /// <summary>
    /// Brings both panels back and rebuilds the preview and PR rating for whatever character is now
    /// selected.
    /// </summary>
    public void OnCharacterChanged()
    {
        panel.Transition(panel.defaultOnTransition);
        panel2D.Transition(panel2D.defaultOnTransition);
        InitialisePlayer();
    }
}
