/*
 * Moves this object along a ZALNORIA_RNS path. Update advances a position value by _Speed per
 * second, maps it through _PositionCurve to a spline time between 0 and 1, and places the
 * transform there. Play, Pause and Stop switch between three states. Stop also disables the
 * component, so Update stops running until Play enables it again.
 */
using UnityEngine;

public class ZALNORIA_RNSRider : MonoBehaviour 
{
	public ZALNORIA_RNS _Spline;

    public float _Speed = 1.0f;
    public AnimationCurve _PositionCurve;
    public bool _PlayOnStart = false;
    public bool _LookAlongPath = false;
    public float _LoopsToPlay = 0;

    ZALNORIA_Enums.ERNSRiderState m_EState = ZALNORIA_Enums.ERNSRiderState.STOPPED;
    Transform m_CoTransform;
    float m_fCurrentRelativePosition = 0;
    Vector3 m_vLastPosition;
	
	void Start () 
    {
        m_CoTransform = transform;
        m_vLastPosition = m_CoTransform.position;
        if (_PlayOnStart) m_EState = ZALNORIA_Enums.ERNSRiderState.PLAYING;
        if (!_Spline) Debug.LogError("Nie przypisano ścieżki RNS do obiektu " + gameObject.name);
	}
	
	void Update () 
    {
        if (m_EState == ZALNORIA_Enums.ERNSRiderState.PLAYING)
        {
            m_fCurrentRelativePosition += _Speed * Time.deltaTime;

            // _LoopsToPlay 0 means no limit. A positive limit stops once the position passes it
            // going forward, and a negative limit once it passes going backward, e.g. a limit of 2
            // at speed 1 stops after two seconds.
            if (_LoopsToPlay != 0)
            {
                if ((_LoopsToPlay > 0 && m_fCurrentRelativePosition > _LoopsToPlay) ||
                    (_LoopsToPlay < 0 && m_fCurrentRelativePosition < _LoopsToPlay))
                {
                    m_fCurrentRelativePosition = _LoopsToPlay;
                    Stop();
                }
            }

            m_CoTransform.position = _Spline.GetPosition(_PositionCurve.Evaluate(m_fCurrentRelativePosition));
        }

        if (_LookAlongPath)
        {
            // Mirrors the previous position through the current one, so the object faces along its
            // latest movement.
            m_CoTransform.LookAt(2 * m_CoTransform.position - m_vLastPosition);
            m_vLastPosition = m_CoTransform.position;
        }
	}

    public void Play()
    {
        switch (m_EState)
        {
            case ZALNORIA_Enums.ERNSRiderState.STOPPED:
                {
                    // Starting from stopped rewinds to the start of the path; resuming from paused
                    // keeps the current position.
                    m_fCurrentRelativePosition = 0;
                    m_EState = ZALNORIA_Enums.ERNSRiderState.PLAYING;
                    enabled = true;
                }
                break;
            case ZALNORIA_Enums.ERNSRiderState.PAUSED:
                {
                    m_EState = ZALNORIA_Enums.ERNSRiderState.PLAYING;
                }
                break;
            default:
                break;
        }
    }

    public void Stop()
    {
        m_EState = ZALNORIA_Enums.ERNSRiderState.STOPPED;
        enabled = false;
    }

    public void Pause()
    {
        m_EState = ZALNORIA_Enums.ERNSRiderState.PAUSED;
    }
}
