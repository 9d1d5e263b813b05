/*
 * Shows and hides a dialog by scrubbing one Animation clip by hand, forward to show and backward
 * to hide. Visible starts a fade, and Update then moves a timer each frame until it reaches an
 * end. There it pins the final pose and raises _EvEndShowing or _EvEndHiding; after hiding it also
 * deactivates the object. SetVisible jumps straight to either end without events.
 */
using UnityEngine;

public class DialogAnimInOutNormalized : DialogInOut
{
    protected enum EState
    {
        HIDE_GLOW = 0,
        FADE_IN_GLOW,
        ACTIVE_GLOW,
        FADE_OUT_GLOW
    }

    public Animation _Animation;
    public float _SpeedFactor = 1;

    protected EState m_eState;

    /// <summary>
    /// Position in seconds within the clip, kept between 0 and m_fAnimationLength; a reversed fade
    /// resumes from here rather than from an end.
    /// </summary>
    float m_fTimer;
    float m_fAnimationLength;
    string m_strClipName = string.Empty;

    public override bool Visible
    {
        get
        {
            return m_eState != EState.HIDE_GLOW;
        }
        set
        {
            if (value)
            {
                gameObject.SetActive(true);

                // Showing restarts only from hidden or fading out; a request while fading in or
                // shown is ignored.
                if (m_eState == EState.HIDE_GLOW || m_eState == EState.FADE_OUT_GLOW)
                {
                    _Animation.Play();
                    m_eState = EState.FADE_IN_GLOW;
                }
            }
            else
            {
                if (m_eState == EState.ACTIVE_GLOW || m_eState == EState.FADE_IN_GLOW)
                {
                    _Animation.Play();
                    m_eState = EState.FADE_OUT_GLOW;
                }
            }
        }
    }

    public override bool IsActive
    {
        get
        {
            return (m_eState == EState.ACTIVE_GLOW);
        }
    }

    void Awake()
    {
        m_fAnimationLength = _Animation.clip.length;
        m_strClipName = _Animation.clip.name;
        // Speed 0 stops the clip advancing by itself, so only the normalizedTime writes from
        // Update move it.
        _Animation[m_strClipName].normalizedSpeed = 0;
    }
	// Use this for initialization
	void Start () 
    {
        SetVisible(!_HideOnAwake);
    }
	// Update is called once per frame
	void Update () 
    {
        switch (m_eState)
        {
            case EState.HIDE_GLOW:
                break;
            case EState.FADE_IN_GLOW:
                UpdateFadeInGlow();
                break;
            case EState.ACTIVE_GLOW:
                UpdateActive();
                break;
            case EState.FADE_OUT_GLOW:
                UpdateFadeOutGlow();
                break;
                
        }
	}
    void UpdateFadeOutGlow()
    {
        // Runs the clip backward; once the timer drops to 0 the pose is pinned at the start.
        m_fTimer -= GameInput.DeltaTimeNoScale * _SpeedFactor;

        if (m_fTimer > 0)
        {
            SetAnimationTime(m_fTimer / m_fAnimationLength);
        }
        else
        {
            _Animation.Stop();
            m_fTimer = 0;
            SetAnimationTime(0);
            m_eState = EState.HIDE_GLOW;

            if (_EvEndHiding != null)
                _EvEndHiding();

            gameObject.SetActive(false);
        }
    }
    void UpdateFadeInGlow ()
    {
        // With a 0.5 s clip and _SpeedFactor 2, the fade ends after 0.25 s of summed
        // GameInput.DeltaTimeNoScale.
        m_fTimer += GameInput.DeltaTimeNoScale * _SpeedFactor;

        if (m_fTimer < m_fAnimationLength)
        {
            SetAnimationTime(m_fTimer / m_fAnimationLength);
        }
        else
        {
            _Animation.Stop();
            m_fTimer = m_fAnimationLength;
            SetAnimationTime(1);
            m_eState = EState.ACTIVE_GLOW;

            if (_EvEndShowing != null)
                _EvEndShowing();
        }
    }
    /// <summary>
    /// Called every frame while fully shown; empty here so subclasses can override it.
    /// </summary>
    protected virtual void UpdateActive()
    {
    }
    void SetAnimationTime(float fNormalizedTime)
    {
        _Animation[m_strClipName].normalizedTime = fNormalizedTime;
    }
    /// <summary>
    /// Sets pose, state, active flag and timer together so a later fade starts from the matching
    /// end.
    /// </summary>
    public void SetVisible(bool bVisible)
    {
        if (bVisible)
        {
            SetAnimationTime(1);
            m_eState = EState.ACTIVE_GLOW;
            gameObject.SetActive(true);
            m_fTimer = m_fAnimationLength;
        }
        else
        {
            SetAnimationTime(0);
            m_eState = EState.HIDE_GLOW;
            gameObject.SetActive(false);
            m_fTimer = 0;
        }
    }
    public override void Reset()
    {
        SetVisible(false);
    }
    [ContextMenu("Find Animation")]
    public void FindRenderers()
    {
        _Animation = gameObject.GetComponentInChildren<Animation>();
    }
}
