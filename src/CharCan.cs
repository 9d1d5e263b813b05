/*
 * A minigame can carrying a letter (_Letter). Its first hit by a ball raises EventHitByBall;
 * _RespawnDelay seconds later the can stands in its place again, ready for the next hit. A new
 * stage puts it back at once.
 */
using System;
using UnityEngine;

public class CharCan : MiniGameCan
{
    public static event Action<CharCan> EventHitByBall;

    public string _Letter = "A";
    public float _RespawnDelay = 2.0f;

    protected override void Hit()
    {
        Invoke("Respawn", _RespawnDelay);

        if (EventHitByBall != null)
            EventHitByBall(this);
    }
    protected override void EvStartGame(int nPlayTime)
    {
        CancelInvoke("Respawn");
        base.EvStartGame(nPlayTime);
    }
}
