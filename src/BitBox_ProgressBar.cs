/*
 * Animates a coin count along a chain of bars, one per quality tier, each spanning two consecutive
 * bitboxUnlockCosts entries, with the first bar starting at 0. Trigger picks the starting bar, a
 * clamped duration and a speed. Update then advances the value each frame, moves to the next bar
 * with a tick sound when one fills, and calls the completion callback at the target.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class BitBox_ProgressBar : MonoBehaviour
{
    [System.Serializable]
    public class BarData
    {
        public GameObject parentNode;
        public Image fillImage;
        public Text barText;
    }

    public List<BarData> barData;
    public float incrementPerSecond = 100;
    public float minAnimationTime = 1.0f;
    public float maxAnimationTime = 3.0f;


    public delegate void AnimationComplete();

    AnimationComplete completionCallback;
    float animationDuration;
    bool isAnimating;
    bool isAnimationPaused;

    float barStart;
    float barEnd;

    float valueInterpStart;
    float valueInterpEnd;

    float currentValue;
    float currentInterpolationSpeed;
    int currentQuality;

    public List<int> bitboxUnlockCosts;
    public int unlockQuality { get; private set; }

    public void Trigger(AnimationComplete onComplete, int startValue, int endValue)
    {
        // Example: 50 to 250 at 100 per second takes 2 s, so the speed below is 100 per second; a
        // gap of 20 gives 0.2 s, which is raised to the 1 s minimum.
        animationDuration = (endValue - startValue) / incrementPerSecond;
        animationDuration = Mathf.Clamp(animationDuration, minAnimationTime, maxAnimationTime);

        valueInterpStart = startValue;
        valueInterpEnd = endValue;

        // Bar range example with costs 100, 250, 500: a start of 120 is first at or below 250, so
        // quality is 1 and the bar spans 100 to 250; a start above 500 falls back to the last
        // index.
        currentQuality = GetCurrentBitBoxQuality(startValue);
        barStart = currentQuality == 0 ? 0 : bitboxUnlockCosts[currentQuality - 1];
        barEnd = bitboxUnlockCosts[Mathf.Min(currentQuality, bitboxUnlockCosts.Count - 1)];

        currentValue = valueInterpStart;
        currentInterpolationSpeed = animationDuration > 0.0f ? (float)(endValue - startValue) / animationDuration : 0;

        isAnimating = true;
        isAnimationPaused = false;

        completionCallback = onComplete;

        //Determine whether this tick would result in an unlock and store the quality.
        unlockQuality =
            endValue >= bitboxUnlockCosts[0] && endValue < bitboxUnlockCosts[1] ? 0 :
            endValue >= bitboxUnlockCosts[1] && endValue < bitboxUnlockCosts[2] ? 1 :
                endValue >= bitboxUnlockCosts[2] ? 2 : -1;

        UpdateVisuals();
    }


    public void Update()
    {
        if (isAnimating)
        {
            if (!isAnimationPaused)
            {
                currentValue += currentInterpolationSpeed * Time.deltaTime;

                // Reaching the target ends the animation, mid-bar if need be; otherwise at most
                // one bar is advanced per frame, never past the last barData entry.
                if (currentValue >= valueInterpEnd)
                {
                    currentValue = valueInterpEnd;
                    isAnimating = false;

                    if (completionCallback != null)
                    {
                        completionCallback();
                    }
                }
                else if (currentValue >= barEnd && currentQuality < barData.Count - 1)
                {
                    currentQuality++;
                    barStart = currentQuality == 0 ? 0 : bitboxUnlockCosts[currentQuality - 1];
                    barEnd = bitboxUnlockCosts[Mathf.Min(currentQuality, bitboxUnlockCosts.Count - 1)];

                    PlayTickSFX();
                }
            }
            // Runs while paused too, so the bar stays drawn at its frozen value.
            UpdateVisuals();
        }
    }

    public void SetPaused(bool paused)
    {
        isAnimationPaused = paused;
    }

    int GetCurrentBitBoxQuality(int coinCount)
    {
        for (var i = 0; i < bitboxUnlockCosts.Count; i++)
        {
            if (coinCount <= bitboxUnlockCosts[i])
                return i;
        }

        return bitboxUnlockCosts.Count - 1;
    }

    void UpdateVisuals()
    {
        for (var i = 0; i < barData.Count; i++)
        {
            barData[i].parentNode.SetActive(currentQuality == i);
        }

        // Fill is the fraction of the current range, capped at 1: 175 in 100–250 draws 0.5 and
        // reads "175/250".
        barData[currentQuality].fillImage.fillAmount = Mathf.Min((currentValue - barStart) / (barEnd - barStart), 1.0f);
        barData[currentQuality].barText.text = ((int)currentValue).ToString() + "/" + ((int)barEnd).ToString();
    }

    public void RefreshDisplay(int newValue)
    {
        // Reuses Trigger with a target one above to set the bar for a fixed value, then stops the
        // animation; this also replaces the callback with null and recomputes unlockQuality.
        Trigger(null, newValue, (newValue + 1));
        UpdateVisuals();
        isAnimating = false;
    }

    public void PlayTickSFX()
    {
        AudioController.Play("UI_BitTick");
    }
}
