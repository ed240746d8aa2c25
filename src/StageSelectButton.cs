/*
 * Fills one stage node from an event: the court image, the opponent's rating and upper-cased name,
 * and a freshly built opponent model. Each value is written to the locked, PR-locked and unlocked
 * variants, so whichever node is visible already holds the data. The rating comes from a
 * PlayerStats built from the opponent's character, racket, hat and experience level.
 * ShowCompletionMedal toggles the medal node on its own.
 */
using UnityEngine;
using UnityEngine.UI;

public class StageSelectButton : MonoBehaviour
{
    public Animator contentAnimator;

    public GameObject courtImages;

    [Header("Info")]
    public GameObject lockedNode;
    public GameObject lockedNodePR;
    public GameObject unlockedNode;

    public GameObject medalNode;


    [Header("Character")]
    public GameObject characterHolderLocked;
    public GameObject characterHolderUnlocked;

    public Text ratingTextLocked;
    public Text ratingTextLockedPR;
    public Text ratingTextUnlocked;

    public Text nameTextLocked;
    public Text nameTextLockedPR;
    public Text nameTextUnlocked;

    GameData.CharacterData currentCharacter;	

    public void SetEventData(GameData.SeriesData.Event eventData)
    {
        SetCourt(eventData.court);

        PlayerStats opponentStats = new PlayerStats(eventData.opponent,
                                                    eventData.opponentRacket,
                                                    eventData.opponentHat,
                                                    eventData.opponentExpLevel,
                                                    true);

        this.ratingTextLocked.text = opponentStats.rating.ToString();
        this.ratingTextLockedPR.text = this.ratingTextLocked.text;
        this.ratingTextUnlocked.text = this.ratingTextLocked.text;

        this.nameTextLocked.text = eventData.opponent.name.ToUpper();
        this.nameTextLockedPR.text = this.nameTextLocked.text;
        this.nameTextUnlocked.text = this.nameTextLocked.text;

		// Old models are destroyed before new ones are added, so repeated SetEventData calls don't
		// stack characters in the holders.
		UnityUtil.DestroyAllChildren(characterHolderLocked);
		UnityUtil.DestroyAllChildren(characterHolderUnlocked);
        TennisUtils.AddCharacterToUI(eventData.opponent, eventData.opponentHat, characterHolderLocked);
        TennisUtils.AddCharacterToUI(eventData.opponent, eventData.opponentHat, characterHolderUnlocked);
    }

    public void ShowCompletionMedal(bool show){
        medalNode.SetActive(show);
    }

    /// <summary>
    /// Child i of courtImages must line up with courts[i], and the holder needs at least seven
    /// children. Each child is shown when the court name contains its word. Example: a court named
    /// "SnowPeak" turns on only child 5.
    /// </summary>
    void SetCourt(GameData.CourtData data) {
        string[] courts = { "Bouncy", "Farm", "Forest", "Orange", "SciFi", "Snow", "Volcano" };

        for (int i = 0; i < courts.Length; ++i) {
            courtImages.transform.GetChild(i).gameObject.SetActive(data.name.Contains(courts[i]));
        }
    }
}
