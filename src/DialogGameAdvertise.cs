/*
 * The minigame's teaser: its Play button plays a sound, hides it and raises EventBtnPlayPressed,
 * and EventEndHiding follows once the in/out animation ends.
 */
using System;
using UnityEngine;

public class DialogGameAdvertise : TDialog
{
    public static event Action EventBtnPlayPressed;
    public static event Action EventEndHiding;

    public override void Awake()
    {
        base.Awake();

        if (m_COInOut != null)
            m_COInOut._EvEndHiding += EvEndHiding;
    }
    protected override void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
    {
        if (strName != "Play")
            return;

        if (audio != null)
            audio.Play();

        Visible = false;

        if (EventBtnPlayPressed != null)
            EventBtnPlayPressed();

        // With no animation, no end-of-hiding callback would ever come, so it is raised here at
        // once.
        if (m_COInOut == null)
            EvEndHiding();
    }
    void EvEndHiding()
    {
        if (EventEndHiding != null)
            EventEndHiding();
    }
}
