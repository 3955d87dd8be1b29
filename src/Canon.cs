/*
 * A side-mounted canon that finds its turret and muzzle from child order and its side from its
 * parent's name. IsInArea checks range from the muzzle and a wedge of 20 degrees either side of
 * forward. Shoot aims at the target and, after a 3 second cooldown, sends the shot through
 * BoatCharacter instead of spawning a ball.
 */
using UnityEngine;

public class Canon : MonoBehaviour
{
    private Transform       m_RotatePoint           = null;
    private Transform       m_ShootAnchor           = null;

    private BoatCharacter   m_Character             = null;

    private float           m_CanonballInitialSpeed = 50.0f;
    private float           m_MaxRange              = 40.0f;

    private float           m_MaxAngle              = 20.0f;
    private float           m_LastShootTime         = 0.0f;
    private float           m_MinTimeBetweenShoot   = 3.0f;

    private bool            m_IsLeft                = false;

    public bool             IsLeft                  { get { return m_IsLeft; } }
    public float            MaxRange                { get { return m_MaxRange; } }
    public void Init(BoatCharacter _Character)
    {
        // Child 0 must be the rotating part, and its child 1 the muzzle.
        m_RotatePoint = transform.GetChild(0);
        m_ShootAnchor = m_RotatePoint.GetChild(1);
        m_IsLeft = transform.parent.name.Contains("Left");
        m_Character = _Character;
    }
    public void RotateCanon(Quaternion _Rotation)
    {
        transform.rotation = _Rotation;
    }

    public void DrawShootArea(Color _Color)
    {
        Vector3 from    = transform.position;
        Vector3 dest    = transform.position + transform.forward * m_MaxRange;

        Vector3 right       = Quaternion.AngleAxis(-m_MaxAngle, Vector3.up) * (dest - from);
        Vector3 left        = Quaternion.AngleAxis(m_MaxAngle, Vector3.up) * (dest - from);

        Debug.DrawLine(from, from + right, _Color);
        Debug.DrawLine(from, from + left, _Color);
    }
    public bool IsInArea(GameObject _Target)
    {
        if (Vector3.Distance(_Target.transform.position, m_ShootAnchor.transform.position) < m_MaxRange)
        {
            Vector3 shootTargetDir = (m_ShootAnchor.transform.position - _Target.transform.position).normalized;

            // Being ahead along the 70 degree direction but not along the 110 degree one holds
            // only within 20 degrees of forward. A target at 0 degrees passes, while one at 30
            // degrees is ahead along the 110 degree direction and fails.
            if (IsOnTheRight(shootTargetDir, -m_MaxAngle + 90.0f) && !IsOnTheRight(shootTargetDir, m_MaxAngle + 90.0f))
            {
                return true;
            }
        }

        return false;
    }
    public bool IsOnTheRight(Vector3 _TargetDir, float _Angle)
    {
        // _TargetDir runs from the target to the muzzle, so a negative dot product means the
        // target lies ahead along this rotated direction.
        Vector3 dir     = Quaternion.AngleAxis(_Angle, Vector3.up) * transform.forward;
        float dot       = Vector3.Dot(_TargetDir, dir);

        return dot < 0.0f;
    }
    public void Shoot(GameObject _Enemy)
    {
        m_RotatePoint.LookAt(_Enemy.transform);

        // m_LastShootTime starts at 0, so the first shot becomes possible once Time.time passes 3.
        if (Time.time - m_LastShootTime > m_MinTimeBetweenShoot)
        {
            m_LastShootTime = Time.time;
            m_Character.SendShoot(m_ShootAnchor.position, m_ShootAnchor.rotation, m_CanonballInitialSpeed);
        }
    }
}
