using UnityEngine;

public class FlashTransition : MonoBehaviour
{
    private delegate void FlashCallback();  // Delegate for flash callbacks - When the flash animation has finished we need to callback into our matchmaking

    public static FlashTransition instance = null; // Singleton

    public Animator animator; // Flash animator.
    private bool flashActive = false; // Is flash happening
    private float flashCountdown; // How long left on flash animation
    private FlashCallback callback;

    void Awake()
    {
        instance = this;
    }

    void OnDestroy()
    {
        instance = null;
    }

    public void Update()
    {
        // Tick down flash animation & notify user when done 
        if (flashActive)
        {
            flashCountdown -= Time.deltaTime;
            flashActive = flashCountdown > 0;

            if (!flashActive)
            {
                // Callback once animation has finished playing
                if (callback != null)
                    callback();

                TransitionOut();
            }
        }
    }

    public void OnQuickPlayPressed()
    {
        // Start the flash sequence
        TransitionIn(StartQuickPlayMatch);
    }

    public void OnChallengeMatchPressed()
    {
        // Start the flash sequence
        TransitionIn(StartChallengeMatch);
    }

    public void OnSummerSlamPressed()
    {
        // Start the flash sequence
        TransitionIn(StartSummerSlamMatch);
    }

    private void TransitionIn(FlashCallback cb)
    {
        if (!flashActive)
        {
            // Start animation
            animator.SetTrigger("On");

            // Wait on flash to have finished
            flashActive = true;
            flashCountdown = animator.GetCurrentAnimatorStateInfo(0).length;

            callback = cb;
        }
    }

    private void TransitionOut()
    {
        animator.SetTrigger("Off");
    }

    private void StartQuickPlayMatch()
    {
        GameState.instance.StartMatch(true, false);
        ActionCamera.instance.ResetMainMenuCamera();
    }

    private void StartChallengeMatch()
    {
        GameState.instance.StartMatch(false, false);
        ActionCamera.instance.ResetMainMenuCamera();
    }

    private void StartSummerSlamMatch()
    {
        GameState.instance.StartMatch(false, true);
        ActionCamera.instance.ResetMainMenuCamera();
    }
}
