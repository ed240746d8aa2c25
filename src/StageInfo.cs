/*
 * Fills and shows the pre-match screen for one standard or summer slam event. It shows the title,
 * player and opponent names, PR ratings and 3D previews, and the reward with its drop chance. Show
 * stores the series and event numbers. OnPlayPressed reuses them to look the event up again, check
 * the player's PR against the event requirement, and set it as the current event before starting
 * the title sequence. The panel on this object and the one on stageInfo2D move together on show
 * and on back.
 */
using UnityEngine;
using UnityEngine.UI;

// Screen that presents player with information about the upcoming match.
//  Reference is stored for use in Stage Select screen.
public class StageInfo : MonoBehaviour
{
    // panel references 
    private Panel panel;
    private Panel panel2D;

    public GameObject stageInfo2D;
    public GameObject playButton;

    private int seriesNumber;
    private int eventNumber;

    [Header("Header")]
    public Text titleText;
    public Text expText;

    [Header("Player")]
    public Text playerName;
    public Text playerPR;
    public GameObject playerCharacterHolder;
    public GameObject playerRacketHolder;

    [Header("Opponent")]
    public Text opponentName;
    public Text opponentPR;
    public GameObject opponentCharacterHolder;
    public GameObject opponentRacketHolder;

    [Header("Reward")]
    public Text rewardCoins;
    public Text rewardItem;
    public GameObject rewardCharacterHolder;
    public GameObject rewardRacketHolder;
    public GameObject rewardHatHolder;

    // rendering instances
    GameObject playerCharacterInstance;
    GameObject playerRacketInstance;

    GameObject opponentCharacterInstance;
    GameObject opponentRacketInstance;

    public bool isSummerSlam = false;
    
    public void Awake()
    {
        // Both Panel components are cached here, so Awake must have run before Show or
        // OnBackPressed transitions them.
        panel = GetComponent<Panel>();
        panel2D = stageInfo2D.GetComponent<Panel>();
    }

    public void Show(int seriesNumber, int eventNumber, bool summerSlam)
    {
        isSummerSlam = summerSlam;
        AudioController.Play("UI_PreVS_Enter");
        gameObject.SetActive(true);

        this.seriesNumber = seriesNumber;
        this.eventNumber = eventNumber;
        GameData.SeriesData.Event stageData = GameData.GetEvent(seriesNumber, eventNumber);

        // The summer slam lookup replaces the standard one, using the same series and event
        // numbers.
        if (summerSlam)
        {
            stageData = GameData.GetEventSS(seriesNumber, eventNumber);
        }
        // Event numbers are zero-based in titles: 0 shows MATCH 1 and 3 shows MATCH 4, while 4 is
        // labelled FINAL MATCH instead of MATCH 5.
        if (eventNumber == 4)
        {
            titleText.text = "FINAL MATCH";
        }
        else
        {
            titleText.text = "MATCH " + (eventNumber + 1);
        }

        InitialisePlayer();
        InitialiseOpponent(stageData.opponent, stageData.opponentRacket, stageData.opponentHat, stageData.opponentExpLevel);

        // initialise reward display
        InitialiseReward(stageData.reward);

        panel.Transition(panel.defaultOnTransition);
        panel2D.Transition(panel.defaultOnTransition);
    }

    // launch match!
    public void OnPlayPressed()
    {
        AudioController.Play("UI_PreVS_Exit");

        // Uses the numbers stored by Show, so a Show call must come first; isSummerSlam picks the
        // same lookup Show used.
        GameData.SeriesData.Event stageData = GameData.GetEvent(seriesNumber, eventNumber);
        if (isSummerSlam)
        {
            stageData = GameData.GetEventSS(seriesNumber, eventNumber);
        }

        // request higher PR!
        int PR = PlayerStats.CalcCurrentPlayerPR();
        // Below the requirement the match does not start. The popup's dismiss callback does
        // nothing, which leaves the player on this screen.
        if (PR < stageData.prRequirement)
        {
            PopUp_Generic.Show("Not Enough PR", "Level Up Your Characters!", "Ok", OnPopupDismissed);
        }
        else
        {
            // transition and trigger title video
            if (isSummerSlam)
            {
                GameData.SetCurrentEventSS(seriesNumber, eventNumber);
            }
            else
            {
                GameData.SetCurrentEvent(seriesNumber, eventNumber);
            }
            
            // The current event is set on the lines above first, because the title sequence reads
            // its summer slam flag back through GetCurrentEvent.
            ActionCamera.instance.PlayTitleOut(false, GameData.GetCurrentEvent().isSummerSlam);
            playButton.GetComponent<PlayAudio>().PlayClip("Music_End");
            playButton.GetComponent<StopAudio>().StopClip("Music_MainND");
            playButton.GetComponent<StopAudio>().StopClip("Music_Main");
            playButton.GetComponent<PanelNotifier>().TransitionAll();
        }
    }

