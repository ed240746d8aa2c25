/*
 * Holds an endless-mode run. The stage index is kept in PlayerPrefs under "endless_mode". The
 * class also keeps a list of pre-built StageData opponents, the rising power level and scale, and
 * the retry counters and cost. Awake registers the instance and calls Reset, which restarts at
 * stage 0 with stages 0 to 4 built. Each Advance moves one stage on and appends one more, so the
 * list always holds four stages beyond the current one. Every stage gets a random court, plus a
 * character, racket and hat whose quality rarityRanges allows at that stage index.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;

[System.Serializable]
public class GameData_EndlessMode : MonoBehaviour
{
    public static GameData_EndlessMode instance = null;

    public List<RarityRange> rarityRanges;
    public List<StageRewards> stageRewards;

    /// <summary>
    /// Matches the stage's powerLevel, since Reset and Advance apply the same base-plus-increase
    /// formula that BuildStage uses.
    /// </summary>
    public int currentPowerLevel { get; private set; }
    public float currentScale { get; private set; }
    public List<StageData> allStages { get; private set; }
    public StageData currentStageData { get; private set; }

    public int basePowerLevel = 10;
    public int powerLevelIncreasePerStage = 5;
    public float scaleIncreasePerStage = 0.1f;
    public float minimumScale = 1.0f;
    public float maximumScale = 2.0f;

    // Retry costs (the base retry cost is the number of coins you must pay to retry the first time. Every
    // subsequent retry cost is the previous cost multiplied by the multiplier. -1 equals unlimited retries
    // if you're paying with coins.)
    [Header("Retry Costs")]
    public int baseRetryCost = 100;
    public int retryCostMultiplier = 2;
    public int maxCoinRetries = -1;
    /// <summary>
    /// CanRetryVideo allows retries while the count is below this, so 2 allows two video retries.
    /// </summary>
    public int maxVideoRetries = 2;

    private int currentRetryCost;
    private int currentRetryAttemptCoins;
    private int currentRetryAttemptVideo;

    /// <summary>
    /// Static, so it survives Reset. The first stage of a new run also avoids the character picked
    /// last.
    /// </summary>
    private static GameData.CharacterData lastCharacterChosen;

    public void Awake()
    {
        instance = this;
        Reset();
    }

    public void OnDestroy()
    {
        instance = null;
    }

    public static int CurrentEndlessStage()
    {
        // Returns -1 if nothing was ever stored; Awake overwrites it with 0 through Reset.
        return PlayerPrefs.GetInt("endless_mode", -1);
    }

    public static void SetEndlessStage(int stageIndex)
    {
        PlayerPrefs.SetInt("endless_mode", stageIndex);
    }

    public static void Advance()
    {
        SetEndlessStage(CurrentEndlessStage() + 1);

        // Reports one more than the new index, so advancing from 0 to 1 sends 2.
        Analytics.CustomEvent("Endless Mode", new Dictionary<string, object>
        {
                { "Advanced", CurrentEndlessStage() + 1}
        });

        instance.currentPowerLevel += instance.powerLevelIncreasePerStage;
        // With minimum 1.0, step 0.1 and maximum 2.0, the scale reaches 2.0 after ten advances and
        // stays there.
        instance.currentScale = Mathf.Clamp(instance.currentScale + instance.scaleIncreasePerStage, instance.minimumScale, instance.maximumScale);

        // The new stage's index equals the list count before adding. The current stage is then
        // read by the stored index.
        instance.allStages.Add(instance.BuildStage(instance.allStages.Count));
        instance.currentStageData = instance.allStages[CurrentEndlessStage()];
    }

    public static bool CanRetryVideo()
    {
        return instance.currentRetryAttemptVideo < instance.maxVideoRetries;
    }

    public static bool CanRetryCoins()
    {
        return instance.maxCoinRetries == -1 || instance.currentRetryAttemptCoins < instance.maxCoinRetries;
    }

    public static bool Retry()
    {
        // We don't refresh the final enemy from above so that retrying actually provides the player with a meaningful change
        // to actually win the game (as opposed to just hitting a better enemy but dying immediately).

        if (instance.currentRetryCost <= GameData.GetCoins())
        {
            // Retry does not consult CanRetryCoins; callers check that separately. With base 100
            // and multiplier 2, successive costs are 100, 200, 400. When coins are short it
            // returns false and changes nothing.
            GameData.AdjustCoinCount(-instance.currentRetryCost);
            instance.currentRetryCost *= instance.retryCostMultiplier;
            instance.currentRetryAttemptCoins++;
            return true;
        }
        else
        {
            return false;
        }
    }

    public static int RetryCost()
    {
        return instance.currentRetryCost;
    }

    public static void DidRetryWithVideo()
    {
        // Only counts the attempt and swaps the music; no coins are charged and the coin retry
        // cost is unchanged.
        instance.currentRetryAttemptVideo++;

        AudioController.Stop("Music_Main");
        AudioController.Stop("Music_MainND");
        AudioController.Play("Music_End");
    }

    public void Reset()
    {
        SetEndlessStage(0);

        currentPowerLevel = basePowerLevel;
        currentScale = minimumScale;
        currentRetryCost = baseRetryCost;
        currentRetryAttemptCoins = 0;
        currentRetryAttemptVideo = 0;

        allStages = new List<StageData>();

        for (int i = 0; i < 5; ++i)
        {
            allStages.Add(BuildStage(i));
        }

        currentStageData = allStages[0];

        foreach(var stageReward in stageRewards)
        {
            // A reward counts as already unlocked if any item it names is already owned.
            stageReward.alreadyUnlocked =
                ((stageReward.character != string.Empty && GameData.IsCharacterUnlocked(stageReward.character)) ||
                (stageReward.racket != string.Empty && GameData.IsRacketUnlocked(stageReward.racket)) ||
                (stageReward.hat != string.Empty && GameData.IsHatUnlocked(stageReward.hat)));

            // A reward that names no character, racket or hat is treated as unlocked.
            if (stageReward.character == string.Empty && stageReward.racket == string.Empty && stageReward.hat == string.Empty)
            {
                stageReward.alreadyUnlocked = true;
            }
        }
    }

    private StageData BuildStage(int stageIndex)
    {
        StageData data = new StageData();
        data.character = SelectRandomCharacter(stageIndex);
        data.racket = SelectRandomRacket(stageIndex);
        data.hat = SelectRandomHat(stageIndex);

        // For example, base 10 and increase 5 give stage index 3 a power level of 10 + 3 * 5 = 25.
        data.powerLevel = basePowerLevel + (stageIndex * powerLevelIncreasePerStage);

        data.court = SelectRandomCourt();

        // The scan runs from the end, so the last range whose startLevel is at or below the index
        // sets the reward. This fits rarityRanges ordered by ascending startLevel. If no range
        // matches, expReward stays 0.
        for (int i = rarityRanges.Count - 1; i >= 0; --i)
        {
            if (stageIndex >= rarityRanges[i].startLevel)
            {
                data.expReward = rarityRanges[i].expReward;
                break;
            }
        }

        return data;
    }

    private GameData.CourtData SelectRandomCourt()
    {
        var collection = GameData.instance.orderedCourts;
        return collection[Random.Range(0, collection.Count)];
    }

    private GameData.CharacterData SelectRandomCharacter(int stageIndex)
    {
        bool[] unlockRanges = new bool[3];

        CalculateUnlockRanges(ref unlockRanges, stageIndex);

        var availableCharacters = new List<GameData.CharacterData>();
        availableCharacters.Capacity = GameData.instance.orderedCharacters.Count;
        foreach (var c in GameData.instance.orderedCharacters)
        {
            if (unlockRanges[c.quality])
            {
                availableCharacters.Add(c);
            }
        }

        GameData.CharacterData character;

        // Redraws until the pick differs from the previous stage's character, unless only one
        // character is allowed.
        while (true)
        {
            character = availableCharacters[Random.Range(0, availableCharacters.Count)];

            if (character != lastCharacterChosen || availableCharacters.Count == 1)
            {
                lastCharacterChosen = character;
                break;
            }
        }

        return character;
    }

    private GameData.RacketData SelectRandomRacket(int stageIndex)
    {
        bool[] unlockRanges = new bool[3];

        CalculateUnlockRanges(ref unlockRanges, stageIndex);

        var availableRackets = new List<GameData.RacketData>();
        availableRackets.Capacity = GameData.instance.orderedRackets.Count;
        foreach (var c in GameData.instance.orderedRackets)
        {
            if (unlockRanges[c.quality])
            {
                availableRackets.Add(c);
            }
        }

        return availableRackets[Random.Range(0, availableRackets.Count)];
    }

    private GameData.HatData SelectRandomHat(int stageIndex)
    {
        bool[] unlockRanges = new bool[3];

        CalculateUnlockRanges(ref unlockRanges, stageIndex);

        var availableHats = new List<GameData.HatData>();
        availableHats.Capacity = GameData.instance.orderedHats.Count;
        foreach (var c in GameData.instance.orderedHats)
        {
            if (unlockRanges[c.quality])
            {
                availableHats.Add(c);
            }
        }

        return availableHats[Random.Range(0, availableHats.Count)];
    }

    /// <summary>
    /// Fills the allowed flags for qualities 0 to 2; qualities with no range stay false. A later
    /// range with the same quality overwrites an earlier one. For example, a range with quality 1,
    /// startLevel 3 and endLevel 10 allows rare items from index 3 to 10. endLevel -1 never closes.
    /// </summary>
    private void CalculateUnlockRanges(ref bool[] unlockRanges, int stageIndex)
    {
        foreach (var r in rarityRanges)
        {
            if (r.quality >= 3)
            {
                continue;
            }

            if (stageIndex >= r.startLevel &&
               (stageIndex <= r.endLevel || r.endLevel == -1))
            {
                unlockRanges[r.quality] = true;
            }
            else
            {
                unlockRanges[r.quality] = false;
            }
        }
    }

    public StageRewards FindRewardForStageNumber(int stageNumber)
    {
        foreach(var r in stageRewards)
        {
            // Returns the first reward for that stage, or null when there is none.
            if(r.stage == stageNumber)
            {
                return r;
            }
        }

        return null;
    }

    [System.Serializable]
    public class RarityRange
    {
        public int quality;
        public int startLevel;
        public int endLevel = 10;
        public int expReward = 100;
    }

    [System.Serializable]
    public class StageRewards
    {
        public string character;
        public string racket;
        public string hat;

        [HideInInspector]
        public bool alreadyUnlocked;

        public int stage = 10;
        public int altCoinReward = 100;
    }

    // Data that represents a single endless mode match.
    public class StageData
    {
        public GameData.CourtData court;
        public GameData.CharacterData character;
        public GameData.RacketData racket;
        public GameData.HatData hat;

        public int powerLevel;
        public int expReward;
    }
}
