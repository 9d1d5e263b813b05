/*
 * Base of the minigame's cans: the first hit by a ball (tag "ball") calls Hit once; Respawn puts
 * the can back in the place it started in, ready for the next hit, and a new stage does so at once.
 */
using UnityEngine;

public abstract class MiniGameCan : MonoBehaviour
{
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
        Hit();
    }
    protected abstract void Hit();

    protected void Respawn()
    {
        m_bHit = false;

        transform.position = m_vStartPosition;
        transform.rotation = m_qStartRotation;

        if (rigidbody != null)
            rigidbody.Sleep();
    }
    protected virtual void EvStartGame(int nPlayTime)
    {
        Respawn();
    }
}
