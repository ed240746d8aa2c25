/*
 * Moves an AI opponent in a straight line toward a destination each Update, at a speed taken from
 * its stats and AI multipliers, flipping the racket side by direction of travel and centring it on
 * arrival. MoveToNetPosition and MoveToBaselinePosition also raise a flag that adds the net speed
 * multiplier while crossing between baseline and net.
 */
using System;
using UnityEngine;

public class OpponentMovement
{
    public TennisPlayerAI player;
    private bool moveToNet = false;
    private bool moveToBaseline = false;
    private bool canMove = true;
    private Vector3 destination;

    public OpponentMovement(TennisPlayerAI player)
    {
        this.player = player;
        destination = player.transform.position;
    }

    public void EnableMovement(bool enable)
    {
        canMove = enable;
    }

    public void Update()
    {
        if (!canMove)
        {
            return;
        }

        bool isAtBaseline = IsAtBaseline();
        // The net flag lasts only while the opponent is still at the baseline and the baseline
        // flag only while it is away from it, so the extra multiplier applies only until the
        // crossing is made.
        moveToNet = moveToNet && isAtBaseline;
        moveToBaseline = moveToBaseline && !isAtBaseline;
        float speed = player.stats.CalcMovementSpeed() * player.aiData.movementSpeedMultiplier;
        if (moveToNet || moveToBaseline)
        {
            speed *= player.aiData.movementSpeedMultiplierNet;
        }

        if (player.IsDazed())
        {
            speed *= player.dazeMovementSpeedMultiplier;
        }

        float moveAmount = speed * TennisCourt.deltaTime;
        float distance = Vector3.Magnitude(player.transform.position - destination);
        // Within one step the opponent snaps onto the destination instead of overshooting.
        if (distance <= moveAmount)
        {
            player.transform.position = destination;
            player.basePlayer.CentreRacketPosition();
            moveToNet = false;
            moveToBaseline = false;
            return;
        }

        Vector3 deltaNormal = Vector3.Normalize(destination - player.transform.position);
        player.transform.position += deltaNormal * moveAmount;
        player.basePlayer.SetRacketPosition(deltaNormal.x < 0.0f);
    }

    public void MoveTo(Vector3 position)
    {
        destination = position;
    }

    public void MoveToNetPosition(Vector3 position)
    {
        moveToNet = true;
        moveToBaseline = false;
        destination = position;
    }

    public void MoveToBaselinePosition(Vector3 position)
    {
        moveToNet = false;
        moveToBaseline = true;
        destination = position;
    }

    private bool IsAtBaseline()
    {
        Vector3 parametric = TennisCourt.instance.GetParametricSinglesLocation(player.transform.position);
        // Counts as at the baseline when the court's parametric z for the position is below -0.5.
        return parametric.z < -0.5f;
    }
}
