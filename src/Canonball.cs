/*
 * A canonball flies along its forward axis and slows each frame. After 2 seconds it removes itself
 * with the miss effect, unless DestroyCanonball has already called OnDestroyFeedback with a hit.
 * BoatController reads its owner, id and damage when it touches a boat.
 */
using System.Collections;
using UnityEngine;

public class Canonball : MonoBehaviour
{
    [SerializeField]
    private GameObject      m_HitFx             = null;
    [SerializeField]
    private GameObject      m_MissFx            = null;

    private long            m_OwnerID           = 0;
    private long            m_UniqueID          = 0;

    private float           m_Speed             = 0.0f;
    private float           m_Damage            = 0.0f;

    private Coroutine       m_DestroyCoroutine  = null;

    public long             OwnerID             { get { return m_OwnerID; } }
    public float            Damage              { get { return m_Damage; } }
    public long             UniqueID            { get { return m_UniqueID; } }

    public void Init(long _OwnerID, long _UniqueID, float _InitialSpeed, float _Damage)
    {
        name        = _OwnerID.ToString();
        m_UniqueID  = _UniqueID;
        m_OwnerID   = _OwnerID;

        m_Speed     = _InitialSpeed;
        m_Damage    = _Damage;

        m_DestroyCoroutine = StartCoroutine(WaitAndDestroy(2.0f));
    }
    private void Update()
    {
        transform.position += transform.forward * m_Speed * Time.deltaTime;
        // Speed loses a deltaTime × 0.5 share each frame, so 50 at deltaTime 0.02 becomes 49.5.
        m_Speed = Mathf.Lerp(m_Speed, 0.0f, Time.deltaTime * 0.5f);
    }
    public void OnDestroyFeedback(bool _Hit)
    {
        if (_Hit)
        {
            GameObject hit = Instantiate(m_HitFx);
            hit.transform.position = transform.position;
        }
        else
        {
            GameObject miss = Instantiate(m_MissFx);
            miss.transform.position = transform.position;
        }

        // Stopping the timer keeps a later miss effect from running for a ball that is already
        // destroyed.
        StopCoroutine(m_DestroyCoroutine);
        Destroy(this.gameObject);
    }

    private IEnumerator WaitAndDestroy(float _Time)
    {
        yield return new WaitForSeconds(_Time);
        OnDestroyFeedback(false);
    }
}