    public void OnPopupDismissed()
    {
        // do nothing...
    }

    /// <summary>
    /// The flag picks which stage select screen is told about the return; both paths then
    /// transition both panels off.
    /// </summary>
    public void OnBackPressed(bool _summerSlam=false)
    {
        if(_summerSlam)
        {
            StageSelect_SummerSlam.instance.OnReturnFromStageInfo();
        }
        else
        {
            StageSelect.instance.OnReturnFromStageInfo();
        }
        
        panel.Transition(panel.defaultOffTransition);
        panel2D.Transition(panel.defaultOffTransition);
    }

    // setup UI for current player
    private void InitialisePlayer()
    {
        // Earlier previews are destroyed, so calling Show again replaces the models instead of
        // adding to them.
        Destroy(playerCharacterInstance);
        Destroy(playerRacketInstance);

        // The rating comes from a PlayerStats built from the selected character, racket, hat and
        // exp level. The opponent's version passes true as the last argument where this one passes
        // false.
        PlayerStats stats = new PlayerStats(GameData.SelectedCharacter(), GameData.SelectedRacket(), GameData.SelectedHat(), GameData.GetExpLevelForSelectedCharacter(), false);

        playerName.text = GameData.SelectedCharacter().name.ToUpper();
        playerPR.text = stats.rating.ToString();

        playerCharacterInstance = TennisUtils.AddCharacterToUI(GameData.SelectedCharacter(), GameData.SelectedHat(), playerCharacterHolder);
        playerRacketInstance = TennisUtils.AddRacketToUI(GameData.SelectedRacket(), playerRacketHolder, true);
    }

    // setup UI for current opponent
    private void InitialiseOpponent(GameData.CharacterData character, GameData.RacketData racket, GameData.HatData hat, int exp)
    {
        Destroy(opponentCharacterInstance);
        Destroy(opponentRacketInstance);

        PlayerStats stats = new PlayerStats(character, racket, hat, exp, true);

        opponentName.text = character.name.ToUpper();
        opponentPR.text = stats.rating.ToString();

        opponentCharacterInstance = TennisUtils.AddCharacterToUI(character, hat, opponentCharacterHolder);
        opponentRacketInstance = TennisUtils.AddRacketToUI(racket, opponentRacketHolder, true);
    }

    private void InitialiseReward(GameData.RewardData data)
    {
        // All reward holders and the chance label are hidden first. Only the holder that matches
        // the item type is then shown; an unknown type or missing item name leaves just the coins
        // and XP.
        rewardCharacterHolder.SetActive(false);
        rewardRacketHolder.SetActive(false);
        rewardHatHolder.SetActive(false);
        rewardItem.gameObject.SetActive(false);

        rewardCoins.text = data.coins.ToString() + " Coins";
        expText.text = data.exp.ToString() + " XP";

        // Each branch also requires the item name to exist in the matching GameData table before
        // indexing it.
        if (data.itemType == "character" && GameData.instance.characters.ContainsKey(data.itemName))
        {
            InitialiseReward3D(GameData.instance.characters[data.itemName].prefab, rewardCharacterHolder, data.itemChance);
        }
        else if (data.itemType == "racket" && GameData.instance.rackets.ContainsKey(data.itemName))
        {
            InitialiseReward3D(GameData.instance.rackets[data.itemName].prefab, rewardRacketHolder, data.itemChance);
        }
        else if (data.itemType == "hat" && GameData.instance.hats.ContainsKey(data.itemName))
        {
            InitialiseReward3D(GameData.instance.hats[data.itemName].prefab, rewardHatHolder, data.itemChance);
        }
        else
        {
            rewardItem.gameObject.SetActive(false);
        }
    }

    private void InitialiseReward3D(GameObject prefab, GameObject parent, float chance)
    {
        // Earlier reward models under this holder are removed, so repeated Show calls don't pile
        // them up.
        UnityUtil.DestroyAllChildren(parent);
        GameObject instanceOBJ = Instantiate(prefab);
        instanceOBJ.transform.SetParent(parent.transform, false);

        UnityUtil.SetLayerRecursive(instanceOBJ, parent);


        parent.SetActive(true);

        // The chance is shown as a truncated whole percent: 0.25 shows 25%, and 0.339 shows 33%.
        int chanceAsInt = (int)(100 * chance);
        
        rewardItem.text = chanceAsInt.ToString() + "%";
        rewardItem.gameObject.SetActive(true);
    }
}
