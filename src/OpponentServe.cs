/*
 * Performs the opponent's serve. The constructor places the opponent, attaches the ball, freezes
 * movement and shows the scoreboard. Update scrubs the throw animation over serveBallRiseTime,
 * then plays the hit animation and serves 0.1 seconds later, and a "serve" animation event can
 * also trigger the serve. PerformServe aims at a random spot in the service box, generates the
 * ball path, hits the ball, and hands the opponent to the Rally state with movement restored.
 */
using System;
using UnityEngine;

public class OpponentServe : OpponentState
{
    private enum State
    {
        Throw,
        Hold,
    }
    private TennisPlayerAI opponent;

    private OpponentServe.State state;
    private float stateTimer;

    public OpponentServe(TennisPlayerAI opponent)
    {
        this.opponent = opponent;
        TennisCourt court = TennisCourt.instance;
        opponent.transform.position = court.GetSinglesLocation(false, court.serveFromLeft ? 0.6f : 0.4f, 1.0f);
        opponent.ball.InitialiseForServe(opponent.gameObject);
        opponent.anims.animator.Play("RightHandedServeThrow_STATE", 0, 0.0f);
        opponent.movement.EnableMovement(false);
        ScoreBoard.instance.Show();

        // The tutorial popup pauses the match once and clears firstReturn, a flag that
        // OpponentReturnServe also reads.
        if( opponent.firstReturn && GameData.ShowTutorialChallengeMatch1() )
        {
            TennisCourt.instance.PauseMatch(true);
            TutorialScreens.ShowReturnCirclePopup();         
            opponent.firstReturn = false;
        }
    }

    public void Update()
    {
        stateTimer += TennisCourt.deltaTime;

        if (state == State.Throw)
        {
            if (stateTimer >= opponent.basePlayer.serveBallRiseTime)
            {
                state = State.Hold;
                stateTimer = 0.0f;
                opponent.anims.animator.Play("RightHandedServeHit_STATE", 0, 0.0f);
            }
            else
            {
                // Scrubs by normalized time so the throw lasts exactly the ball rise time; e.g.
                // halfway through the rise time shows frame 0.5 of the clip.
                float frameTime = stateTimer / opponent.basePlayer.serveBallRiseTime;
                opponent.anims.animator.Play("RightHandedServeThrow_STATE", 0, frameTime);
            }
        }
        else
        {
            if (stateTimer >= 0.1f)
            {
                PerformServe();
            }
        }
    }

    public void OnAnimationEvent(string name)
    {
        if (name == "serve")
        {
            PerformServe();
        }
    }

    public void PerformServe()
    {
        TennisCourt court = TennisCourt.instance;
        TennisPlayerAI.ServeData serveData = opponent.serveData;

        float courtRatioX;
        float courtRatioZ;

        bool wideServe = UnityEngine.Random.Range(0.0f, 1.0f) <= opponent.aiData.chanceToHitWide;
        bool serveFromLeft = court.serveFromLeft;
        // From the left, a wide serve lands in x ratio 0 to 0.5 and a normal one in 0.5 to 1; from
        // the right these ranges swap.
        float minCourtRatioX = serveFromLeft ? (wideServe ? 0.0f : 0.5f) : (wideServe ? 0.5f : 0.0f);
        float maxCourtRatioX = serveFromLeft ? (wideServe ? 0.5f : 1.0f) : (wideServe ? 1.0f : 0.5f);

        courtRatioX = UnityEngine.Random.Range(minCourtRatioX, maxCourtRatioX);
        courtRatioZ = UnityEngine.Random.Range(0.75f, 1.0f);

        Vector3 target = court.GetServiceLocation(true, !court.serveFromLeft, courtRatioX, courtRatioZ);

        float chargeLevel = UnityEngine.Random.Range(0.25f, 1.0f);
        opponent.ball.SetChargeLevel(chargeLevel);

        Vector3 launchPosition = opponent.transform.position + Vector3.up * serveData.launchHeight; 

        BallPathModifiers serveRandomization = opponent.ball.currentBallEffects.pathModifiersServe;
        float angle = UnityEngine.Random.Range(serveRandomization.minLaunchAngleDeg, serveRandomization.maxLaunchAngleDeg);
        // The spin range grows with charge; charge 0.5 with maxSpinDeg 20 gives a spin between -10
        // and 10.
        float spin = serveRandomization.maxSpinDeg * UnityEngine.Random.Range(-chargeLevel, chargeLevel);

        opponent.SetState(TennisPlayerAI.State.Rally);
        opponent.movement.EnableMovement(true);
        opponent.ball.GeneratePath(launchPosition, target, angle, spin);
        opponent.ball.HitBall(false, true, chargeLevel, opponent.stats.power*opponent.aiData.serveSpeedMultiplier);
        opponent.basePlayer.PlayServeBallSFX();
        ScoreBoard.instance.Hide();
    }

    public void OnBallHit(bool hitByPlayer, bool serve)
    {
    }

    public void OnBallBounced()
    {
    }

    public void OnEndOfPoint(bool didWin)
    {
    }

    public void OnDrawGizmos()
    {
        DebugDrawUtil.DrawCircleXZ(opponent.transform.position, opponent.Reach()*0.5f, Color.cyan);
    }
}
