using UnityEngine;
using UnityEngine.UI;

public class LevelSelectButton : MonoBehaviour
{
    [HideInInspector]
    public int seriesNumber;                // Number of the series associated with this button
    public Animator animator;               // Animator component
    public Text nameText;                   // Text display
    public Text progressPercentText;        // Number for percentage
    public Image progressBar;               // Fill image sprite
    public GameObject lockModel;            // 3D Model
    public bool summerSlam;

    public GameObject progressionBarNode;
    public GameObject progressionBarFullNode;

    // Update the progress bar to represent the player's progress
    public void InitialiseProgressBars()
    {
        if (progressPercentText != null)
        {
            float progressionPercentage = GameData.GetSeriesProgression(seriesNumber);
            if(summerSlam)
            {
                progressionPercentage = GameData.GetSeriesProgressionSS(seriesNumber);
            }

            int intPercentage = (int)(progressionPercentage * 100);
            progressPercentText.text = intPercentage.ToString();

            if (intPercentage >= 100)
            {
                progressionBarFullNode.SetActive(true);
                progressionBarNode.SetActive(false);
            }
            else
            {
                progressBar.fillAmount = progressionPercentage;
                progressionBarFullNode.SetActive(false);
                progressionBarNode.SetActive(true);
            }
        }
    }
}
