/*
 * Owns the tutorial panels as a static singleton. Each static Show method activates one panel
 * through ShowPanel and may store a callback, and OnOkayButtonPressed runs the stored callback
 * once. That is how chained tutorials advance: hyper mode leads to its charge panel, and the
 * endless opponent panel leads to the endless button, then from stage select to the endless
 * screen. Awake builds the endless tutorial's opponent preview. Half a second after start, Update
 * hides every panel once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class TutorialScreens : MonoBehaviour
{
    public delegate void OnTutorialPanelDismissed();

    //---------------------------------------------------------------------------------------	

    public static TutorialScreens instance;

    [Header("Reference Screens")]
    public StageSelect stageSelect;
    public StageInfo_Endless endless;

    [Header("Popup")]
    public GameObject popup;
    public Text popupText;

    [Header("Tutorials")]
    public GameObject movementLR;
    public GameObject movementUD;
    public GameObject servingTapAndHold;
    public GameObject servingPowerServe;
    public GameObject chargingTapAndHold;
    public GameObject prDescription;
    public GameObject prEquipment;
    public GameObject endlessOpponent;
    public GameObject endlessButton;
    public GameObject powerupPowerDrink;
    public GameObject powerupEnergyDrink;
    public GameObject hyperMode;
    public GameObject hyperModeCharge;
    public GameObject finalTutorial;
    public GameObject rateUs;

    [Header("Endless Tutorials")]
    public GameObject characterHolder;
    public Text characterPR;
    public Text characterName;

    [Header("Movement Text")]
    public string movementTextUp = "Move Up";
    public string movementTextDown = "Move Down";
    public string movementTextLeft = "Move Left";
    public string movementTextRight = "Move Right";

    //---------------------------------------------------------------------------------------	

    OnTutorialPanelDismissed dismissalCallback;

    //---------------------------------------------------------------------------------------
    // Mono

    void Awake()
    {
        // Static members use instance without a null check, so they need this object to have run
        // Awake.
        TutorialScreens.instance = this;

        // Event 4 of series 0 supplies the opponent previewed in the endless tutorial, and its PR
        // and upper-cased name fill the tutorial labels.
        var eventData = GameData.GetEvent(0, 4);

        UnityUtil.DestroyAllChildren(characterHolder);
        TennisUtils.AddCharacterToUI(eventData.opponent, eventData.opponentHat, characterHolder);

        PlayerStats opponentStats = new PlayerStats(eventData.opponent,
                                                    eventData.opponentRacket,
                                                    eventData.opponentHat,
                                                    eventData.opponentExpLevel,
                                                    true);

        characterPR.text = opponentStats.rating.ToString();
        characterName.text = eventData.opponent.name.ToUpper();
    }

    void OnDestroy()
    {
        TutorialScreens.instance = null;
    }

    /// <summary>
    /// Update counts timer down from 0.5 s and hides all panels on the first frame it reaches zero.
    /// performInitialHide stops it from repeating. Example: at 60 fps that is about the 30th frame.
    /// </summary>
    bool performInitialHide = true;
    float timer = 0.5f;
    void Update()
    {
        timer -= Time.deltaTime;

        if (timer <= 0f && performInitialHide){ HideAllTutorialScreens(); performInitialHide = false; }
    }

    //---------------------------------------------------------------------------------------
    // Instance Functions

    public static void ShowMovementLR(OnTutorialPanelDismissed callback)
    {
        // The callback is stored after the panel is shown and replaces any earlier one, so only
        // the latest pending callback will run.
        instance.ShowPanel(instance.movementLR);
        instance.dismissalCallback = callback;
    }

    public static void ShowMovementUD(OnTutorialPanelDismissed callback)
    {
        instance.ShowPanel(instance.movementUD);
        instance.dismissalCallback = callback;
    }

    public static void ShowFirstServePopup(OnTutorialPanelDismissed callback)
    {
        instance.ShowPanel(instance.servingTapAndHold);
        instance.dismissalCallback = callback;
    }

    public static void ShowSecondServePopup(OnTutorialPanelDismissed callback)
    {
        instance.ShowPanel(instance.servingPowerServe);
        instance.dismissalCallback = callback;
    }

    /// <summary>
    /// Fixed callback: dismissing this panel unpauses the match after the delay in UnpauseMatch.
    /// </summary>
    public static void ShowReturnCirclePopup()
    {
        instance.ShowPanel(instance.chargingTapAndHold);
        instance.dismissalCallback = instance.UnpauseMatch;
    }

    public static void ShowFirstPRTutorial(OnTutorialPanelDismissed callback)
    {
        instance.ShowPanel(instance.prDescription);
        instance.dismissalCallback = callback;
    }

    public static void ShowSecondPRTutorial(OnTutorialPanelDismissed callback)
    {
        instance.ShowPanel(instance.prEquipment);
        instance.dismissalCallback = callback;
    }

    public static void ShowPowerupTutorialMovementSpeed()
    {
        // Dismissing this panel unpauses the match.
        TutorialScreens.instance.ShowPanel(TutorialScreens.instance.powerupEnergyDrink);
        instance.dismissalCallback = instance.UnpauseMatch;
    }

    public static void ShowPowerupTutorialChargeSpeed()
    {
        instance.ShowPanel(instance.powerupPowerDrink);
        instance.dismissalCallback = instance.UnpauseMatch;
    }

    public static void ShowHypermodeTutorial()
    {
        instance.ShowPanel(instance.hyperMode);
        // Dismissing the first hyper-mode panel shows the charge panel, whose dismissal unpauses
        // the match.
        instance.dismissalCallback = ShowSecondHypermodeTutorial;
    }

    public static void ShowSecondHypermodeTutorial()
    {
        instance.ShowPanel(instance.hyperModeCharge);
        instance.dismissalCallback = instance.UnpauseMatch;
    }

    public static void ShowEndlessModeTutorial()
    {
        instance.ShowPanel(instance.endlessOpponent);
        instance.dismissalCallback = ShowSecondEndlessModeTutorial;
    }

    public static void ShowSecondEndlessModeTutorial()
    {
        instance.ShowPanel(instance.endlessButton);
        instance.dismissalCallback = OnSecondEndlessModeTutorialDismissed;
    }

    /// <summary>
    /// End of the endless chain: turns the stage select panel off and initialises the endless
    /// screen with false.
    /// </summary>
    static void OnSecondEndlessModeTutorialDismissed(){
        instance.stageSelect.GetComponent<Panel>().Transition("Off");
        instance.endless.Initialise(false);
    }

    /// <summary>
    /// OnOkayButtonPressed is called right after showing, so any callback pending from an earlier
    /// panel fires at once rather than on a tap.
    /// </summary>
    public static void ShowRateUsTutorial()
    {
        instance.ShowPanel(instance.rateUs);
        instance.OnOkayButtonPressed();
    }

    //---------------------------------------------------------------------------------------

    public static void HideAllTutorialScreens()
    {
        // rateUs and popup are hidden here, but IsInTutorial does not check them, so they can be
        // open while it returns false.
        instance.movementLR.SetActive(false);
        instance.movementUD.SetActive(false);
        instance.servingTapAndHold.SetActive(false);
        instance.servingPowerServe.SetActive(false);
        instance.chargingTapAndHold.SetActive(false);
        instance.prDescription.SetActive(false);
        instance.prEquipment.SetActive(false);
        instance.endlessOpponent.SetActive(false);
        instance.endlessButton.SetActive(false);
        instance.powerupPowerDrink.SetActive(false);
        instance.powerupEnergyDrink.SetActive(false);
        instance.hyperMode.SetActive(false);
        instance.hyperModeCharge.SetActive(false);
        instance.finalTutorial.SetActive(false);
        instance.rateUs.SetActive(false);
        instance.popup.SetActive(false);
    }

    void ShowPanel(GameObject panel)
    {
        panel.SetActive(true);
        panel.GetComponent<Panel>().Transition("On");
    }

    public bool IsInTutorial()
    {
        // activeInHierarchy also needs every parent to be active, so a panel under an inactive
        // parent counts as not shown.
        return (
            movementLR.activeInHierarchy ||
            movementUD.activeInHierarchy ||
            servingTapAndHold.activeInHierarchy ||
            servingPowerServe.activeInHierarchy ||
            chargingTapAndHold.activeInHierarchy ||
            prDescription.activeInHierarchy ||
            prEquipment.activeInHierarchy ||
            endlessOpponent.activeInHierarchy ||
            endlessButton.activeInHierarchy ||
            powerupPowerDrink.activeInHierarchy ||
            powerupEnergyDrink.activeInHierarchy ||
            hyperMode.activeInHierarchy ||
            hyperModeCharge.activeInHierarchy ||
            finalTutorial.activeInHierarchy
        );
    }

    public void OnOkayButtonPressed()
    {
        // The field is cleared before the call. A callback that shows another panel and stores a
        // new callback, as in the endless and hyper-mode chains, therefore keeps that new callback
        // instead of having it wiped.
        if (this.dismissalCallback != null)
        {
            var callback = this.dismissalCallback;
            this.dismissalCallback = null;
            callback();
        }
    }

    public static void ShowPopup(){
        instance.popup.SetActive(true);
        instance.popup.GetComponent<Animator>().SetTrigger("On");
    }

    public static void HidePopup(){
        instance.popup.SetActive(false);
    }

    /// <summary>
    /// ForceText is followed by LocaliseLabel, so the given string passes through the localisation
    /// component before it is displayed.
    /// </summary>
    public static void SetPopupText(string text){
        instance.popupText.GetComponent<LocalisationStringFinder>().ForceText(text);
        instance.popupText.GetComponent<LocalisationStringFinder>().LocaliseLabel();
    }

    public void UnpauseMatch()
    {
        // The match unpauses 0.8 s later through a coroutine on this object. WaitForSeconds uses
        // scaled time, so a zero timeScale would keep it waiting.
        StartCoroutine(DelayedUnpauseMatch(0.8f));
    }

    IEnumerator DelayedUnpauseMatch(float time){
        yield return new WaitForSeconds(time);
        TennisCourt.instance.PauseMatch(false);
    }
}
