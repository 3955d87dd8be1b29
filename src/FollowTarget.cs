/*
 * Each frame copies the enabled axes of the target's world position onto this object's position
 * and leaves the other axes as they were; with only X and Z enabled, the object tracks the target
 * across the plane at its own height.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour
{
    [SerializeField]
    private GameObject m_Target;

    [SerializeField]
    private bool m_FollowX;
    [SerializeField]
    private bool m_FollowY;
    [SerializeField]
    private bool m_FollowZ;

    private void Update()
    {
        Vector3 currentPosition = this.transform.position;
        if(m_FollowX)
            currentPosition.x = m_Target.transform.position.x;
        if(m_FollowY)
            currentPosition.y = m_Target.transform.position.y;
        if(m_FollowZ)
            currentPosition.z = m_Target.transform.position.z;

        this.transform.position = currentPosition;
    }
}
