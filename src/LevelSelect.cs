using UnityEngine;

public class LevelSelect : MonoBehaviour
{
    public static LevelSelect instance = null;  // Singleton

    public GameObject seriesHandler;            // Holder for the series button handlers
    public StageSelect stageSelect;             // Stage select screen object
    private LevelSelectButton[] levelSelectButtons;  // References to the level select buttons
    private Panel panel;                        // This screen's panel

    void Awake()
    {
        instance = this;
        panel = GetComponent<Panel>();

        // Find all of the series buttons
        levelSelectButtons = seriesHandler.GetComponentsInChildren<LevelSelectButton>(true);
    }

    public void OnDestroy()
    {
        instance = null;
    }

    // Update the series display text and state
    public void Update()
    {
        int seriesUnlocked = GameData.GetSeriesUnlocked();
        for (int i = 0; i < levelSelectButtons.Length; ++i)
        {
            // Set series name
            levelSelectButtons[i].nameText.text = GameData.instance.orderedSeries[i].name.ToUpper();

            // Disable series button if not currently unlocked
            levelSelectButtons[i].GetComponent<UnityEngine.UI.Button>().enabled = (i <= seriesUnlocked);

            // Setup level select progress
            levelSelectButtons[i].seriesNumber = i;
            levelSelectButtons[i].InitialiseProgressBars();

            if (i <= seriesUnlocked)
            {
                Animator animator = levelSelectButtons[i].animator;
                if (animator != null && !animator.GetCurrentAnimatorStateInfo(0).IsName("Open_Idle")
                    && !animator.GetBool("Unlock") && !animator.GetCurrentAnimatorStateInfo(0).IsName("Unlock"))
                {
                    // Jump back to open state, unless it is there already or the unlock is playing
                    levelSelectButtons[i].animator.Play("Open_Idle", 0, 0.0f);
                }

                if (levelSelectButtons[i].lockModel != null)
                {
                    levelSelectButtons[i].lockModel.SetActive(false);
                }
            }
        }
    }

    // A series button was pressed, determine which series & init the player's level from data
    public void OnSeriesSelected(GameObject buttonPressed)
    {
        System.Collections.Generic.List<GameData.SeriesData> orderedSeries = GameData.instance.orderedSeries;
        for (int i = 0; i < levelSelectButtons.Length && i < orderedSeries.Count; ++i)
        {
            if (levelSelectButtons[i].gameObject == buttonPressed)
            {
                // Initialise next screen with selected series
                stageSelect.Initialise(orderedSeries[i]);
                return;
            }
        }
    }

    public void ShowAndUnlockNextSeries()
    {
        // Show the stage select screen
        panel.Transition(panel.defaultOnTransition);

        GameData.SeriesData.Event eventData = GameData.GetCurrentEvent();

        levelSelectButtons[eventData.seriesNumber].animator.SetTrigger("Unlock");
    }
}
