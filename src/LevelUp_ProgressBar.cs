using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This class models the boost progress bar that is available to the player
/// </summary>
public class LevelUp_ProgressBar : MonoBehaviour
{
    public delegate void AnimationComplete();

    public Image fillImage;                         // The fill image component provided by unity
    public Text barText;                            // The text used when drawing values on top of the ui component
    public Text lvlText;                            // The text used to label the current experience level in the game
    public float incrementPerSecond = 20f;          /// The speed in which the bar should progess through experience. 
    public float maxAnimationTime = 3f;             // After this time animation will complete no matter what.
    private float animationDuration;                // A calculated value based on the target experience and incrementPerSecond
    private bool isAnimating = false;               // If the bar is currently animating
    private bool isAnimationPaused = false;         // If the animation is currently paused
    private float barStart;                         // The starting xp to display on the bar
    private float barEnd;                           // The ending xp to display on the bar
    private float valueInterpStart;                 // The starting xp to display on the bar
    private float valueInterpEnd;                   // The ending xp to interpolate toward
    private float currentValue;                     // The current xp value that is displayed.
    private float currentInterpolationSpeed;        // The current speed at which we should interpolate the value
    private int currentLevel = 0;
    private int characterQuality = 0;
    private AnimationComplete completionCallback;   // Call back method for when the animation has completed

    /// <summary>
    /// Triggers the progress bar to start animation from the start to the end xp values. Completion callback is called when the animation has completed.
    /// </summary>
    /// <param name="onComplete">The callback method to call on completion of the animation.</param>
    /// <param name="startValue">The starting value for an experience bar.</param>
    /// <param name="endValue">The ending value for an experience bar animation.</param>
    public void Trigger(AnimationComplete onComplete, int startValue, int endValue, int characterQuality)
    {
        this.completionCallback = onComplete;
        this.characterQuality = characterQuality;
        this.animationDuration = (endValue - startValue) / incrementPerSecond;
        this.animationDuration = Mathf.Min(animationDuration, maxAnimationTime);
        this.valueInterpStart = startValue;
        this.valueInterpEnd = endValue;
        this.currentLevel = GameData_ExpCurve.CalculateLevel(startValue, characterQuality);
        this.barStart = GameData_ExpCurve.ExpRequiredForLevel(currentLevel);
        this.barEnd = GameData_ExpCurve.ExpRequiredForLevel(currentLevel + 1);
        this.currentValue = valueInterpStart;
        this.currentInterpolationSpeed = animationDuration > 0f ? (endValue - startValue) / animationDuration : 0f;
        this.isAnimating = true;
        this.isAnimationPaused = false;
    }

    public void SetPaused(bool paused)
    {
        isAnimationPaused = paused;
    }

    public void Update()
    {
        // If we're not animating or the animation is paused. Kill execution here.
        if (!isAnimating || isAnimationPaused)
            return;

        // Play tick noise
        if(isAnimating)
            AudioController.Play("UI_CoinTick");

        // Increment the value of this bar
        this.currentValue += currentInterpolationSpeed * Time.deltaTime;

        // If current value is greater than target value set target as current
        if (currentValue >= valueInterpEnd)
        {
            currentValue = valueInterpEnd;
            isAnimating = false;

            // Callback
            completionCallback();
        }
        else if(currentValue >= barEnd)
        {
            ++currentLevel;
            this.barStart = GameData_ExpCurve.ExpRequiredForLevel(currentLevel);
            this.barEnd = GameData_ExpCurve.ExpRequiredForLevel(currentLevel + 1);
        }

        // Special case where current level has reached the max exp bar
        if (currentValue >= GameData_ExpCurve.MaxExp(characterQuality))
        {
            fillImage.fillAmount = 1f;
            barText.text = "MAX";
            lvlText.text = "Lvl." + GameData_ExpCurve.MaxLevel(characterQuality);
            if (isAnimating)
                completionCallback();
            isAnimating = false;
        }
        else
        {
            fillImage.fillAmount = (currentValue - barStart) / (barEnd - barStart);
            barText.text = ((int)currentValue).ToString() + "/" + ((int)barEnd).ToString() + "XP";
            lvlText.text = "Lvl." + (currentLevel + 1).ToString();
        }
    }
}
