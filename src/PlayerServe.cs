/*
 * Runs a tennis player's serve as a state machine that Update advances once per frame. In
 * tap-and-release mode, a touch in Idle starts the ball toss (Throw), which rises to full quality,
 * stays there for the hold time (Hold), then sinks (Fall) back to Idle if nothing happens.
 * Releasing during Throw, Hold or Fall enters Serve, and after serveMovementTimer the ball is
 * struck with the current quality. While isHoldingServe is set, the aim slides across the service
 * box. Reset must run before each point: it places the player, readies the ball and goes through
 * PreIdle to show the gauge.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;
using System;

public class PlayerServe
{
    /// <summary>
    /// PreIdle lasts a single frame: Update shows the gauge, then moves straight to Idle.
    /// </summary>
    private enum State
    {
        PreIdle,
        Idle,
        Throw,
        Hold,
        Fall,
        Serve,
    }

    [SerializeField]
    private ServeData serveData; // ScriptableObject
    private TennisPlayer player;
    private bool serveFromLeft;
    /// <summary>
    /// Starting in Idle skips PreIdle, so the gauge first appears only after Reset.
    /// </summary>
    private State state = State.Idle;

    // serve position ----------------------------------
    private float serveTargetPosition;
    private Vector3 serveTarget;
    /// <summary>
    /// The same value feeds the gauge, the animation frame and the strength and accuracy of the
    /// hit.
    /// </summary>
    private float serveQuality; // 0 to 1
    private float stateTimer;
    private bool canTapToServe = false;
    private bool isHoldingServe = false;
    private bool serveMovementDirectionIsLeft;
    private bool hasPerformedServe;
    private float chargeLevel;
    /// <summary>
    /// Seconds spent in Serve before PerformServe runs.
    /// </summary>
    private float serveMovementTimer = 0.5f;
    private float serveMovementSpeed = 1;
    private float serveAnimationPlaybackSpeed = 0.25f;
    /// <summary>
    /// When true, releasing the touch ends the toss. When false, a second touch during Throw or
    /// Hold starts the serve.
    /// </summary>
    private bool serveMethodTapAndRelease = true;

    // ---------------------------
    public PlayerServe(TennisPlayer player)
    {
        this.player = player;
        serveData = player.serveData;
        stateTimer = 0;
        serveQuality = 0;
    }

    // ---------------------------
    public void Update()
    {
        // SetState or the direct transitions below reset this timer, so it measures time in the
        // current state.
        stateTimer += TennisCourt.deltaTime;

        // ball movement ---------------------------
        if (isHoldingServe)
        {
            // At speed 1, an aim starting at 0.5 and held toward the left reaches the clamp at 1
            // after 0.5 seconds.
            float movement = serveMovementSpeed * TennisCourt.deltaTime;
            float directionModifier = ((serveMovementDirectionIsLeft ? 1.0f : -1.0f));
            serveTargetPosition += movement * directionModifier;
            serveTargetPosition = Mathf.Clamp01(serveTargetPosition);
        }

        // anim & state ----------------------------
        switch (state)
        {
            case State.PreIdle:
                ServeGauge.Show(player.gameObject);
                SetState(State.Idle);
                break;

            case State.Idle:
                break;

            case State.Throw:
                // With a one-second rise time, quality is 0.25 at 0.25 seconds and also sets the
                // normalized animation frame.
                serveQuality = Mathf.Clamp01(stateTimer / player.basePlayer.serveBallRiseTime);
                player.anims.animator.Play("RightHandedServeThrow_STATE", 0, serveQuality);
                if (stateTimer >= player.basePlayer.serveBallRiseTime)
                {
                    state = State.Hold;
                    stateTimer = 0;
                }
                break;

            case State.Hold:
                // Quality stays at its peak for the whole hold window.
                serveQuality = 1;
                player.anims.animator.Play("RightHandedServeThrow_STATE", 0, serveQuality);
                if (stateTimer >= player.basePlayer.serveBallHoldTime)
                {
                    // Once the hold expires, a second tap can no longer start the serve in two-tap
                    // mode.
                    canTapToServe = false;
                    state = State.Fall;
                    stateTimer = 0;
                }
                break;

            case State.Fall:
                if (stateTimer >= player.basePlayer.serveBallFallTime)
                {
                    // Returning to Idle lets a fresh touch begin a new toss.
                    player.anims.animator.Play("RightHandedServeIdle_STATE", 0, 0);
                    state = State.Idle;
                    stateTimer = 0;
                }
                else
                {
                    // Quality decays from 1 to 0, and the down animation is played at 1 minus
                    // quality so it runs forward.
                    serveQuality = 1.0f - Mathf.Clamp01(stateTimer / player.basePlayer.serveBallFallTime);
                    player.anims.animator.Play("RightHandedServeThrow_DOWN_STATE", 0, 1.0f - serveQuality);
                }
                break;

            case State.Serve:
                // hasPerformedServe makes the hit happen once per Serve, and the slowed animator
                // speed is restored.
                if (stateTimer >= serveMovementTimer && !hasPerformedServe)
                {
                    PerformServe();
                    hasPerformedServe = true;
                    player.anims.animator.speed = 1;
                }
                break;
        }

        // The gauge follows serveQuality every frame, with the flag true only during Throw and
        // Hold.
        ServeGauge.SetGaugeLevel(serveQuality, state == State.Throw || state == State.Hold);
    }

    // ---------------------------
    public void Reset()
    {
        // chargeLevel is left over from the last PerformServe; it is reported once, then cleared
        // so the next Reset sends nothing.
        if (chargeLevel > 0)
        {
            var eventName = "Serve";
            Analytics.CustomEvent(eventName, new Dictionary<string, object>
            {
                { "Power", chargeLevel }
            });
            chargeLevel = 0;
        }

        var court = TennisCourt.instance;

        serveFromLeft = court.serveFromLeft;
        serveQuality = 0;
        SetState(State.PreIdle);
        // The start position uses 0.6 or 0.4 depending on the serving side.
        player.transform.position = court.GetSinglesLocation(true, court.serveFromLeft ? 0.6f : 0.4f, 1.0f);
        player.basePlayer.CentreRacketPosition();

        player.anims.PlayServeBegin();

        player.ball.InitialiseForServe(player.basePlayer.meshNodeBall);

        ScoreBoard.instance.Show();
    }

    // ---------------------------
    private void SetState(State state)
    {
        // Every state change restarts the timer.
        this.state = state;
        stateTimer = 0;
    }

    // ---------------------------
    public void OnServeAnimationEvent()
    {
    }

    // ---------------------------
    public void StartServeState(bool leftSide)
    {
        SetState(State.Serve);
        player.anims.animator.Play("RightHandedServeHit_STATE", 0, 0);
        // The hit animation plays at reduced speed until PerformServe restores it.
        player.anims.animator.speed = serveAnimationPlaybackSpeed;
        canTapToServe = false;
        hasPerformedServe = false;
        // In tap-and-release mode, OnTouchEnd clears this again right after this call.
        isHoldingServe = true;
        serveMovementDirectionIsLeft = leftSide;
        ActionCamera.instance.SetNormalCamera();
        ScoreBoard.instance.Hide();
        ServeGauge.Hide(true);
    }

    // ---------------------------
    public void PerformServe()
    {
        // Saved so Reset can report the power of this serve.
        chargeLevel = serveQuality;

        player.ball.SetChargeLevel(serveQuality);
        BallPathModifiers modifiers = player.ball.currentBallEffects.pathModifiersServe;
        float launchAngleDeg = UnityEngine.Random.Range(modifiers.minLaunchAngleDeg, modifiers.maxLaunchAngleDeg);
        // The spin range grows with quality: quality 0.5 with a maximum of 20 gives a random value
        // between -10 and 10. Failed serves pass 0 instead.
        float spinX = modifiers.maxSpinDeg * UnityEngine.Random.Range(-serveQuality, serveQuality); // clockwise / -counter clockwise

        // Example: with a requirement of 0.4 and quality 0.2, randomChance is 0.5. Half the time
        // the target is at depth 0.1; otherwise it is scattered by half the maximum radius.
        if (serveQuality <= serveData.failedServeAccuracyReq) // failed serve
        {
            float randomChance = 1.0f - Mathf.Clamp01(serveQuality / serveData.failedServeAccuracyReq);
            if (UnityEngine.Random.Range(0.0f, 1.0f) <= randomChance)
            {
                GenerateServeTarget(0.1f); // double fault
                player.ball.GeneratePath(LaunchPosition(),
                                         serveTarget,
                                         launchAngleDeg,
                                         0);
            }
            else
            {
                GenerateServeTarget(0.8f);
                // x and z are drawn independently in -1..1, so the scatter covers a square of
                // half-side accuracyRadius.
                Vector3 randomPosition = new Vector3(UnityEngine.Random.Range(-1.0f, 1.0f), 0, UnityEngine.Random.Range(-1.0f, 1.0f));
                float accuracyRadius = serveData.accuracyCircleMaxRadius * randomChance;
                serveTarget = serveTarget + randomPosition * accuracyRadius;
                player.ball.GeneratePath(LaunchPosition(),
                                         serveTarget,
                                         launchAngleDeg,
                                         0);
            }
            player.ball.HitBall(true, true, serveQuality, player.stats.power);
        }
        else // successful serve
        {
            GenerateServeTarget(0.8f);
            player.ball.GeneratePath(LaunchPosition(),
                                     serveTarget,
                                     launchAngleDeg,
                                     spinX);
            player.ball.HitBall(true, true, serveQuality, player.stats.power);

            // SFX / VFX
            ShotDisplayText.Show(player.gameObject, serveQuality, true);
        }

        player.basePlayer.PlayServeBallSFX();

        // Control goes back to normal player movement as soon as the ball is hit.
        player.SetState(TennisPlayer.State.Movement);
    }

    // ---------------------------
    public void GenerateServeTarget(float depth)
    {
        // Corners 0 and 3 are used as opposite corners of the box. The aim picks the x between
        // them and depth picks the z.
        Vector3[] box = TennisCourt.instance.GetServiceBox(false, !serveFromLeft);

        // Example: if box[0].x is -4, box[3].x is 0 and the aim is 0.5, the target x is -2.
        serveTarget.x = box[0].x + serveTargetPosition * (box[3].x - box[0].x);
        serveTarget.y = 0;
        serveTarget.z = box[0].z + depth * (box[3].z - box[0].z);
    }

    // ---------------------------
    Vector3 LaunchPosition()
    {
        // The ball leaves from serveData.launchHeight above the player's transform position.
        return player.transform.position + Vector3.up * serveData.launchHeight;
    }

    // ---------------------------
    public void OnTouchBegin(bool leftSide, float time)
    {
        // During the tutorial, serve touches are ignored.
        if (player.IsTutorial()) return;

        // A toss starts only from Idle after the gauge has finished spawning, and the aim is
        // recentred at 0.5.
        if (state == State.Idle && !ServeGauge.IsSpawning())
        {
            player.anims.PlayServeThrow();
            SetState(State.Throw);
            canTapToServe = true;
            serveTargetPosition = 0.5f;
            serveMovementDirectionIsLeft = leftSide;
            isHoldingServe = true;
        }
        else if (!serveMethodTapAndRelease)
        {
            // Two-tap mode: a second touch while canTapToServe is set starts the serve.
            if (canTapToServe)
            {
                StartServeState(leftSide);
            }
        }
    }

    // ---------------------------
    public void OnTouchEnd(bool leftSide)
    {
        if (player.IsTutorial()) return;

        if (serveMethodTapAndRelease)
        {
            if (state == State.Throw || state == State.Hold || state == State.Fall)
            {
                // The side recorded at touch begin is used, not the side of this release.
                StartServeState(serveMovementDirectionIsLeft);
            }
            // Any release stops the aim from moving.
            isHoldingServe = false;
        }
        else
        {
            if (state == State.Serve)
            {
                // Only a release on the same side as the serving touch stops the aim.
                if (serveMovementDirectionIsLeft == leftSide)
                {
                    isHoldingServe = false;
                }
            }
        }
    }

    // ---------------------------
    public void OnDrawGizmos()
    {
        // Outlines the service box in magenta, raised 0.1 above the surface.
        Vector3[] box = TennisCourt.instance.GetServiceBox(false, !serveFromLeft);
        Vector3 upOffset = Vector3.up * 0.1f;
        Gizmos.color = Color.magenta;
        Gizmos.DrawLine(box[0] + upOffset, box[1] + upOffset);
        Gizmos.DrawLine(box[0] + upOffset, box[2] + upOffset);
        Gizmos.DrawLine(box[1] + upOffset, box[3] + upOffset);
        Gizmos.DrawLine(box[2] + upOffset, box[3] + upOffset);

        if (state != State.Idle && player != null)
        {
            // This overwrites serveTarget with an unscattered depth-0.8 point.
            GenerateServeTarget(0.8f);
            Gizmos.color = Color.green;
            Gizmos.DrawLine(player.transform.position, serveTarget);
        }
    }
}
