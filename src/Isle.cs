/*
 * Exposes an isle's respawn data: one child's position under the spawn object, and that object's
 * rotation.
 */
using UnityEngine;

public class Isle : MonoBehaviour
{
    [SerializeField]
    private GameObject m_PlayerSpawn;

    public Vector3 GetRespawnPosition(int _Index)
    {
        return m_PlayerSpawn.transform.GetChild(_Index).position;
    }

    public Quaternion GetRespawnRotation()
    {
        return m_PlayerSpawn.transform.rotation;
    }
}
