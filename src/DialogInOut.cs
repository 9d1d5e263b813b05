/*
 * Base for a dialog's show and hide animation, reporting each animation's end through two
 * callbacks.
 */
using System;
using UnityEngine;

public abstract class DialogInOut : MonoBehaviour
{
    public bool _HideOnAwake;

    public Action _EvEndShowing;
    public Action _EvEndHiding;

    public abstract bool Visible { get; set; }
    public abstract bool IsActive { get; }

    public abstract void Reset();
}
