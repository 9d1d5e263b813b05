/*
 * Shows and hides a dialog by playing separate show and hide clips. Visible starts a clip and
 * enters MOVE_IN or MOVE_OUT; the state becomes ACTIVE or HIDE only when AnimEndShowing or
 * AnimEndHiding is called, which also raise the end events, and hiding then deactivates the
 * object.
 */
using UnityEngine;

public class DialogAnimatedInOut : DialogInOut
{
    protected enum EState
    {
        HIDE = 0,
        MOVE_IN,
        ACTIVE,    
        MOVE_OUT    
    }

    public Animation _Animation;
    public AnimationClip _ClipShow;
    public AnimationClip _ClipHide;

    protected EState m_eState;

    protected Transform m_COTransform;

    public override bool Visible
    {
        get
        {
            return m_eState != EState.HIDE;
        }
        set 
        {
            print("Show Value");

            // Any request made while a clip is playing is dropped, not queued.
            if (!_Animation.isPlaying)
            {
                if (value)
                {
                    gameObject.SetActive(true);

                    if (m_eState == EState.HIDE)
                    {
                        m_eState = EState.MOVE_IN;
                        _Animation.Rewind(_ClipShow.name);
                        _Animation.Play(_ClipShow.name);
                    }
                }
                else
                {
                    // Hiding starts only from ACTIVE.
                    if (m_eState == EState.ACTIVE)
                    {
                        m_eState = EState.MOVE_OUT;
                        _Animation.Rewind(_ClipHide.name);
                        _Animation.Play(_ClipHide.name);
                    }
                }
            }
        }
    }

    public override bool IsActive
    {
        get
        {
            return (m_eState == EState.ACTIVE);
        }
    }

    void Awake()
    {
        m_COTransform = transform;
    }
	// Use this for initialization
	void Start () 
    {
        SetVisible(!_HideOnAwake);
    }
    public void SetVisible(bool bVisible)
    {
        if(bVisible)
        {
            m_eState = EState.ACTIVE;
            gameObject.SetActive(true);
            // Starting the show clip at 99% gives its final pose almost at once, and the state is
            // set to ACTIVE directly rather than through AnimEndShowing.
            _Animation[_ClipShow.name].normalizedTime = .99f;
            _Animation.Play(_ClipShow.name);
        }
        else
        {
            m_eState = EState.HIDE;
            gameObject.SetActive(false);
        }
    }
    public override void Reset()
    {
        SetVisible(false);
    }
   
    /// <summary>
    /// Ends the MOVE_IN phase; until this is called the dialog stays in MOVE_IN and IsActive stays
    /// false.
    /// </summary>
    public void AnimEndShowing()
    {
        _Animation.Stop(_ClipShow.name);
        m_eState = EState.ACTIVE;

        if(_EvEndShowing!=null)
            _EvEndShowing();
    }
    public void AnimEndHiding()
    {
        _Animation.Stop(_ClipHide.name);
        m_eState = EState.HIDE;

        if (_EvEndHiding != null)
            _EvEndHiding();

        gameObject.SetActive(false);
    }
    
    
}
