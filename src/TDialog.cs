/*
 * Base of the game's dialogs. It listens to GameInput's touch and Escape events and turns a press
 * and a release over the same named child collider into ButtonPressed, which subclasses override.
 * Visibility goes through a DialogInOut on the same object when there is one, otherwise through
 * the object's active flag. Input reaches a dialog only while it is active, visible and reported
 * on top by DialogManager, and popups only once their DialogInOut is active.
 */
using UnityEngine;

public class TDialog : MonoBehaviour
{
    public enum EButtonType
    {
        YES = 0,
        NO
    }

    /// <summary>
    /// One counter is shared by all dialogs: each Awake and each show takes the next value, so
    /// ShownOrder grows with how recently a dialog appeared.
    /// </summary>
    static int ms_nShownCounter;

    protected DialogInOut m_COInOut;

    string m_strButtonDown;
    int m_nShownOrder;

    public bool Visible
    {
        get
        {
            if (m_COInOut != null)
                return m_COInOut.Visible;

            // Without a DialogInOut, only this object's own active flag counts, not its parents'
            // flags.
            return gameObject.activeSelf;
        }
        set
        {
            // The order is taken only on a hidden-to-visible change; showing an already visible
            // dialog keeps its place.
            if (value && !Visible)
                m_nShownOrder = ++ms_nShownCounter;

            if (m_COInOut != null)
                m_COInOut.Visible = value;
            else
                gameObject.SetActive(value);
        }
    }

    public bool IsPopup
    {
        get
        {
            return m_COInOut != null;
        }
    }

    public int ShownOrder
    {
        get
        {
            return m_nShownOrder;
        }
    }

    public virtual void Awake()
    {
        m_COInOut = GetComponent<DialogInOut>();
        m_nShownOrder = ++ms_nShownCounter;

        // reading the singleton makes the input service when the level has none: it raises the events below
        GameInput coInput = GameInput.singleton;

        GameInput.EventTouchDown += EvTouchDown;
        GameInput.EventTouchUp += EvTouchUp;
        GameInput.EventKeyESCPressed += EvKeyESC;

        DialogManager.Register(this);
    }
    public virtual void OnDestroy()
    {
        GameInput.EventTouchDown -= EvTouchDown;
        GameInput.EventTouchUp -= EvTouchUp;
        GameInput.EventKeyESCPressed -= EvKeyESC;

        DialogManager.Unregister(this);
    }
    public Collider GetButtonCollider(string strName)
    {
        // Inactive children are included here, and the first collider with a matching name is
        // returned.
        foreach (Collider coCollider in GetComponentsInChildren<Collider>(true))
        {
            if (coCollider.name == strName)
                return coCollider;
        }

        return null;
    }
    protected virtual void ButtonPressed(string strName, int nTouchID, Vector3 vPos, Camera coCamera)
    {
    }
    public virtual void EvMouseButtonUp(int nID, Vector3 vPos, Camera coCamera)
    {
    }
    public virtual void EvKeyESCPressed()
    {
    }
    bool TakesInput()
    {
        // A dialog takes input only when it is active in the hierarchy, visible, and on top
        // according to DialogManager.
        return gameObject.activeInHierarchy && Visible && DialogManager.IsOnTop(this);
    }
    Camera DialogCamera()
    {
        // This walks up the parents to the first one with a Camera and falls back to the main
        // camera, which may be null.
        for (Transform coParent = transform; coParent != null; coParent = coParent.parent)
        {
            if (coParent.camera != null)
                return coParent.camera;
        }

        return Camera.main;
    }
    string FindButton(Vector3 vPos, Camera coCamera)
    {
        if (coCamera == null)
            return null;

        Ray ray = coCamera.ScreenPointToRay(vPos);
        string strName = null;
        float fDistance = Mathf.Infinity;

        // Only active children are tested; a collider is skipped when it is disabled or its
        // renderer is hidden.
        foreach (Collider coCollider in GetComponentsInChildren<Collider>())
        {
            RaycastHit hit;

            if (!coCollider.enabled)
                continue;

            if (coCollider.renderer != null && !coCollider.renderer.enabled)
                continue;

            // Passing the best distance so far as the limit means only a nearer collider can
            // replace the current hit, so the nearest one wins.
            if (coCollider.Raycast(ray, out hit, fDistance))
            {
                fDistance = hit.distance;
                strName = coCollider.name;
            }
        }

        return strName;
    }
    void EvTouchDown(int nID, Vector3 vPos)
    {
        // A press over no button, or on a dialog that takes no input, stores null.
        m_strButtonDown = TakesInput() ? FindButton(vPos, DialogCamera()) : null;
    }
    void EvTouchUp(int nID, Vector3 vPos)
    {
        // The press is cleared first so that it never carries over to a later release.
        string strButtonDown = m_strButtonDown;
        m_strButtonDown = null;

        if (!TakesInput())
            return;

        Camera coCamera = DialogCamera();
        string strName = FindButton(vPos, coCamera);

        // A button fires only when the release lands on the same button as the press;
        // EvMouseButtonUp runs for every release the dialog takes.
        if (strName != null && strName == strButtonDown && (m_COInOut == null || m_COInOut.IsActive))
            ButtonPressed(strName, nID, vPos, coCamera);

        EvMouseButtonUp(nID, vPos, coCamera);
    }
    void EvKeyESC()
    {
        // as a touch, Escape reaches a popup once it is fully in: not the one the same key just opened
        if (TakesInput() && (m_COInOut == null || m_COInOut.IsActive))
            EvKeyESCPressed();
    }
}
