/*
 * Shows an end-of-point panel with both players' models, rackets and current score totals, then
 * hides it after a set time. Initialise builds the character and racket previews for a match.
 * Trigger plays the win or lose animation and copies the totals from ScoreBoard. Update counts the
 * display time down and fires the hide trigger once.
 */
using UnityEngine;
using UnityEngine.UI;

public class Score_EndOfPoint : MonoBehaviour
{
    public static Score_EndOfPoint instance;

    // references
    public Animator animator;
    public Text playerScoreText;
    public Text opponentScoreText;

    public float displayTime = 2;

    // members 
    private float displayTimeRemaining;
    private bool isShowing;

    public GameObject characterHolder;
    public GameObject characterRacketHolder;

    public GameObject opponentHolder;
    public GameObject opponentRacketHolder;

    GameObject characterInstance;
    GameObject racketInstance;

    GameObject opponentInstance;
    GameObject opponentRacketInstance;

    int logoCamLayer = 5;

    void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void Initialise(TennisPlayer_Base player, TennisPlayer_Base opponent)
    {
        instance = this;

        // Previews from an earlier Initialise are destroyed first, so repeated calls replace the
        // models instead of stacking more in the holders.
        Destroy(characterInstance);
        Destroy(racketInstance);

        Destroy(opponentInstance);
        Destroy(opponentRacketInstance);

        characterInstance = TennisUtils.AddCharacterToUI(player.characterData, player.hatData, characterHolder);
        opponentInstance = TennisUtils.AddCharacterToUI(opponent.characterData, opponent.hatData, opponentHolder);

        racketInstance = TennisUtils.AddRacketToUI(player.racketData, characterRacketHolder, true);
        opponentRacketInstance = TennisUtils.AddRacketToUI(opponent.racketData, opponentRacketHolder, true);
    }

    void Update()
    {
        displayTimeRemaining -= Time.deltaTime;
        // The timer keeps falling while hidden; isShowing makes the Off trigger fire only once per
        // Trigger call.
        if (displayTimeRemaining <= 0 && isShowing)
        {
            animator.SetTrigger("Off");
            isShowing = false;
        }
    }

    public void Trigger(bool playerWonPoint)
    {
        animator.SetTrigger(playerWonPoint == true ? "Score_Player" : "Score_Opponent");
        // Totals are read from ScoreBoard at call time, so calling this after IncrementScore shows
        // the point just awarded.
        playerScoreText.text = ScoreBoard.instance.playerScore.ToString();
        opponentScoreText.text = ScoreBoard.instance.opponentScore.ToString();

        displayTimeRemaining = displayTime;
        isShowing = true;
    }
}
