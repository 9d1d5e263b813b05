/*
 * Measures the real length of each frame, unaffected by Time.timeScale, and turns left mouse
 * button presses and releases and the Escape key into static events that dialogs subscribe to. The
 * first instance to wake owns the work: its Awake resets the frame time to 0, and each Update
 * measures the frame before it raises that frame's events.
 */
using System;
using UnityEngine;

public class GameInput : TSingleton<GameInput>
{
    public static event Action<int, Vector3> EventTouchDown;
    public static event Action<int, Vector3> EventTouchUp;
    public static event Action EventKeyESCPressed;

    static float ms_fDeltaTimeNoScale;

    float m_fTimeLastFrame;

    public static float DeltaTimeNoScale
    {
        get
        {
            // made on first use, so that a level without dialogs has its frame time measured too
            GameInput coInput = singleton;

            return ms_fDeltaTimeNoScale;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        m_fTimeLastFrame = Time.realtimeSinceStartup;
        ms_fDeltaTimeNoScale = 0;
    }
    void Update()
    {
        // A second GameInput component would otherwise raise every event twice and overwrite the
        // frame time with its own.
        if (singleton != this)
            return;

        float fTimeNow = Time.realtimeSinceStartup;
        // Real time is used, so slow motion or a paused game does not change the measured frame
        // time.
        ms_fDeltaTimeNoScale = fTimeNow - m_fTimeLastFrame;
        m_fTimeLastFrame = fTimeNow;

        if (Input.GetMouseButtonDown(0) && EventTouchDown != null)
            EventTouchDown(0, Input.mousePosition);

        if (Input.GetMouseButtonUp(0) && EventTouchUp != null)
            EventTouchUp(0, Input.mousePosition);

        if (Input.GetKeyUp(KeyCode.Escape) && EventKeyESCPressed != null)
            EventKeyESCPressed();
    }
}
