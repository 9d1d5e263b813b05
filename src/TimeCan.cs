/*
 * A minigame can worth _ExtraSeconds of play time: its first hit by a ball in a stage raises
 * EventHitByBall; a new stage puts it back in its place.
 */
using System;
using UnityEngine;

public class TimeCan : MiniGameCan
{
    public static event Action<TimeCan> EventHitByBall;

    public int _ExtraSeconds = 5;

    protected override void Hit()
    {
        if (EventHitByBall != null)
            EventHitByBall(this);
    }
}
