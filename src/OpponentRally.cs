/*
 * Runs the opponent during a rally. OnBallHit reacts to each hit. After a player shot it draws a
 * random reaction delay, chooses between a baseline and a volley return position, and sends the
 * opponent there. After the opponent's own shot it picks a fresh net or baseline spot. Update
 * waits out the post-hit delay and then the reaction delay, and after that charges and attempts
 * the return while the player was last to hit.
 */
using System;
using UnityEngine;

public class OpponentRally : OpponentState
{
    private TennisBall ball;
    private TennisPlayerAI opponent;
    private ReturnPosition returnPosition;

    private bool postHitDelay;
    private float postHitDelayTimer;

    private bool reactionDelay;
    private float reactionDelayTimer;

    private bool isPlayingAtNet = false;

    public OpponentRally(TennisPlayerAI opponent)
    {
        this.ball = opponent.ball;
        this.opponent = opponent;
        this.returnPosition.isValid = false;
    }

    public void Update()
    {
        if (postHitDelay)
        {
            postHitDelayTimer -= TennisCourt.deltaTime;
            postHitDelay = postHitDelayTimer > 0.0f;
        }
        else if (reactionDelay)
        {
            reactionDelayTimer -= TennisCourt.deltaTime;
            reactionDelay = reactionDelayTimer > 0.0f;
        }
        else if (opponent.ball.lastHitByPlayer)
        {
            // Volleys and baseline returns use separate preparation times.
            float chargeTimeRequired = isPlayingAtNet ? opponent.prepTimeVolley : opponent.prepTimeReturn;
            opponent.UpdateChargeState(returnPosition, chargeTimeRequired);
            if (opponent.AttemptHitBall(returnPosition))
            {
                opponent.anims.PlayHit(false, false);
                postHitDelay = true;
                postHitDelayTimer = UnityEngine.Random.Range(opponent.aiData.reactionTimeMin, opponent.aiData.reactionTimeMax);
            }

            // Once the ball is more than 1 unit behind the opponent in z, the destination becomes
            // the opponent's current position, which stops it.
            if (ball.transform.position.z < opponent.transform.position.z - 1.0f)
            {
                opponent.movement.MoveToBaselinePosition(opponent.transform.position);
            }
        }
    }

    public void OnAnimationEvent(string name)
    {
    }

    public void OnBallHit(bool hitByPlayer, bool serve)
    {
        if (hitByPlayer)
        {
            reactionDelay = true;
            reactionDelayTimer = UnityEngine.Random.Range(opponent.aiData.reactionTimeMin, opponent.aiData.reactionTimeMax);
            ReturnPosition baselineReturn = opponent.CalculateBaselineReturnPosition(reactionDelayTimer);
            ReturnPosition volleyReturn = opponent.CalculateVolleyReturnPosition(reactionDelayTimer);

            // The mode switches only when the current mode's return is invalid and the other one
            // is valid.
            if (isPlayingAtNet && baselineReturn.isValid && !volleyReturn.isValid)
            {
                isPlayingAtNet = false;
            }

            if (!isPlayingAtNet && !baselineReturn.isValid && volleyReturn.isValid)
            {
                isPlayingAtNet = true;
            }

            returnPosition = isPlayingAtNet ? volleyReturn : baselineReturn;
            opponent.ShowReturnLocation(isPlayingAtNet);
            if (returnPosition.isValid)
            {
                if (isPlayingAtNet)
                {
                    opponent.movement.MoveToNetPosition(returnPosition.groundPosition);
                }
                else
                {
                    opponent.movement.MoveToBaselinePosition(returnPosition.groundPosition);
                }
            }
            else
            {
                // With no valid return, the opponent heads for the ball path node four after the
                // first bounce, capped at the last used node; nothing happens when there is no
                // bounce (index -1) or when that node's z is above -2.
                if (ball.bounceIndices[0] == -1)
                {
                    return;
                }
                int index = UnityEngine.Mathf.Min(ball.nodesUsed - 1, ball.bounceIndices[0] + 4);
                Vector3 destination = ball.nodes[index].position;
                if (destination.z > -2.0f)
                {
                    return;
                }
                opponent.movement.MoveToBaselinePosition(destination);
            }
        }
        else
        {
            if (!isPlayingAtNet)
            {
                // Once at the net the opponent stays there; otherwise it goes with probability
                // moveToNetChance.
                isPlayingAtNet = UnityEngine.Random.Range(0.0f, 1.0f) <= opponent.aiData.moveToNetChance;
            }

            if (isPlayingAtNet)
            {
                float courtRatioX = UnityEngine.Random.Range(0.3f, 0.7f);
                // Net spots sit at 0.3 to 0.5 of the court depth ratio and baseline spots at 0.8
                // to 1.2, both within 0.3 to 0.7 across.
                float courtRatioZ = UnityEngine.Random.Range(0.3f, 0.5f);
                opponent.movement.MoveToNetPosition(TennisCourt.instance.GetSinglesLocation(false, courtRatioX, courtRatioZ));
            }
            else
            {
                float courtRatioX = UnityEngine.Random.Range(0.3f, 0.7f);
                float courtRatioZ = UnityEngine.Random.Range(0.8f, 1.2f);
                opponent.movement.MoveToBaselinePosition(TennisCourt.instance.GetSinglesLocation(false, courtRatioX, courtRatioZ));
            }

            opponent.ClearReturnLocations();
            opponent.ClearChargeState();
        }
    }

    public void OnBallBounced()
    {
    }

    public void OnEndOfPoint(bool didWin)
    {
    }

    public void CalculateReturnPosition(float depthInCourt)
    {

    }

    public void OnDrawGizmos()
    {
        if (returnPosition.isValid)
        {
            Debug.DrawLine(opponent.transform.position, returnPosition.groundPosition, Color.red);
        }
        DebugDrawUtil.DrawCircleXZ(opponent.transform.position, opponent.Reach()*0.5f, Color.magenta);
    }
}
