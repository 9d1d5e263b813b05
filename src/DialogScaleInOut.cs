/*
 * Animates a dialog by scaling it from zero up to the scale first read from it and back down,
 * stepping by GameInput.DeltaTimeNoScale over _Duration through HIDE, SCALE_IN, ACTIVE and
 * SCALE_OUT. Setting Visible reverses direction from the current timer, so an interrupted
 * animation carries on from where it was, while SetVisible jumps straight to the end state. Start
 * applies _HideOnAwake only if nothing has set the state before it.
 */
using UnityEngine;

public class DialogScaleInOut : DialogInOut
{
    protected enum EState
    {
        HIDE = 0,
        SCALE_IN,
        ACTIVE,
        SCALE_OUT
    }

    public float _Duration = 0.25f;

    protected EState m_eState;

    Vector3 m_vScale;
    float m_fTimer;
    bool m_bScaleRead;
    bool m_bStateSet;

    public override bool Visible
    {
        get
        {
            return m_eState != EState.HIDE;
        }
        set
        {
            // The full scale must be read before any SetScale shrinks it; a later first read would
            // take the shrunken scale as the full one.
            ReadScale();
            m_bStateSet = true;

            if (value)
            {
                gameObject.SetActive(true);

                if (m_eState == EState.HIDE || m_eState == EState.SCALE_OUT)
                {
                    m_eState = EState.SCALE_IN;
                    SetScale();
                }
            }
            else
            {
                if (m_eState == EState.ACTIVE || m_eState == EState.SCALE_IN)
                    m_eState = EState.SCALE_OUT;
            }
        }
    }

    public override bool IsActive
    {
        get
        {
            return m_eState == EState.ACTIVE;
        }
    }

    void Awake()
    {
        ReadScale();
    }
    void Start()
    {
        if (!m_bStateSet)
            SetVisible(!_HideOnAwake);
    }
    void Update()
    {
        switch (m_eState)
        {
            case EState.SCALE_IN:
                // Example: with _Duration 0.25 and 0.05 seconds a frame, the timer rises by 0.2
                // each frame, so the dialog becomes ACTIVE after five frames.
                m_fTimer = Mathf.Clamp01(m_fTimer + GameInput.DeltaTimeNoScale / _Duration);
                SetScale();

                if (m_fTimer >= 1)
                {
                    m_eState = EState.ACTIVE;

                    if (_EvEndShowing != null)
                        _EvEndShowing();
                }
                break;
            case EState.SCALE_OUT:
                m_fTimer = Mathf.Clamp01(m_fTimer - GameInput.DeltaTimeNoScale / _Duration);
                SetScale();

                if (m_fTimer <= 0)
                {
                    m_eState = EState.HIDE;

                    if (_EvEndHiding != null)
                        _EvEndHiding();

                    // Deactivating stops Update until setting Visible to true reactivates the
                    // object.
                    gameObject.SetActive(false);
                }
                break;
        }
    }
    void ReadScale()
    {
        if (!m_bScaleRead)
        {
            m_vScale = transform.localScale;
            m_bScaleRead = true;
        }
    }
    void SetScale()
    {
        transform.localScale = m_vScale * Mathf.SmoothStep(0, 1, m_fTimer);
    }
    public void SetVisible(bool bVisible)
    {
        ReadScale();
        m_bStateSet = true;

        m_fTimer = bVisible ? 1 : 0;
        m_eState = bVisible ? EState.ACTIVE : EState.HIDE;
        SetScale();
        gameObject.SetActive(bVisible);
    }
    public override void Reset()
    {
        SetVisible(false);
    }
}
