/*
 * Controls the opponent while it receives a serve. Before the serve it drifts around a spot near
 * the baseline on the side being served to. OnBallHit on the player's serve fixes a reaction
 * countdown and a return position. Once the countdown runs out, Update moves the opponent there,
 * charges and tries the return. After a successful hit it waits a random delay and then switches
 * the opponent to the Rally state.
 */
using System;
using UnityEngine;

public class OpponentReturnServe : OpponentState
{
    private TennisPlayerAI opponent;
    private ReturnPosition returnPosition;

    private bool playerHasServed;
    private bool moveToReturn;

    private float[] wanderPhaseOffsetX;
    private float[] wanderSpeedX;
    private float[] wanderPhaseOffsetZ;
    private float[] wanderSpeedZ;
    private float timeElapsed;

    private float reactionCountdown;

    private bool postHitDelay;
    private float postHitDelayTimer;

    public OpponentReturnServe(TennisPlayerAI opponent)
    {
        this.opponent = opponent;
        TennisCourt court = TennisCourt.instance;
        opponent.transform.position = court.GetSinglesLocation(false, court.serveFromLeft ? 0.25f : 0.75f, 1.0f);
        // Three sine components per axis; the first has no phase offset, and each speed falls
        // between 3 and 5 radians per second.
        wanderPhaseOffsetX = new float[]{ 0.0f, UnityEngine.Random.Range(0.0f, 2.0f*Mathf.PI), UnityEngine.Random.Range(0.0f, 2.0f*Mathf.PI) };
        wanderSpeedX = new float[]{ UnityEngine.Random.Range(3.0f, 5.0f), UnityEngine.Random.Range(3.0f, 5.0f), UnityEngine.Random.Range(3.0f, 5.0f) };
        wanderPhaseOffsetZ = new float[]{ 0.0f, UnityEngine.Random.Range(0.0f, 2.0f*Mathf.PI), UnityEngine.Random.Range(0.0f, 2.0f*Mathf.PI) };
        wanderSpeedZ = new float[]{ UnityEngine.Random.Range(3.0f,  5.0f), UnityEngine.Random.Range(3.0f, 5.0f), UnityEngine.Random.Range(3.0f, 5.0f) };
    }

    public void Update()
    {
        timeElapsed += TennisCourt.deltaTime;
        if (postHitDelay)
        {
            postHitDelayTimer -= TennisCourt.deltaTime;
            if (postHitDelayTimer <= 0.0f)
            {
                opponent.SetState(TennisPlayerAI.State.Rally);
            }
            return;
        }
        else if (playerHasServed)
        {
            reactionCountdown -= TennisCourt.deltaTime;
            if (reactionCountdown <= 0.0f)
            {
                // When the opponent's firstReturn flag is set and the tutorial check is true, an
                // expired countdown does not start the move.
                if (!opponent.firstReturn || !GameData.ShowTutorialChallengeMatch1())
                {
                    moveToReturn = true;
                }
            }
            if (moveToReturn)
            {
                opponent.movement.MoveTo(returnPosition.groundPosition);
                opponent.UpdateChargeState(returnPosition, opponent.serveReceiveData.prepTimeRequired);
                if (opponent.AttemptHitBall(returnPosition))
                {
                    opponent.anims.PlayHit(false, false);
                    opponent.ClearReturnLocations();
                    postHitDelay = true;
                    postHitDelayTimer = UnityEngine.Random.Range(opponent.aiData.reactionTimeMin, opponent.aiData.reactionTimeMax);
                }
            }
        }
        else
        {
            opponent.movement.MoveTo(CalculateWanderTarget());
            opponent.UpdateChargeState(returnPosition, opponent.serveReceiveData.prepTimeRequired);
        }
    }

    public void OnAnimationEvent(string name)
    {
    }

    public void OnBallHit(bool hitByPlayer, bool serve)
    {
        if (hitByPlayer && serve)
        {
            // Speed 0 gives maxReactionTime and speed 100 or more gives minReactionTime; e.g.
            // speed 50 lands halfway between them.
            reactionCountdown = Mathf.Lerp(opponent.serveReceiveData.maxReactionTime, opponent.serveReceiveData.minReactionTime, Mathf.Clamp01(opponent.stats.speed / 100.0f));
            returnPosition = opponent.CalculateBaselineReturnPosition(reactionCountdown);
            opponent.ShowReturnLocation(false);
            playerHasServed = true;
            moveToReturn = false;
        }
    }

    public void OnBallBounced()
    {
    }

    public void OnEndOfPoint(bool didWin)
    {
    }

    public void OnDrawGizmos()
    {
        if (returnPosition.isValid)
        {
            Debug.DrawLine(opponent.transform.position, returnPosition.groundPosition, Color.red);
        }
        DebugDrawUtil.DrawCircleXZ(opponent.transform.position, opponent.Reach()*0.5f, Color.yellow);
        DebugDrawUtil.DrawCircleXZ(CalculateWanderTarget(), opponent.Reach()*0.5f, Color.black);
    }

    private Vector3 CalculateWanderTarget()
    {
        float xWander = 0.0f;
        float zWander = 0.0f;
        for (int i = 0; i < wanderPhaseOffsetX.Length; ++i)
        {
            xWander += UnityEngine.Mathf.Sin(timeElapsed * wanderSpeedX[i] + wanderPhaseOffsetX[i]);
            zWander += UnityEngine.Mathf.Sin(timeElapsed * wanderSpeedZ[i] + wanderPhaseOffsetZ[i]);
        }
        // The average of three sines lies in -1 to 1 and is mapped to 0 to 1.
        xWander = 0.5f*(xWander / wanderPhaseOffsetX.Length) + 0.5f;
        zWander = 0.5f*(zWander / wanderPhaseOffsetZ.Length) + 0.5f;

        bool serveFromLeft = TennisCourt.instance.serveFromLeft;
        // x stays within 0.2 to 0.3 of the width when serving from the left, else 0.7 to 0.8, and
        // z within 1.0 to 1.05; e.g. all sines at 0 give x 0.25 and z 1.025 from the left.
        float xOffset = Mathf.Lerp(serveFromLeft ? 0.2f : 0.7f, serveFromLeft ? 0.3f : 0.8f, xWander);
        float zOffset = Mathf.Lerp(1.0f, 1.05f, zWander);

        return TennisCourt.instance.GetSinglesLocation(false, xOffset, zOffset);
    }
}
