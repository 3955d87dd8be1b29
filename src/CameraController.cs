/*
 * Init detaches the camera and keeps its former parent as the target; each frame it moves 50 units
 * behind the target on Z at height 100, without rotating.
 */
using UnityEngine;

public class CameraController : MonoBehaviour
{
    private Transform m_Target = null;

    private float m_CameraHeight = 100.0f;
    private float m_BaseZOffset = -50.0f;

    public void Init()
    {
        m_Target = transform.parent;
        transform.SetParent(null);
    }
    private void Update()
    {
        transform.position = m_Target.position + Vector3.forward * m_BaseZOffset;

        Vector3 camPosition = transform.position;
        camPosition.y = m_CameraHeight;
        transform.position = camPosition;
    }
}
