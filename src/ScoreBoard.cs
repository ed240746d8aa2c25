using UnityEngine;
using UnityEngine.UI;

// Opponent + player point totals (and set totals from some games)
// - Records point total.
// - Determines victory (based on number of sets requuired to win)
[System.Serializable]
public class ScoreBoard : MonoBehaviour
{
    // singleton instance 
    public static ScoreBoard instance; 

    // references 
    public Animator animator; 

    public PlayerData playerData;
    public PlayerData opponentData;

    public int pointsRequiredForVictory = 6; // lower if you want to win in fewer points!
    public int leadRequiredForVictory = 2;  // defaults to 2 points (eg. 6-4)

    [System.Serializable]
    public struct PlayerData
    {
        public Text name;
        public Text score;
    }

    // current score totals 
    public int playerScore {get; private set;}
    public int opponentScore {get; private set;}

    // check for victory conditions each time points are awarded (reset after each new game)
    public bool playerVictory {get; private set;}
    public bool opponentVictory {get; private set;}

    // set up doesnt rely on anything but itself so can be done in Awake
    public void Awake()
    {
        instance = this;
    }

    public void OnDestroy()
    {
        instance = null;
    }

    public void Reset()
    {
        instance = this;
        
        playerData.name.text = TennisCourt.instance.player.basePlayer.characterData.name.ToUpper();
        opponentData.name.text = TennisCourt.instance.opponent.basePlayer.characterData.name.ToUpper();
        
        playerData.score.text = "0";
        opponentData.score.text = "0";

        playerScore = 0;
        opponentScore = 0;

        playerVictory = false;
        opponentVictory = false;

        SetServeIcon(true);
    }

    // add point to player/opponent score, check for victory conditions
    public void IncrementScore(bool player)
    {
        // award player 
        if (player)
        {
            AudioController.Play("PointWin");
            AudioController.Play("CrowdCheer");
            playerScore++;

            // check player for victory condition
            playerVictory = CheckForVictoryCondition(playerScore, opponentScore);

            // update display
            playerData.score.text = playerScore.ToString();
        }
        // award opponent
        else
        {
            AudioController.Play("PointLose");

            opponentScore++;
            opponentVictory = CheckForVictoryCondition(opponentScore, playerScore);
            opponentData.score.text = opponentScore.ToString();
        }
    }

    public void SetServeIcon(bool player)
    {
    }

    // does opponent have total score required to win, combination of total score and difference in score from other player 
    public bool CheckForVictoryCondition(int score0, int score1)
    {
        return (score0 >= pointsRequiredForVictory && (score0 - score1) >= leadRequiredForVictory);
    }

    public bool CouldPlayerWinMatchThisPoint()
    {
        return CheckForVictoryCondition(playerScore + 1, opponentScore);
    }

    public bool IsFirstPoint()
    {
        return playerScore == 0 && opponentScore == 0;
    }

    public void Show()
    {
        animator.SetTrigger("On");
    }

    public void Hide()
    {
        animator.SetTrigger("Off");
    }
}
