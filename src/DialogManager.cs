/*
 * Keeps a static list of dialogs, each added once, and decides which one is on top: a visible,
 * active popup outranks any non-popup, and among dialogs of the same kind the higher ShownOrder
 * wins. ShowDialog finds a registered dialog by its object name and makes it visible, or logs a
 * warning.
 */
using System.Collections.Generic;
using UnityEngine;

public class DialogManager : TSingleton<DialogManager>
{
    static List<TDialog> ms_Dialogs = new List<TDialog>();

    public static void Register(TDialog coDialog)
    {
        if (!ms_Dialogs.Contains(coDialog))
            ms_Dialogs.Add(coDialog);
    }
    public static void Unregister(TDialog coDialog)
    {
        ms_Dialogs.Remove(coDialog);
    }
    public static bool IsOnTop(TDialog coDialog)
    {
        foreach (TDialog coOther in ms_Dialogs)
        {
            if (coOther == coDialog || coOther == null || !coOther.gameObject.activeInHierarchy || !coOther.Visible)
                continue;

            // Example: a non-popup with ShownOrder 5 is not on top while any popup is visible,
            // whatever that popup's order; equal orders leave both dialogs on top.
            if (coOther.IsPopup != coDialog.IsPopup)
            {
                if (coOther.IsPopup)
                    return false;
            }
            else if (coOther.ShownOrder > coDialog.ShownOrder)
            {
                return false;
            }
        }

        return true;
    }
    public TDialog GetDialog(string strName)
    {
        foreach (TDialog coDialog in ms_Dialogs)
        {
            if (coDialog != null && coDialog.name == strName)
                return coDialog;
        }

        return null;
    }
    public void ShowDialog(string strName)
    {
        TDialog coDialog = GetDialog(strName);

        if (coDialog != null)
            coDialog.Visible = true;
        else
            Debug.LogWarning("DialogManager: no dialog named " + strName);
    }
}
