/*
 * Runs the human player's side of a match as a per-frame state machine with four states: serving,
 * moving to return, getting into position to receive a serve, and the movement tutorial. While the
 * opponent's ball is coming in, the player charges a shot by standing within reach of the current
 * return circle. When the ball comes within reach, a return, lob, drop shot or volley fires. Touch
 * and swipe handlers drive movement, net and baseline moves and the choice of shot type, and court
 * callbacks such as OnBallHit rebuild the return circles and switch state. Charge time, aim offset
 * and the timed power-ups are fields shared between Update, the shot methods and the aiming
 * reticule. Awake must run before Initialise, and Initialise must run before match play, because
 * Update relies on ball, anims and stats cached there.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class TennisPlayer : MonoBehaviour
{
    /// <summary>
    /// Update runs per-frame logic for Serve, Movement and Tutorial. PrepareReturnServe has no
    /// per-frame branch; SetState only positions the player for it.
    /// </summary>
    public enum State
    {
        Serve,
        Movement,
        PrepareReturnServe,
        Tutorial,
    }

    /// <summary>
    /// Tutorial steps advance in declaration order. Complete is the resting value outside the
    /// tutorial, and Reset sets it.
    /// </summary>
    public enum TutorialState
    {
        Idle,
        HorizontalMovement,
        VerticalMovement,
        Serve,
        Complete,
    }

    /// <summary>
    /// Distance limit used both for the ball's ground position and for the current return circle.
    /// reachHeight caps the ball's y for a hit and also decides whether the volley circle is kept.
    /// </summary>
    public float reach;
    public float reachHeight;

    private PlayerMovement movement;
    private PlayerServe serve;

    public AnimationCurve gravityWellEnter;
    public AnimationCurve gravityWellExit;
    /// <summary>
    /// Counts down while charging. Holding a button in range refills it to chargeCancelDelay, and
    /// when it reaches zero the charge is cleared.
    /// </summary>
    private float chargeCancelTimer = 0f;
    /// <summary>
    /// Aim across the opponent's court width, from 0 to 1 with 0.5 at the centre. It is reset to
    /// 0.5 at each charge start.
    /// </summary>
    private float chargeTargetPosition;

    public TennisPlayer_Base basePlayer { get; private set; }
    public PlayerAnims anims { get; private set; }
    public PlayerStats stats { get; private set; }

    /// <summary>
    /// Swipes up and down act only when both flags are true. Serve clears both, and
    /// PrepareReturnServe clears only canMoveToNet.
    /// </summary>
    private bool canMove;
    private bool canMoveToNet;

    public DropshotData dropShotData;
    public LobData lobData;
    public ServeData serveData;
    public ReturnData returnData;
    public VolleyData volleyData;

    /// <summary>
    /// Only one of these flags is set at a time, by ChangeShotType. They pick the prep time and the
    /// shot in AttemptReturn and are cleared after that shot, by Reset, or by a new touch.
    /// </summary>
    private bool willPerformLob;
    private bool willPerformDropShot;

    public GameObject hyperModePFXPrefab;
    private GameObject hyperModePFXInstance;
    public bool hyperModeActive { get; private set; }
    /// <summary>
    /// Decremented every match frame even while inactive; the expiry branch in Update only reacts
    /// while hyperModeActive is true.
    /// </summary>
    private float hyperModeRemaining = 0f;
    /// <summary>
    /// Number of consecutive power shots. A non-power shot or the end of hyper mode sets it back to
    /// zero.
    /// </summary>
    private int hyperModeCurrentMultiplier = 0;

    public GameObject movementSpeedPFXPrefab;
    private GameObject movementSpeedPFXInstance;
    public bool movementSpeedMultiplierActive { get; private set; }

    public GameObject chargeSpeedPFXPrefab;
    private GameObject chargeSpeedPFXInstance;
    public bool chargeSpeedMultiplierActive { get; private set; }

    private float movementSpeedMultiplierRemaining = 0f;
    private float chargeSpeedMultiplierRemaining = 0f;

    [Header("Aiming Reticule")]
    public GameObject aimingReticulePrefab; 
    public GameObject aimingReticuleDespawnPrefab;
    /// <summary>
    /// The despawn reticule is only ever positioned, never shown here.
    /// </summary>
    private GameObject aimingReticule; 
    private GameObject aimingReticuleDespawn;

    private State state;
    /// <summary>
    /// Seconds since the last SetState, measured in court time; the tutorial's Idle step waits for
    /// 0.5 of them.
    /// </summary>
    private float stateTimer;
    private TutorialState tutorialState;
    /// <summary>
    /// Parity counter inside a tutorial step: even waits for the first target position, odd for the
    /// second.
    /// </summary>
    private int tutorialStateCounter;

    /// <summary>
    /// Charge time, scaled by the active multipliers. The shot's charge is this divided by the
    /// shot's prepTimeRequired, so with a 1 s prep time and a 2x charge item, full charge comes
    /// after 0.5 s.
    /// </summary>
    private float timeInBestReturnPosition = 0f;
    /// <summary>
    /// Shot counts sent to analytics when the match completes, then zeroed.
    /// </summary>
    private int volleys = 0;
    private int baseShots = 0;

    /// <summary>
    /// When true, a charge starts on touch begin while in reach. When false, it starts in
    /// UpdateMovement whenever a direction is held in reach.
    /// </summary>
    public bool tapToCharge = true;
    public float chargeCancelDelay = 0.25f;
    public TennisBall ball { get; private set; }

    [Header("HyperMode")]
    public int multiplierRequiredForHyperMode = 5;
    public float hyperModeDuration = 5f;
    public float hyperModeMovementSpeedMultiplier = 1.1f;
    public float hyperModeBallSpeedMultiplier = 1.1f;
    public float hyperModeChargeSpeedMultiplier = 1.1f;

    [Header("Items")]
    public float movementSpeedMultiplier = 2f;
    public float movementSpeedMultiplierDuration = 5f;
    public float chargeSpeedMultiplier = 2f;
    public float chargeSpeedMultiplierDuration = 5f;

    [Header("Chance To Miss Caps")]
    public float chanceToMissGrey = 0.5f;
    public float chanceToMissBlue = 0.3f;
    public float chanceToMissOrange = 0.15f;
    public float chanceToMissPurple = 0.5f;

    public bool IsServing()
    {
        return state == State.Serve; 
    }

    public bool IsTutorial()
    {
        // Also true while tutorialState is any step before Complete, so the tutorial's serve still
        // counts as tutorial until the second serve popup is dismissed.
        return state == State.Tutorial || tutorialState != TutorialState.Complete;
    }

    public void DebugState( string message )
    {
        Debug.Log( message + ": " + state + "   " + tutorialState );
    }

    /// <summary>
    /// Creates the movement and serve helpers first, because Reset, which Initialise calls, uses
    /// movement. Effects start inactive and parented to the player; reticules are spawned without a
    /// parent.
    /// </summary>
    void Awake ()
    {
        basePlayer = GetComponent<TennisPlayer_Base>();
        basePlayer.chargeUpState.shouldShowUI = true;
        movement = new PlayerMovement( this );
        serve = new PlayerServe( this );
        hyperModeActive = false;
        movementSpeedMultiplierActive = false;
        chargeSpeedMultiplierActive = false;

        // Silences power-up loops and the vignette that may still be running from an earlier
        // match.
        AudioController.Stop( "Pickup_Charge_Loop" );
        AudioController.Stop( "Pickup_Speed_Loop" );

        PowerUpVignette.Hide();

        hyperModePFXInstance = InstantiatePFXPrefab( hyperModePFXPrefab );
        movementSpeedPFXInstance = InstantiatePFXPrefab( movementSpeedPFXPrefab );
        chargeSpeedPFXInstance = InstantiatePFXPrefab( chargeSpeedPFXPrefab );

        aimingReticule = InitialiseAimingReticule( aimingReticulePrefab );
        aimingReticuleDespawn = InitialiseAimingReticule( aimingReticuleDespawnPrefab ); // We just keep this around to get its position
    }

    public void OnPause( bool pause )
    {
        basePlayer.Pause( pause );
    }

    /// <summary>
    /// Reset(true) runs before basePlayer is initialised. ClearReturnLocations tolerates the null
    /// anims that exists at this point on the first call.
    /// </summary>
    public void Initialise( GameData.CharacterData characterData, GameData.RacketData racketData, GameData.HatData hatData )
    {
        Reset( true );

        basePlayer.Initialise( characterData, racketData, hatData, GameData.GetExpLevel( characterData ), false );
        anims = basePlayer.anims;
        stats = basePlayer.stats;
        ball = TennisCourt.instance.ball;
        // Turns the player 180 degrees around the vertical axis.
        transform.localRotation = Quaternion.AngleAxis( 180f, Vector3.up );
    }

    /// <summary>
    /// With clearPowerUps false, as between points, timed power-ups carry on. With true, at match
    /// start and end, their flags, audio loops, effects and reticule are also shut off.
    /// </summary>
    void Reset( bool clearPowerUps )
    {
        GetComponent<TennisPlayerInput>().ClearInput();

        ClearReturnLocations();

        basePlayer.chargeUpState.ClearChargeState( true );
        movement.Reset();
        willPerformLob = false;
        willPerformDropShot = false;
        // Puts the tutorial marker back to Complete, so StartTutorial and the Serve tutorial step
        // have to set it again after calling this.
        tutorialState = TutorialState.Complete;

        if ( clearPowerUps )
        {
            hyperModeActive = false;
            chargeSpeedMultiplierActive = false;
            movementSpeedMultiplierActive = false;

            AudioController.Stop( "Pickup_Charge_Loop" );
            AudioController.Stop( "Pickup_Speed_Loop" );

            CancelAllPFX();

            HideAimingReticule( false );
        }
    }
    
    /// <summary>
    /// Does nothing outside match play. Order per frame: state logic, arrow visibility, clamping to
    /// the court, power-up timers, then the reticule position.
    /// </summary>
    void Update()
    {
        if ( GameState.instance.state != GameState.State.Match )
            return;

        stateTimer += TennisCourt.deltaTime;

        switch ( state )
        {
            case State.Movement:
                UpdateMovement();
                break;

            case State.Serve:
                serve.Update();
                break;

            case State.Tutorial:
                UpdateTutorial();
                break;
        }

        // Outside the tutorial, both arrows are hidden while serving and shown otherwise. During
        // the tutorial, UpdateTutorial and its callbacks control them.
        if ( Arrows.instance.gameObject.activeInHierarchy && !IsTutorial() )
        {
            Arrows.instance.showLeftArrow = state != State.Serve;
            Arrows.instance.showRightArrow = state != State.Serve;
        }

        // Clamps after movement so a frame never ends with the player outside the court bounds
        // given by TennisCourt.
        transform.position = TennisCourt.instance.BindToCourt( transform.position );

        hyperModeRemaining -= TennisCourt.deltaTime;
        // The active check makes the expiry effects fire once, even though the timer keeps going
        // negative.
        if ( hyperModeRemaining <= 0 && hyperModeActive == true )
        {
            hyperModeActive = false;
            hyperModeCurrentMultiplier = 0;

            StopPFX( hyperModePFXInstance );
            PowerUpVignette.Hide();
            AudioController.Stop( "Pickup_Charge_Loop" );
        }

        movementSpeedMultiplierRemaining -= TennisCourt.deltaTime;
        if ( movementSpeedMultiplierRemaining <= 0 && movementSpeedMultiplierActive == true )
        {
            movementSpeedMultiplierActive = false;

            StopPFX( movementSpeedPFXInstance );

            AudioController.Play( "Pickup_Speed_Start" );
            AudioController.Stop( "Pickup_Speed_Loop" );

            PowerUpVignette.Hide();
        }

        chargeSpeedMultiplierRemaining -= TennisCourt.deltaTime;
        if ( chargeSpeedMultiplierRemaining <= 0 && chargeSpeedMultiplierActive == true )
        {
            chargeSpeedMultiplierActive = false;

            StopPFX( chargeSpeedPFXInstance );

            AudioController.Play( "Pickup_Charge_Start" );
            AudioController.Stop( "Pickup_Charge_Loop" );

            PowerUpVignette.Hide();
        }

        UpdateAimingReticulePosition();
    }

    /// <summary>
    /// When the last hit was the player's own, there is nothing to return yet, so only movement
    /// runs.
    /// </summary>
    void UpdateMovement()
    {
        movement.Update();

        if ( ball.lastHitByPlayer )
        {
            return;
        }

        Vector3 currentReturnCircle = movement.GetCurrentReturnCircleDestination();
        bool inRangeOfBall = IsInReachOfReturnCircle();

        // In range, charge time accumulates and the charge bar and aim update. Out of range, the
        // cancel timer runs down without being refilled, so after chargeCancelDelay away from the
        // circle the charge is dropped.
        if ( basePlayer.chargeUpState.isCharging )
        {
            if ( inRangeOfBall ) 
            {
                UpdateChargeCancelTimer();
                // Example: at 0.02 s per frame with a 2x charge item, 0.04 s of charge is added.
                float deltaTimeWithMultiplier = TennisCourt.deltaTime;
                if ( chargeSpeedMultiplierActive )
                    deltaTimeWithMultiplier *= chargeSpeedMultiplier;
                if ( hyperModeActive )
                    deltaTimeWithMultiplier *= hyperModeChargeSpeedMultiplier;
                timeInBestReturnPosition += deltaTimeWithMultiplier;

                anims.SetReturnCircle( transform.position, currentReturnCircle );

                // The volley and normal return update the aim. Lob and drop shot leave
                // chargeTargetPosition alone because they pick a random x instead. Example: 0.6 s
                // charged against a 1.2 s prep time gives a charge of 0.5.
                if ( movement.IsUsingVolleyReturnCircle() )
                {
                    UpdateChargeTargetPosition( true );
                    basePlayer.chargeUpState.UpdateChargeState( timeInBestReturnPosition / volleyData.prepTimeRequired );
                }
                else if ( willPerformLob )
                    basePlayer.chargeUpState.UpdateChargeState( timeInBestReturnPosition / lobData.prepTimeRequired );
                else if ( willPerformDropShot )
                    basePlayer.chargeUpState.UpdateChargeState( timeInBestReturnPosition / dropShotData.prepTimeRequired );
                else
                {
                    UpdateChargeTargetPosition( false );
                    basePlayer.chargeUpState.UpdateChargeState( timeInBestReturnPosition / returnData.prepTimeRequired );
                }

                ShowAimingReticule();
            }
            else
            {
                // The false argument only counts the timer down; held buttons do not refill it
                // while out of range.
                UpdateChargeCancelTimer( false );
                HideAimingReticule();
                anims.ClearReturnCircle();
            }
        }
        else if ( !tapToCharge && inRangeOfBall )
        {
            if ( movement.leftButtonHeld || movement.rightButtonHeld )
                StartReturnChargeUp( currentReturnCircle );
        }

        // Runs every Movement frame whether or not a charge is active, so a ball that comes into
        // reach is returned even with little or no charge.
        AttemptReturn();
    }

    /// <summary>
    /// Compares a uniform roll in [0,1] with the chance from GameData for both ratings and this
    /// charge; with a chance of 0.2, rolls up to 0.2 miss.
    /// </summary>
    bool DidMiss( float chargeTime, float chanceToMissAfterAccuracyTest )
    {
        int playerRating = basePlayer.stats.rating;
        int opponentRating = TennisCourt.instance.opponent.stats.rating;
        
        return Random.value <= GameData.CalculateChanceToMiss( playerRating, opponentRating, chargeTime );
    }

    /// <summary>
    /// Returns true only when a shot was made. This needs an incoming live ball whose calculated
    /// position has a larger z than the player and that is within reach, meaning ground distance
    /// within reach and height at or below reachHeight.
    /// </summary>
    bool AttemptReturn()
    {
        if ( ball.lastHitByPlayer || ball.deadBall )
        {
            return false;
        }

        // Check to see whether the ball is in reach for a return
        Vector3 ballPosition = ball.CalculatePosition();
        bool inRangeOfBall = IsInReachOfBall();
        if ( ballPosition.z > transform.position.z && inRangeOfBall )
        {
            bool isVolley = movement.IsUsingVolleyReturnCircle();
            Vector3 currentReturnCircle = basePlayer.returnCircles[ isVolley ? 0 : 1 ].transform.position;

            if ( isVolley )
            {
                volleys++;
                // Clamp01 caps overcharging: 1.5 s charged against a 1 s prep time still gives a
                // charge of 1.
                PerformVolley( Mathf.Clamp01(timeInBestReturnPosition / volleyData.prepTimeRequired) );
            }
            else
            {
                baseShots++;

                if ( willPerformLob )
                {
                    PerformLob( Mathf.Clamp01( timeInBestReturnPosition / lobData.prepTimeRequired) );
                    // Consumed here so the following shot defaults back to a normal return.
                    willPerformLob = false;
                }
                else if ( willPerformDropShot )
                {
                    PerformDropShot( Mathf.Clamp01(timeInBestReturnPosition / dropShotData.prepTimeRequired) );
                    willPerformDropShot = false;
                }
                else
                {
                    PerformReturn( Mathf.Clamp01( timeInBestReturnPosition / returnData.prepTimeRequired) );
                }
            }

            // Reads the charge value for the display before ClearChargeState below resets it.
            ShotDisplayText.Show( gameObject, basePlayer.chargeUpState.chargeValue, false );

            anims.PlayHit( false, false );
            basePlayer.chargeUpState.ClearChargeState( true );
            basePlayer.PlayHitBallSFX();

            // Example with the threshold at 5: power shots bump the count 1 to 5, and the fifth
            // starts hyper mode. Any non-power shot drops the count to 0.
            if ( ball.powerShot )
            {
                hyperModeCurrentMultiplier++;

                // If already in hyperMode, don't need to check whether we reach the threshold
                if ( hyperModeActive )
                    return true;

                // If we haven't hit the requirement yet, do nothing
                if ( hyperModeCurrentMultiplier < multiplierRequiredForHyperMode )
                    return true;

                hyperModeActive = true;
                AudioController.Play( "Pickup_Charge_Start" );
                AudioController.Play( "Pickup_Charge_Loop" );

                hyperModeRemaining = hyperModeDuration;

                // Hyper mode replaces both item boosts. Their flags go false without the expiry
                // sounds that Update would otherwise play.
                movementSpeedMultiplierActive = false;
                chargeSpeedMultiplierActive = false;
                StopPFX( movementSpeedPFXInstance );
                StopPFX( chargeSpeedPFXInstance );
                AudioController.Stop( "Pickup_Speed_Loop" );

                PlayPFX( hyperModePFXInstance );

                PowerUpVignette.ShowHyperMode();
            }
            else
            {
                hyperModeCurrentMultiplier = 0;
            }

            return true;
        }
        // else if the ball is far enough towards my court, then this shot won't count - best return is reset
        // one world unit seems a fairly reasonable buffer for this
        else if ( ballPosition.z > transform.position.z + 1f )
        {
            basePlayer.chargeUpState.ClearChargeState( true );
            HideAimingReticule();
        }

        return false;
    }

    /// <summary>
    /// Every state change restarts stateTimer and re-enables movement before the per-state setup
    /// narrows it again.
    /// </summary>
    public void SetState( State newState )
    {
        TennisCourt court = TennisCourt.instance;

        state = newState;
        stateTimer = 0f;
        canMove = true;
        canMoveToNet = true;

        if ( state == State.Serve )
        {
            Reset( false );
            serve.Reset();
            ClearReturnLocations();
            canMove = canMoveToNet = false;

            // Check the tutorial
            if ( GameData.ShowTutorialChallengeMatch2() && !TennisCourt.instance.isEndlessMode )
            {
                var currentEvent = TennisCourt.instance.currentEvent;
                if ( currentEvent.seriesNumber == 0 && currentEvent.eventNumber == 1 && !currentEvent.isSummerSlam )
                {
                    TennisCourt.instance.PauseMatch( true );
                    GameData.EndTutorialChallengeMatch2();

                    StartCoroutine( ShowHypermodeTutorial() );
                }
            }
        }
        else if ( state == State.PrepareReturnServe )
        {
            Reset( false );
            canMoveToNet = false;

            // Places the receiver at baseline depth 1.0, at a quarter or three quarters of the
            // width, depending on the serving side.
            transform.position = court.GetSinglesLocation( true, court.serveFromLeft ? 0.25f : 0.75f, 1.0f );

            basePlayer.CentreRacketPosition();
        }
        else if ( state == State.Tutorial )
        {
            StartTutorial();
        }
    }

    IEnumerator<object> ShowHypermodeTutorial()
    {
        yield return new WaitForSeconds( 3f );

        TutorialScreens.ShowHypermodeTutorial();
    }

    public void OnServeAnimationEvent()
    {
    }

    // on both players
    public void OnBallHit( bool hitByPlayer, bool serve )
    {
        // get new return locations for next shot
        if ( hitByPlayer )
        {
            ClearReturnLocations();
            timeInBestReturnPosition = 0f;
            HideAimingReticule();
        }
        else
        {
            GenerateReturnLocations();
            SetState( State.Movement );
        }
    }

    // on both players
    public void OnBallBounced()
    {
    }

    // on both players
    public void OnEndOfPoint( bool didWin )
    {
        ClearReturnLocations();
        Reset( false );
    }

    /// <summary>
    /// Plays the result audio, with the winner's voice line followed by the loser's 1 s later. It
    /// reports the shot counts to analytics, zeroes them, and fully resets including power-ups.
    /// </summary>
    public void OnMatchCompleted( bool didWin )
    {
        if ( didWin )
        {
            AudioController.Play( "Music_Win" );
            AudioController.Play( "EOR_Win" );

            StartCoroutine( PlayEORCharacterAudio( basePlayer.characterData.sfxWinMatch, TennisCourt.instance.opponent.basePlayer.characterData.sfxLoseMatch ) );

            anims.OnWinMatch();
        }
        else
        {
            AudioController.Play( "Music_Lose" );
            AudioController.Play( "EOR_Lose" );

            StartCoroutine( PlayEORCharacterAudio( TennisCourt.instance.opponent.basePlayer.characterData.sfxWinMatch, basePlayer.characterData.sfxLoseMatch ) );

            anims.OnLoseMatch();
        }

        basePlayer.chargeUpState.ClearChargeState( true );
        UnityEngine.Analytics.Analytics.CustomEvent( "Shots", new Dictionary<string, object> {
            { "Volleys", volleys },
            { "Baseline Shots", baseShots },
        } );
        volleys = 0;
        baseShots = 0;
        ShotDisplayText.Instance.FinishRound();

        ClearReturnLocations();
        Reset( true );
    }

    public void OnPostMatchSequenceCompleted( bool didWin )
    {
        if ( didWin )
        {
            transform.position = EOR.instance.winnerLocation.transform.position;
            transform.rotation = EOR.instance.winnerLocation.transform.rotation;
            // The winner is turned an extra 180 degrees from the marker's rotation; the loser
            // takes it unchanged.
            transform.rotation = transform.rotation * Quaternion.AngleAxis( 180f, Vector3.up );
        }
        else
        {
            transform.position = EOR.instance.loserLocation.transform.position;
            transform.rotation = EOR.instance.loserLocation.transform.rotation;
        }
    }

    System.Collections.IEnumerator PlayEORCharacterAudio( string winner, string loser )
    {
        AudioUtil.Play( winner );
        yield return new WaitForSeconds( 1f );
        AudioUtil.Play( loser );
    }
    
    /// <summary>
    /// Scene-view debug drawing only. It shows the reach circles, a line to the ball, the volley
    /// and baseline depth bands, and the current accuracy-adjusted aim point.
    /// </summary>
    public void OnDrawGizmos ()
    {
        if ( TennisCourt.instance == null )
            return;

        if ( state == State.Serve )
        {
            serve.OnDrawGizmos();
        }
        else if ( state == State.Movement )
        {
            DebugDrawUtil.DrawCircleXZ( transform.position, reach, Color.grey );
        }

        if ( ball != null )
        {
            if ( !ball.lastHitByPlayer )
            {
                DebugDrawUtil.DrawCircleXZ( basePlayer.returnCircles[ 0 ].transform.position, reach, Color.black );
                DebugDrawUtil.DrawCircleXZ( basePlayer.returnCircles[ 1 ].transform.position, reach, Color.black );
            }

            Gizmos.DrawLine( transform.position, ball.transform.position );
        }

        DrawDistanceFromNet( volleyData.minDistanceFromNet, Color.red );
        DrawDistanceFromNet( volleyData.maxDistanceFromNet, Color.red );
        DrawDistanceFromNet( TennisCourt.instance.baseLine + returnData.minDistanceFromBaseline, Color.magenta );
        DrawDistanceFromNet( TennisCourt.instance.baseLine + returnData.maxDistanceFromBaseline, Color.magenta );

       if (basePlayer.chargeUpState.isCharging)
        {
            // Accuracy pulls the aim towards the centre. With the aim at 0.9 and accuracy 50 this
            // gives 0.5 + 0.4 * 0.5 = 0.7, and accuracy above 100 is clamped to full effect.
            float accuracyTargetPositionX = 0.5f + ( chargeTargetPosition - 0.5f ) * Mathf.Clamp01( stats.accuracy / 100f );
            Vector3 accuracyTargetPosition = TennisCourt.instance.GetSinglesLocation( false, accuracyTargetPositionX, 0.85f );
            DebugDrawUtil.DrawCircleXZ( accuracyTargetPosition, 0.5f, Color.black );
        }
    }

    void DrawDistanceFromNet( float distance, Color c )
    {
        Gizmos.color = c;
        // Draws a line at y 0.01 across x from -100 to 100 at the given z.
        Gizmos.DrawLine( new Vector3( -100, 0.01f, distance ), new Vector3( 100, 0.01f, distance ) );
    }

    // a new serve, or return of a shot
    public void GenerateReturnLocations()
    {
        // calculate only the near location to rest
        basePlayer.returnCircles[ 0 ].CalculateLocation( volleyData.minDistanceFromNet, volleyData.maxDistanceFromNet, volleyData.preferredBallHeight, true );

        // calculate only the far location to move towards
        basePlayer.returnCircles[ 1 ].CalculateLocation(
            TennisCourt.instance.baseLine + returnData.minDistanceFromBaseline,
            TennisCourt.instance.baseLine + returnData.maxDistanceFromBaseline,
            returnData.preferredBallHeight, false );

        // If the volley circle sits above reachHeight it is cleared, leaving the baseline circle
        // as the only valid destination.
        if ( !basePlayer.returnCircles[ 0 ].IsHeightWithinReach( reachHeight ) )
        {
            basePlayer.returnCircles[ 0 ].Clear();
        }

        // Movement receives both circles before the marker is shown, since
        // ShowCurrentReturnLocation asks movement which one is in use.
        movement.SetReturnCircleDestinations( basePlayer.returnCircles[ 0 ], basePlayer.returnCircles[ 1 ] );
        ShowCurrentReturnLocation();
    }

    public void ClearReturnLocations()
    {
        basePlayer.returnCircles[ 0 ].Clear();
        basePlayer.returnCircles[ 1 ].Clear();

        // anims is still null before the first Initialise finishes.
        if ( anims != null )
            anims.ClearReturnCircle();
    }

    public void ShowCurrentReturnLocation()
    {
        // Nothing is shown while the player's own shot is outgoing or during the tutorial.
        if ( TennisCourt.instance.ball.lastHitByPlayer )
        {
            return;
        }

        if ( state == State.Tutorial )
        {
            return;
        }

        bool volleyPosition = movement.IsUsingVolleyReturnCircle();
        // If the volley circle isn't valid, the baseline will be selected even though it has lower priority,
        // so we need a safeguard here
        if ( volleyPosition && basePlayer.returnCircles[ 0 ].isValid == false )
        {
            basePlayer.returnCircles[ 1 ].Show( true );
        }
        else 
        {
            basePlayer.returnCircles[ 0 ].Show( volleyPosition );
            basePlayer.returnCircles[ 1 ].Show( !volleyPosition );
        }
    }

    /// <summary>
    /// Restarts the charge from an empty bar, fills the cancel timer, and centres the aim at 0.5.
    /// </summary>
    void StartReturnChargeUp( Vector3 returnCircle )
    {
        anims.SetReturnCircle( transform.position, returnCircle );
        basePlayer.chargeUpState.UpdateChargeState( 0f );
        chargeCancelTimer = chargeCancelDelay;
        chargeTargetPosition = 0.5f;
    }

    void UpdateChargeTargetPosition( bool volley )
    {
        // Moving left raises the aim and moving right lowers it; if both are set, right wins
        // because it is assigned second. Example: aimSpeed 1 at 0.02 s gives 0.02 per frame,
        // halved to 0.01 below 0.1 or above 0.9, and clamped to 0 to 1.
        float aimSpeed = volley ? volleyData.prepAimSpeed : returnData.prepAimSpeed;

        float changeInPosition = 0f;
        if ( movement.isMovingLeft )
        {
            changeInPosition = aimSpeed * TennisCourt.deltaTime;
        }
        if ( movement.isMovingRight )
        {
            changeInPosition = aimSpeed * TennisCourt.deltaTime * -1f;
        }

        // shot is becomes more restricted the further to the extremes you go. so slow down movement for feedback
        if ( chargeTargetPosition < 0.1f || chargeTargetPosition > 0.9f )
        {
            changeInPosition *= 0.5f;
        }

        chargeTargetPosition += changeInPosition;
        chargeTargetPosition = Mathf.Clamp01( chargeTargetPosition );
    }

    /// <summary>
    /// With isInRange true, a held direction keeps the charge alive indefinitely; releasing both
    /// lets it expire after chargeCancelDelay.
    /// </summary>
    void UpdateChargeCancelTimer( bool isInRange = true )
    {
        chargeCancelTimer -= TennisCourt.deltaTime;

        if ( isInRange )
        {
            if ( movement.leftButtonHeld ||
                 movement.rightButtonHeld )
            {
                chargeCancelTimer = chargeCancelDelay;
            }
        }

        if ( chargeCancelTimer <= 0f )
        {
            basePlayer.chargeUpState.ClearChargeState( true );

            // Zeroing the charge time makes the next charge start from empty rather than resuming.
            timeInBestReturnPosition = 0f;
        }
    }

    /// <summary>
    /// Sets the charge, picks a launch angle and a spin in proportion to the charge, then aims at
    /// the accuracy-adjusted x. A hit lands at depth 0.85; a miss lands at depth 0.1 on the same x.
    /// </summary>
    void PerformReturn ( float chargeLevel )
    {
        ball.SetChargeLevel( chargeLevel );

        // Apply trajectory modifications
        BallPathModifiers modifiers = ball.currentBallEffects.pathModifiersBaseline;
        float angle = Random.Range( modifiers.minLaunchAngleDeg, modifiers.maxLaunchAngleDeg);
        // Example: with a maximum of 30 degrees and charge 0.5, spin is drawn from -15 to 15, so
        // an uncharged shot has no spin.
        float spinAmount = modifiers.maxSpinDeg * Random.Range( -chargeLevel, chargeLevel );

        float accuracyTargetPositionX = 0.5f + ( chargeTargetPosition - 0.5f ) * Mathf.Clamp01( stats.accuracy / 100f );

        // Apply random error
        if ( DidMiss( chargeLevel, returnData.chanceToMissAfterAccuracyCheck ) )
        {
            Vector3 target = TennisCourt.instance.GetSinglesLocation( false, accuracyTargetPositionX, 0.1f );
            ball.GeneratePath( ball.transform.position, target, angle, spinAmount );
        }
        else
        {
            Vector3 target = TennisCourt.instance.GetSinglesLocation( false, accuracyTargetPositionX, 0.85f);
            ball.GeneratePath( ball.transform.position, target, angle, spinAmount );
        }
        
        ball.HitBall( true, false, chargeLevel, GetBallReturnPower() );
    }

    void PerformDropShot ( float chargeLevel )
    {
        ball.SetChargeLevel(chargeLevel);

        BallPathModifiers modifiers = ball.currentBallEffects.pathModifiersDropshot;
        float angle = Random.Range( modifiers.minLaunchAngleDeg, modifiers.maxLaunchAngleDeg);
        float spinAmount = modifiers.maxSpinDeg * Random.Range( -chargeLevel, chargeLevel );

        // Accuracy sets the width of a random x band around the centre: 100 gives 0 to 1, and 40
        // gives 0.3 to 0.7.
        float accuracyRange = 0.5f * stats.accuracy / 100f;
        float x = Mathf.Clamp01( Random.Range( 0.5f - accuracyRange, 0.5f + accuracyRange ) );

        // Apply random error
        if ( DidMiss( chargeLevel, dropShotData.chanceToMissAfterAccuracyCheck ) )
        {
            // A miss picks a depth from -0.25 to -0.05, outside the 0 to 1 depth range; a hit uses
            // the drop shot's configured depth band.
            Vector3 target = TennisCourt.instance.GetSinglesLocation(false, x, Random.Range( -0.25f, -0.05f ) );
            ball.GeneratePath( ball.transform.position, target, angle, spinAmount );
        }
        else
        {
            float depthInCourt = Random.Range( dropShotData.minDepthInCourt, dropShotData.maxDepthInCourt );
            Vector3 target = TennisCourt.instance.GetSinglesLocation( false, x, depthInCourt );
            ball.GeneratePath( ball.transform.position, target, angle, spinAmount );
        }

        ball.HitBall( true, false, chargeLevel, GetBallReturnPower() );
    }

    void PerformLob ( float chargeLevel )
    {
        ball.SetChargeLevel(chargeLevel);

        BallPathModifiers modifiers = ball.currentBallEffects.pathModifiersLob;
        float angle = Random.Range( modifiers.minLaunchAngleDeg, modifiers.maxLaunchAngleDeg);
        float spinAmount = modifiers.maxSpinDeg * Random.Range( -chargeLevel, chargeLevel );

        // Apply random error
        if ( DidMiss( chargeLevel, lobData.chanceToMissAfterAccuracyCheck ) )
        {
            // A miss picks x from -0.25 to 1.25 and a depth of either -0.2 or 1.2 with even odds,
            // so the depth always falls outside 0 to 1.
            float x = Random.Range( -0.25f, 1.25f );
            float z = Random.Range( 0f, 1f ) < 0.5f ? -0.2f : 1.2f;
            Vector3 target = TennisCourt.instance.GetSinglesLocation(false, x, z );
            ball.GeneratePath( ball.transform.position, target, angle, spinAmount );
        }
        else
        {
            float accuracyRange = 0.5f * stats.accuracy / 100f;
            float x = Mathf.Clamp01( Random.Range( 0.5f - accuracyRange, 0.5f + accuracyRange ) );

            float depthInCourt = Random.Range( lobData.minDepthInCourt, lobData.maxDepthInCourt );
            Vector3 target = TennisCourt.instance.GetSinglesLocation( false, x, depthInCourt );
            ball.GeneratePath( ball.transform.position, target, angle, spinAmount );
        }

        ball.HitBall( true, false, chargeLevel, GetBallReturnPower() );
    }

    void PerformVolley ( float chargeLevel )
    {
        ball.SetChargeLevel( chargeLevel );

        BallPathModifiers modifiers = ball.currentBallEffects.pathModifiersVolley;
        float angle = Random.Range( modifiers.minLaunchAngleDeg, modifiers.maxLaunchAngleDeg);
        float spinAmount = modifiers.maxSpinDeg * Random.Range( -chargeLevel, chargeLevel );

        float accuracyTargetPositionX = 0.5f + ( chargeTargetPosition - 0.5f ) * Mathf.Clamp01( stats.accuracy / 100f );
        // Volleys land between 0.25 and 0.55 deep unless the miss branch changes the target.
        float depthInCourt = Random.Range(0.25f, 0.55f);

        // apply random error
        if ( DidMiss( chargeLevel, volleyData.chanceToMissAfterAccuracyCheck ) )
        {
            // We want to shift the ball in the direction of its background side
            bool isOnRightSide = TennisCourt.instance.GetParametricSinglesLocation(transform.position).x >= 0.5f;
            if (isOnRightSide && movement.leftButtonHeld)
            {
                accuracyTargetPositionX = 1.1f;
            }
            else if (!isOnRightSide && movement.rightButtonHeld)
            {
                accuracyTargetPositionX = -0.1f;
            }
            else
            {
                depthInCourt = 0.05f;
            }
        }

        Vector3 target = TennisCourt.instance.GetSinglesLocation(false, accuracyTargetPositionX, depthInCourt );

        ball.GeneratePath( ball.transform.position, target, angle, spinAmount );
        ball.HitBall( true, false, chargeLevel, GetBallReturnPower() );
    }

    /// <summary>
    /// Power comes from stats and is scaled in hyper mode; 80 with a 1.1 multiplier gives 88.
    /// </summary>
    float GetBallReturnPower ()
    {
        float power = stats.power;
        if ( hyperModeActive )
            power *= hyperModeBallSpeedMultiplier;

        return power;
    }

    // return success
    bool ChangeShotType ( bool performDropshot )
    {
        if ( state == State.Serve )
            return false;

        if ( !ball.lastHitByPlayer && 
            !movement.IsUsingVolleyReturnCircle() && 
            IsInReachOfReturnCircle() )
        {
            willPerformDropShot = performDropshot;
            willPerformLob = !willPerformDropShot;

            // keep current bar and reset it
            basePlayer.chargeUpState.ClearChargeState( true );
            basePlayer.chargeUpState.UpdateChargeState( 0f );

            return true;
        }
        
        return false;
    }

    /// <summary>
    /// Swipes up and down move between net and baseline only when both movement flags allow it,
    /// then refresh which circle is shown.
    /// </summary>
    public void OnSwipeUp()
    {
        if ( canMove && canMoveToNet )
        {
            movement.OnMoveToNet();
            ShowCurrentReturnLocation();
        }
    }

    public void OnSwipeDown()
    {
        if ( canMove && canMoveToNet )
        {
            movement.OnMoveToBaseline();
            ShowCurrentReturnLocation();
        }
    }

    /// <summary>
    /// Left swipe requests a lob, right swipe a drop shot.
    /// </summary>
    public void OnSwipeLeft()
    {
        ChangeShotType( false );
    }

    public void OnSwipeRight()
    {
        ChangeShotType( true );
    }

    /// <summary>
    /// During a serve the touch goes to PlayerServe; otherwise it stops that side's movement. The
    /// arrow press display follows either way.
    /// </summary>
    public void OnTouchEnd( bool leftSide )
    {
        if ( state == State.Serve )
        {
            serve.OnTouchEnd( leftSide );
        }
        else
        {
            StopHorizontalMovement( leftSide );
        }

        if ( Arrows.instance.gameObject.activeInHierarchy )
        {
            if ( leftSide ) Arrows.instance.PressLeftArrow( false );
            else Arrows.instance.PressRightArrow( false );
        }
    }

    /// <summary>
    /// Any new touch outside serving first cancels a pending lob or drop shot, then may start a tap
    /// charge, then starts moving.
    /// </summary>
    public void OnTouchBegin( bool leftSide, float time )
    {
        if ( state == State.Serve )
        {
            serve.OnTouchBegin( leftSide, time );
        }
        else
        {
            // Cancel the previously set shot
            if (willPerformLob || willPerformDropShot)
            {
                basePlayer.chargeUpState.ClearChargeState(true);
                willPerformLob = false;
                willPerformDropShot = false;
            }

            if ( tapToCharge && !ball.lastHitByPlayer && !ball.deadBall && IsInReachOfReturnCircle() )
            {
                StartReturnChargeUp( movement.GetCurrentReturnCircleDestination() );
            }

            SetHorizontalMovement( leftSide, time );
        }

        if ( Arrows.instance.gameObject.activeInHierarchy )
        {
            if ( leftSide ) Arrows.instance.PressLeftArrow( true );
            else Arrows.instance.PressRightArrow( true );
        }
    }

    void SetHorizontalMovement( bool left, float time )
    {
        movement.StartHorizontalMovement( left, time );
        // The racket moves to the side of the current direction; StopHorizontalMovement centres it
        // once neither direction remains.
        basePlayer.SetRacketPosition( movement.isMovingLeft );
    }

    void StopHorizontalMovement( bool left )
    {
        movement.StopHorizontalMovement( left );
        if ( movement.isMovingLeft || movement.isMovingRight )
        {
            basePlayer.SetRacketPosition( movement.isMovingLeft );
        }
        else
        {
            basePlayer.CentreRacketPosition();
        }
    }

    /// <summary>
    /// Ignored during hyper mode. Collecting again while active refills the timer to the full
    /// duration, and the tutorial popup shows only while GameData still asks for it.
    /// </summary>
    public void OnCollectChargeSpeedMultiplier()
    {
        // Ignore if player is already in hypermode
        if ( hyperModeActive )
            return;

        PlayPFX( chargeSpeedPFXInstance );

        chargeSpeedMultiplierActive = true;
        chargeSpeedMultiplierRemaining = chargeSpeedMultiplierDuration;

        AudioController.Play( "Pickup_Charge_Start" );
        AudioController.Play( "Pickup_Charge_Loop" );

        PowerUpVignette.Show(CourtItem.Type.ChargeSpeedMultiplier);

        // Check for tutorial
        if ( GameData.ShowChargeSpeedMultiplierTutorial() )
        {
            TennisCourt.instance.PauseMatch( true );

            TutorialScreens.ShowPowerupTutorialChargeSpeed();
            GameData.EndTutorialChargeSpeed();
        }
    }

    public void OnCollectMovementSpeedMultiplier()
    {
        // Ignore if player is already in hypermode
        if ( hyperModeActive )
            return;

        PlayPFX( movementSpeedPFXInstance );

        movementSpeedMultiplierActive = true;
        movementSpeedMultiplierRemaining = movementSpeedMultiplierDuration;

        AudioController.Play( "Pickup_Speed_Start" );
        AudioController.Play( "Pickup_Speed_Loop" );

        PowerUpVignette.Show(CourtItem.Type.MovementSpeedMultiplier);

        // Check for tutorial
        if ( GameData.ShowMovementSpeedMultiplierTutorial() )
        {
            TennisCourt.instance.PauseMatch( true );

            TutorialScreens.ShowPowerupTutorialMovementSpeed();
            GameData.EndTutorialMovementSpeed();
        }
    }

    /// <summary>
    /// A missing prefab yields null, which the play, stop and cancel helpers all check for.
    /// </summary>
    GameObject InstantiatePFXPrefab( GameObject prefab )
    {
        if ( prefab != null )
        {
            GameObject pfxInstance = GameObject.Instantiate( prefab ) as GameObject;
            pfxInstance.transform.SetParent( transform, false );
            pfxInstance.SetActive( false );

            return pfxInstance;
        }
        
        return null;
    }

    /// <summary>
    /// Activates the object, then clears and restarts every particle system under it, including
    /// inactive children.
    /// </summary>
    void PlayPFX( GameObject pfx )
    {
        if ( pfx != null )
        {
            pfx.SetActive( true );
            ParticleSystem[] systems = pfx.GetComponentsInChildren<ParticleSystem>( true );
            foreach (var system in systems)
            {
                system.Clear( true );
                system.Play();
                system.startLifetime = system.startLifetime;
            }
        }
    }

    /// <summary>
    /// Stops emission but leaves the object active; CancelAllPFX is what deactivates the effects.
    /// </summary>
    void StopPFX( GameObject pfx )
    {
        if ( pfx != null )
        {
            ParticleSystem[] systems = pfx.GetComponentsInChildren<ParticleSystem>( true );
            foreach (var system in systems)
                system.Stop();
        }
    }

    void CancelAllPFX()
    {
        if ( chargeSpeedPFXInstance != null )
            chargeSpeedPFXInstance.SetActive( false );
        if ( movementSpeedPFXInstance != null )
            movementSpeedPFXInstance.SetActive( false );
        if ( hyperModePFXInstance != null )
            hyperModePFXInstance.SetActive( false );
    }

    public void ShowAimingReticule()
    {
        aimingReticule.SetActive(true);
    }

    public void HideAimingReticule( bool showDespawn = true )
    {
        aimingReticule.SetActive(false);
    }

    /// <summary>
    /// Uses the same aim formula and 0.85 depth as a successful return, so the reticule marks that
    /// landing point. It runs every match frame, even while hidden.
    /// </summary>
    public void UpdateAimingReticulePosition()
    {
        float accuracyTargetPositionX = 0.5f + ( chargeTargetPosition - 0.5f ) * Mathf.Clamp01( stats.accuracy / 100f );
        Vector3 reticulePosition = TennisCourt.instance.GetSinglesLocation(false, accuracyTargetPositionX, 0.85f);
        aimingReticule.transform.position = reticulePosition;
        aimingReticuleDespawn.transform.position = reticulePosition;
    }

    public GameObject InitialiseAimingReticule( GameObject prefab )
    {
        GameObject instance = GameObject.Instantiate( prefab ) as GameObject;
        instance.SetActive( false );
        return instance;
    }

    /// <summary>
    /// The ground-distance test runs first; the height test against reachHeight uses the ball's
    /// actual y.
    /// </summary>
    bool IsInReachOfBall()
    {
        if ( IsInReachOfBallGroundPosition() )
            return ball.transform.position.y <= reachHeight;
        return false;
    }

    bool IsInReachOfBallGroundPosition()
    {
        // Takes the magnitude of the full 3D difference, so any vertical gap between the ground
        // point and the player also counts against reach.
        return ( Vector3.Magnitude( ball.CalculateGroundPosition() - transform.position ) <= reach );
    }

    bool IsInReachOfReturnCircle()
    {
        return ( Vector3.Magnitude( transform.position - movement.GetCurrentReturnCircleDestination() ) <= reach );
    }

    #region Tutorial
    /// <summary>
    /// Locks every movement direction and places the player at the centre of the baseline. The
    /// dismiss callbacks below unlock one direction at a time.
    /// </summary>
    void StartTutorial()
    {
        Reset( false );
        tutorialState = TutorialState.Idle;
        tutorialStateCounter = 0;
        movement.canSwipeDown = false;
        movement.canSwipeUp = false;
        movement.canMoveRight = false;
        movement.canMoveLeft = false;
        transform.position = TennisCourt.instance.GetSinglesLocation( true, 0.5f, 1.0f );
        basePlayer.CentreRacketPosition();
    }
    
    void UpdateTutorial ()
    {
        movement.Update();

        // Get parametric player position - X goes from 0 = Ad side to 1 = Deuce side and Z from 0 = net to 1 = Baseline
        Vector3 playerLocation = TennisCourt.instance.GetParametricSinglesLocation(transform.position);
        // Horizontal step: with the counter at 0 it waits for x above 0.8, then allows only right
        // movement. With the counter at 1 it waits for x below 0.2, which makes the counter 2 and
        // moves on to the vertical step. The vertical step likewise waits for z below 0.4, then
        // for z above 0.8.
        switch ( tutorialState )
        {
            case TutorialState.Idle:
                if ( stateTimer >= 0.5f )
                {
                    TutorialScreens.ShowMovementLR( OnFirstMovementTutorialDismissed );
                    tutorialState = TutorialState.HorizontalMovement;
                    Arrows.instance.showLeftArrow = true;
                }
                break;
            
            case TutorialState.HorizontalMovement:
                // is even -> we are checking for going to the right
                if (tutorialStateCounter % 2 == 0)
                {
                    if ( playerLocation.x > 0.8f)
                    {
                        TutorialScreens.SetPopupText( TutorialScreens.instance.movementTextRight );
                        Arrows.instance.showLeftArrow = false;
                        Arrows.instance.showRightArrow = true;
                        ++tutorialStateCounter;
                        movement.StopHorizontalMovement(true);
                        movement.canMoveLeft = false;
                        movement.canMoveRight = true;
                    }
                }
                else
                {
                    if ( playerLocation.x < 0.2f)
                    {
                        ++tutorialStateCounter;
                        movement.StopHorizontalMovement(false);
                        if (tutorialStateCounter > 1)
                        {
                            TutorialScreens.HidePopup();
                            TutorialScreens.ShowMovementUD( OnSecondMovementTutorialDismissed );
                            Arrows.instance.showRightArrow = false;
                            tutorialState = TutorialState.VerticalMovement;
                            tutorialStateCounter = 0;
                            movement.canMoveLeft = false;
                            movement.canMoveRight = false;
                        }
                        else { 
                            TutorialScreens.SetPopupText( TutorialScreens.instance.movementTextLeft );
                            movement.canMoveLeft = true;
                            movement.canMoveRight = false;
                        }
                    }
                }
                break;
            // first up, then down
            case TutorialState.VerticalMovement:
                // is even -> we are checking for going down
                if (tutorialStateCounter % 2 == 0)
                {
                    if ( playerLocation.z < 0.4f)
                    {
                        TutorialScreens.SetPopupText( TutorialScreens.instance.movementTextDown );
                        ++tutorialStateCounter;
                        movement.canSwipeUp = false;
                        movement.canSwipeDown = true;
                    }
                }
                else
                {
                    if ( playerLocation.z > 0.8f)
                    {
                        ++tutorialStateCounter;
                        if (tutorialStateCounter > 1)
                        {
                            TutorialScreens.HidePopup();
                            TutorialScreens.ShowFirstServePopup( OnFirstServePopupDismissed );
                            tutorialState = TutorialState.Serve;
                            tutorialStateCounter = 0;
                        }
                        else
                        {
                            TutorialScreens.SetPopupText( TutorialScreens.instance.movementTextUp );
                            movement.canSwipeUp = true;
                            movement.canSwipeDown = false;
                        }
                    }
                }
                break;
            // SetState(Serve) calls Reset, which sets tutorialState to Complete. The next line
            // restores Serve so IsTutorial stays true until the second serve popup is dismissed.
            // After this, state is no longer Tutorial, so this case runs once.
            case TutorialState.Serve:
                CameraController.instance.SetServeCamera(false, true);
                GameData.EnableTutorial( false );
                SetState( State.Serve );
                tutorialState = TutorialState.Serve;
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Popup dismissal callbacks: each shows the next instruction and unlocks the matching
    /// movement.
    /// </summary>
    public void OnFirstMovementTutorialDismissed()
    {
        TutorialScreens.SetPopupText( TutorialScreens.instance.movementTextLeft );
        TutorialScreens.ShowPopup();
        movement.canMoveLeft = true;
    }

    public void OnSecondMovementTutorialDismissed()
    {
        TutorialScreens.SetPopupText( TutorialScreens.instance.movementTextUp );
        TutorialScreens.ShowPopup();
        movement.canSwipeUp = true;
    }

    public void OnFirstServePopupDismissed()
    {
        TutorialScreens.ShowSecondServePopup( OnSecondServePopupDismissed );
    }

    public void OnSecondServePopupDismissed()
    {
        // Marks the tutorial finished and restores both arrows for normal play.
        tutorialState = TutorialState.Complete;

        Arrows.instance.showLeftArrow = true;
        Arrows.instance.showRightArrow = true;
    }
    #endregion

}
