/*
 * The minigame's slow-motion spell: Enable slows the game to _TimeScale for _Duration real
 * seconds (frozen while the game is paused at time scale 0), during which every can hit scores
 * the points it was given; then the former time scale comes back. Cancel ends it at once
 * without its event, for a new stage.
 */
using System;
using UnityEngine;

public class SlowMotion : MonoBehaviour
{
    public static event Action<int> EventSlowMotionEnabled;
    public static event Action EventSlowMotionDisabled;

    public float _TimeScale = 0.5f;
    public float _Duration = 3.0f;

    bool m_bEnabled;
    int m_nPointsHitCan;
    float m_fTimeLeft;
    float m_fTimeScaleBefore = 2.0f;

    public bool IsEnabled
    {
        get { return m_bEnabled; }
    }
    public int PointsHitCan
    {
        get { return m_nPointsHitCan; }
    }

    public void Enable(int nPointsHitCan)
    {
        if (!m_bEnabled)
            m_fTimeScaleBefore = Time.timeScale;

        m_bEnabled = true;
        m_nPointsHitCan = nPointsHitCan;
        m_fTimeLeft = _Duration;

        Time.timeScale = _TimeScale;

        if (EventSlowMotionEnabled != null)
            EventSlowMotionEnabled(nPointsHitCan);
    }
    public void Cancel()
    {
        if (!m_bEnabled)
            return;

        m_bEnabled = false;
        Time.timeScale = m_fTimeScaleBefore;
    }
    void Update()
    {
        if (!m_bEnabled || Time.timeScale <= 0)
            return;

        // scaled delta divided by the scale gives the real seconds of the frame
        m_fTimeLeft -= Time.deltaTime / Time.timeScale;

        if (m_fTimeLeft <= 0)
        {
            m_bEnabled = false;
            Time.timeScale = m_fTimeScaleBefore;

            if (EventSlowMotionDisabled != null)
                EventSlowMotionDisabled();
        }
    }
}
