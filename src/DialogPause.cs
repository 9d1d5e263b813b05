/*
 * Any button press on this dialog raises the static EvBtnPausePressed, hides the dialog and plays
 * its attached audio.
 */
using UnityEngine;
using System;

public class DialogPause : TDialog
{
    public static event Action EvBtnPausePressed;
    protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
    {
        if (EvBtnPausePressed!=null)
            EvBtnPausePressed();

        Visible = false;

        audio.Play();
    }
}
