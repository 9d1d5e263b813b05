/*
 * A minigame can carrying a letter (_Letter). Its first hit by a ball (tag "ball") raises
 * EventHitByBall; _RespawnDelay seconds later the can stands in its place again, ready for the
 * next hit. A new stage puts it back at once.
 */
using System;
using UnityEngine;

public class CharCan : MonoBehaviour
{
    public static event Action<CharCan> EventHitByBall;

    public string _Letter = "A";
    public float _RespawnDelay = 2.0f;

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
        Invoke("Respawn", _RespawnDelay);

        if (EventHitByBall != null)
            EventHitByBall(this);
    }
    void Respawn()
    {
        m_bHit = false;

        transform.position = m_vStartPosition;
        transform.rotation = m_qStartRotation;

        if (rigidbody != null)
            rigidbody.Sleep();
    }
    void EvStartGame(int nPlayTime)
    {
        CancelInvoke("Respawn");
        Respawn();
    }
}
