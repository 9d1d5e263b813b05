/*
 * A yes/no dialog: a YES or NO button, matched regardless of case, or the back key as NO, plays
 * its sound, hides the dialog and raises EventButtonPressed with the answer.
 */
using System;
using UnityEngine;

public class DialogConfirm : TDialog
{
    public static event Action<EButtonType> EventButtonPressed;

    /// <summary>
    /// Buttons with any other name do nothing.
    /// </summary>
    protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
    {
        switch (strName.ToUpperInvariant())
        {
            case "YES":
                Answer(EButtonType.YES);
                break;
            case "NO":
                Answer(EButtonType.NO);
                break;
        }
    }
    public override void EvKeyESCPressed()
    {
        Answer(EButtonType.NO);
    }
    void Answer(EButtonType eButtonType)
    {
        if (audio != null)
            audio.Play();

        Visible = false;

        if (EventButtonPressed != null)
            EventButtonPressed(eButtonType);
    }
}
