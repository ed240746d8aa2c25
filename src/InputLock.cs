using UnityEngine;

/*
 * Blocks all UI input for a given duration. The lock is started through this component's LockUserInterface method.
 */
public class InputLock : MonoBehaviour
{
    public static InputLock instance = null;   // Singleton

    private bool isInputLocked = false;         // Is the player input currently locked?
    private float lockTimer = 0f;               // How much time is left before the player input is unlocked
    public CanvasGroup canvasGroup;

    // Use this for initialization
    void Awake()
	{
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    void Update()
	{
        // Count down until we unlock the player input
        lockTimer -= Time.deltaTime;

        // Turn off the input lock after our desired duration has passed from the call
        if(isInputLocked)
        {
            if(lockTimer <= 0f)
            {
                isInputLocked = false;
                instance.canvasGroup.blocksRaycasts = false;
            }
        }
	}

    /// <summary>
    /// Called to lock the user's input for a given duration.
    /// </summary>
    /// <param name="duration">The duration of the lock in seconds.</param>
    public void LockUserInterface(float duration = 1f)
    {
        instance.isInputLocked = true;
        instance.lockTimer = duration;
        instance.canvasGroup.blocksRaycasts = true;
    }
}
