/*
 * A minigame can worth _ExtraSeconds of play time: its first hit by a ball (tag "ball") in a
 * stage raises EventHitByBall; a new stage puts it back in its place.
 */
using System;
using UnityEngine;

public class TimeCan : MonoBehaviour
{
    public static event Action<TimeCan> EventHitByBall;

    public int _ExtraSeconds = 5;

    Vector3 m_vStartPosition;
    Quaternion m_qStartRotation;
    bool m_bHit;

    void Awake()
    {
        CanHitManager.EventStartGame += EvStartGame;
    }
    void OnDestroy()
    {
        CanHitManager.EventStartGame -= EvStartGame;
    }
    void Start()
    {
        m_vStartPosition = transform.position;
        m_qStartRotation = transform.rotation;
    }
    void OnCollisionEnter(Collision collision)
    {
        if (m_bHit || collision.gameObject.tag != "ball")
            return;

        m_bHit = true;

        if (EventHitByBall != null)
            EventHitByBall(this);
    }
    void EvStartGame(int nPlayTime)
    {
        m_bHit = false;

        transform.position = m_vStartPosition;
        transform.rotation = m_qStartRotation;

        if (rigidbody != null)
            rigidbody.Sleep();
    }
}
