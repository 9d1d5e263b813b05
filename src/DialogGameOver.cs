/*
 * The minigame's time-up dialog: it shows itself when CanHitManager raises EventGameOver, and its
 * Continue button hides it and raises EventBtnContinuePressed, which CanHitManager takes as the
 * start of a new stage.
 */
using System;
using UnityEngine;

public class DialogGameOver : TDialog
{
    public static event Action EventBtnContinuePressed;

    public override void Awake()
    {
        base.Awake();

        // Subscribed here and removed in OnDestroy, so the static event does not keep calling a
        // destroyed dialog.
        CanHitManager.EventGameOver += EvGameOver;
    }
    public override void OnDestroy()
    {
        base.OnDestroy();

        CanHitManager.EventGameOver -= EvGameOver;
    }
    protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
    {
        if (strName != "Continue")
            return;

        if (audio != null)
            audio.Play();

        Visible = false;

        if (EventBtnContinuePressed != null)
            EventBtnContinuePressed();
    }
    public override void EvKeyESCPressed()
    {
        // the stage panel's back key: with the time up it opens the menu at once
        FindObjectOfType<DialogStagePanel>().EvKeyESCPressed();
    }
    void EvGameOver()
    {
        Visible = true;
    }
}
