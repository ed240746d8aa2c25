/*
 * Runs the versus screen before a match. Trigger activates it, switches to the logo camera,
 * rebuilds both players' names, models and rackets, plays the slide-in animation and sounds, and
 * starts a countdown of duration seconds. When that countdown ends, Update hands over to the
 * normal camera or the intro sequence and plays the slide-out. It then runs a second countdown, as
 * long as the current animator state, before setting the normal camera. A coroutine plays the
 * player's selection sound, then the opponent's.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class VS_Screen : MonoBehaviour
{
    public GameData.CharacterData characterData { get; private set; }

    public Animator animator;

    public float duration = 3f;
    public int logoCamLayer = 8;

    bool performCountDown;
    float countDown;

    bool normalCameraDelay;

    //----------------------------

    public Text playerName;
    public GameObject playerCharacterHolder;
    public GameObject playerRacketHolder;

    public Text opponentName;
    public GameObject opponentCharacterHolder;
    public GameObject opponentRacketHolder;

    //---------

    GameObject playerCharacterInstance;
    GameObject playerRacketInstance;

    GameObject opponentCharacterInstance;
    GameObject opponentRacketInstance;

    TennisPlayerAI opponent;

    //---------------------------------------------------------------------------------------

    public void Trigger()
    {
        this.gameObject.SetActive(true);

        ActionCamera.instance.logoCamera.SetActive(true);
        ActionCamera.instance.ToggleAnimatedGameCamera(false);
        ActionCamera.instance.ToggleMainGameCamera(false);

        var player = TennisCourt.instance.player.GetComponent<TennisPlayer_Base>();
        var opponent = TennisCourt.instance.opponent.GetComponent<TennisPlayer_Base>();

        playerName.text = player.characterData.name.ToUpper();
        opponentName.text = opponent.characterData.name.ToUpper();

        // Models and rackets from a previous Trigger are destroyed before rebuilding, so repeated
        // triggers don't leave extra copies in the holders.
        Destroy(playerCharacterInstance);
        Destroy(playerRacketInstance);
        Destroy(opponentCharacterInstance);
        Destroy(opponentRacketInstance);

        playerCharacterInstance = TennisUtils.AddCharacterToUI(player.characterData,
                                                               player.hatData,
                                                               playerCharacterHolder);

        playerRacketInstance = TennisUtils.AddRacketToUI(player.racketData,
                                                         playerRacketHolder,
                                                         true);

        opponentCharacterInstance = TennisUtils.AddCharacterToUI(opponent.characterData,
                                                                 opponent.hatData,
                                                                 opponentCharacterHolder);

        opponentRacketInstance = TennisUtils.AddRacketToUI(opponent.racketData,
                                                           opponentRacketHolder,
                                                           true);

        //----------------
        performCountDown = true;
        countDown = duration;

        // Playing from normalized time 0 restarts the animation even if the screen was left
        // mid-state.
        animator.Play("On", 0, 0f);
        AudioController.Play("UI_SlideIn");
		AudioController.Play("Music_SlideIn");

        StartCoroutine(VSScreenAudioDelay());
    }
    //---------------------------------------------------------------------------------------
    // Mono

    public void Update()
    {
        if (performCountDown)
        {
            countDown -= Time.deltaTime;
            performCountDown = countDown > 0f ? true : false;

            if (!performCountDown)
            {
                // When the first challenge-match tutorial is pending, the intro sequence is
                // skipped: the normal camera is set and intro completion is reported at once.
                // Otherwise the intro runs and reports completion through its callback.
                if (GameData.ShowTutorialChallengeMatch1())
                {
                    ActionCamera.instance.SetNormalCamera();
                    GameState.instance.OnIntroSequenceCompleted();
                }
                else
                {
                    ActionCamera.instance.PlayIntroSequence(GameState.instance.OnIntroSequenceCompleted);
                }

                animator.Play("Off", 0, 0f);
                AudioController.Play("UI_SlideOut");
                AudioController.Play("Music_SlideOut");

                normalCameraDelay = true;
                // The length is read from layer 0's current state on the same frame Off is
                // requested. The normal camera is set once that many seconds have passed.
                countDown = animator.GetCurrentAnimatorStateInfo(0).length;
            }
        }
        else if (normalCameraDelay)
        {
            // Example: with a 0.75 s state, SetNormalCamera runs about 0.75 s after the slide-out
            // starts, even if the tutorial branch already set it.
            countDown -= Time.deltaTime;
            normalCameraDelay = countDown > 0f ? true : false;

            if (!normalCameraDelay)
            {
                ActionCamera.instance.SetNormalCamera();
            }
        }
    }

    /// <summary>
    /// The opponent's selection sound follows the player's by one second of scaled time.
    /// </summary>
    IEnumerator VSScreenAudioDelay(){

        var player = TennisCourt.instance.player.GetComponent<TennisPlayer_Base>();
        var opponent = TennisCourt.instance.opponent.GetComponent<TennisPlayer_Base>();

        player.PlaySelectionSFX();

        yield return new WaitForSeconds(1f);

        opponent.PlaySelectionSFX();

    }
}
