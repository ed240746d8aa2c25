/*
 * Builds a table of cumulative experience thresholds and converts experience totals into
 * zero-based levels. The level cap depends on character quality: 0 selects the common cap, 1 the
 * rare cap, and anything else the epic cap. Awake calls Refresh, which sizes the table to the epic
 * cap. The static helpers read it through the instance, so every cap must fit the table.
 */
using UnityEngine;

public class GameData_ExpCurve : MonoBehaviour
{
    // GameData_ExpCurve determines how much EXP a character needs to gain to level up.
    public static GameData_ExpCurve instance;

    public int[] expPointsRequired;
    public int maxLevelCommonCharacters = 20;
    public int maxLevelRareCharacters = 25;
    public int maxLevelEpicCharacters = 30;
    public int growthConstant = 100;
    public int roundToNearest = 50;
    public float prevLevelMultiplier = 1.0f;

    public void Awake()
    {
        instance = this;
        Refresh();
    }

    public void OnDestroy()
    {
        instance = null;
    }

    public static int CalculateLevel(int exp, int characterQuality)
    {
        int maxLevel = characterQuality == 0 ? instance.maxLevelCommonCharacters :
            characterQuality == 1 ? instance.maxLevelRareCharacters : instance.maxLevelEpicCharacters;

        int[] expCurve = instance.expPointsRequired;

        // Returns the first level whose next threshold is above exp. With thresholds 0, 150, 300,
        // an exp of 200 gives level 1. Totals past the cap stop at maxLevel - 1.
        for (int i = 0; i < maxLevel - 1; ++i)
        {
            if (exp < expCurve[i + 1])
            {
                return i;
            }
        }

        return maxLevel - 1;
    }

    public static int ExpRequiredForLevel(int level)
    {
        if (level < instance.expPointsRequired.Length)
        {
            return instance.expPointsRequired[level];
        }

        // Levels past the table report the epic maximum.
        return MaxExp(2 /* Always show the max experience for an epic character */);
    }

    public static int MaxExp(int characterQuality)
    {
        return instance.expPointsRequired[MaxLevel(characterQuality) - 1];
    }

    public static int MaxLevel(int characterQuality)
    {
        return characterQuality == 0 ? instance.maxLevelCommonCharacters :
           characterQuality == 1 ? instance.maxLevelRareCharacters : instance.maxLevelEpicCharacters;
    }

    public void Refresh()
    {
        // Resize the array.
        expPointsRequired = new int[maxLevelEpicCharacters];

        expPointsRequired[0] = 0 /* Always start with 0 EP */;

        // A rounding step of zero or less becomes 1, which avoids division by zero.
        int roundToNearestSafe = roundToNearest <= 0 ? 1 : roundToNearest;

        for (int i = 1; i < expPointsRequired.Length; ++i)
        {
            int sqrt = (int)(growthConstant * Mathf.Sqrt(i));
            int prev = (int)(prevLevelMultiplier * expPointsRequired[i - 1]);

            int value = ((sqrt + prev) / roundToNearestSafe);

            // Always rounds up to the next multiple, even when the sum is already exact. With 100,
            // 50 and 1.0: level 1 = 150; level 2 = (141 + 150) / 50 = 5, giving 300; level 3 gives
            // 500.
            expPointsRequired[i] = (value + 1) * roundToNearestSafe;
        }
    }
}
