/*
 * A loot crate bobs between y -0.1 and 0.1, moving 0.005 units each frame and reversing once past
 * either bound. Its id comes from Init, and IsLooted lets BoatController report each crate only
 * once.
 */
using UnityEngine;

public class Crate : MonoBehaviour
{
    private float   m_MinPosY       = -0.1f;
    private float   m_MaxPosY       = 0.1f;

    private long    m_UniqueID      = 0;

    private bool    m_GoUp          = false;
    private bool    m_IsLooted      = false;

    public long     UniqueID        { get { return m_UniqueID; } }
    public bool     IsLooted        { get { return m_IsLooted; } set { m_IsLooted = true; } }

    public void Init(long _UniqueID)
    {
        m_UniqueID = _UniqueID;
    }
    private void Update()
    {
        if (m_GoUp)
        {
            if (transform.position.y > m_MaxPosY)
            {
                m_GoUp = false;
            }
        }
        else if (transform.position.y < m_MinPosY)
        {
            m_GoUp = true;
        }

        transform.position += Vector3.up * (0.005f * (m_GoUp ? 1 : -1));
    }
}
