/*
 * Turns touch input into movement for the local boat and picks canon targets. Each frame while the
 * boat is alive, the first touch updates a swipe vector whose length sets a target speed and whose
 * direction sets the heading. The new position and rotation are written through BoatCharacter and
 * sent only when they changed. A quick second tap locks the boat at full speed toward the tapped
 * side of the screen centre. Enemies entering the detection sphere are tracked, each canon fires
 * at living ones inside its wedge, and canonball hits from others and crate loots are reported
 * through BoatCharacter.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class BoatController : MonoBehaviour
{
    [SerializeField]
    private Transform       m_Boat          = null;
    [SerializeField]
    private BoatCharacter   m_Character     = null;

    /// <summary>
    /// Enemies inside the detection sphere; destroyed ones are pruned in CheckShootArea.
    /// </summary>
    private List<GameObject> m_InRangeEnemy    = new List<GameObject>();

    private Vector3         m_StartTouchPosition = Vector3.zero;
    private Vector3         m_CurrentSwipe      = Vector3.zero;
    private Vector3         m_LastSwipeDirection = Vector3.zero;
    private Vector3         m_LastKnownPosition = Vector3.zero;

    private Quaternion      m_LastKnownRotation = Quaternion.identity;

    /// <summary>
    /// Set by a tap within m_DoubleClickMaxTime of the previous one; while set, the move and end
    /// phases leave the swipe alone, so the boat keeps going after release.
    /// </summary>
    private bool            m_MoveLocked        = false;
    /// <summary>
    /// Lock state of the previous touch, used to measure the next drag from the screen centre.
    /// </summary>
    private bool            m_WasMoveLocked     = false;

    private float           m_LastClickTime     = 0.0f;
    private float           m_Speed             = 0.0f;

    private float           m_DoubleClickMaxTime    = 0.5f;
    private float           m_SwipeMaxMagnitude     = 800.0f;
    private float           m_MinSpeed              = 0.0001f;
    private float           m_RotationDamp          = 0.01f;

    public bool             MoveLocked      { get { return m_MoveLocked; } }
    public bool             WasMoveLocked   { get { return m_WasMoveLocked; } }

    public void Init(float _DetectionRange)
    {
        // The radius comes from BoatCharacter as the largest canon range plus an offset.
        GetComponent<SphereCollider>().radius = _DetectionRange;
    }
    private void Update()
    {
        if (m_Character.IsAlive)
        {
            CheckInput();
            UpdateSpeedAndRotation();
            CheckShootArea();
        }
    }
    /// <summary>
    /// BoatCharacter calls this only on the local boat; the Contains check keeps each enemy listed
    /// once.
    /// </summary>
    public void OnTriggerEnter(Collider _Other)
    {
        if (!m_Character.IsAlive)
        {
            return;
        }

        if (_Other.tag == "Player" && _Other.gameObject != m_Character.gameObject && !m_InRangeEnemy.Contains(_Other.gameObject))
        {
            m_InRangeEnemy.Add(_Other.gameObject);
        }
        if (_Other.tag == "Canonball")
        {
            Canonball ball = _Other.GetComponent<Canonball>();
            // Own balls are skipped, and a hit is reported with the ball's owner, id and damage.
            if (ball.OwnerID != m_Character.NetworkID)
            {
                m_Character.SendHitReceived(ball.OwnerID, ball.UniqueID, ball.Damage);
            }
        }
        if (_Other.tag == "Crate")
        {
            Crate crate = _Other.GetComponent<Crate>();

            // Marking the crate first keeps a second trigger from sending the same loot again.
            if (!crate.IsLooted)
            {
                crate.IsLooted = true;
                m_Character.SendLootedCrate(crate.UniqueID);
            }
        }
    }
    private void OnTriggerExit(Collider _Other)
    {
        if (_Other.tag == "Player" && _Other.gameObject != m_Character.gameObject)
        {
            m_InRangeEnemy.Remove(_Other.gameObject);
        }
    }
    private void CheckInput()
    {
        if (Input.touchCount > 0)
        {
            CheckTouch(Input.GetTouch(0));
        }
    }
    private void CheckTouch(Touch _Touch)
    {
        switch (_Touch.phase)
        {
            case TouchPhase.Began:
                OnTouchBegan(_Touch);
                break;
            case TouchPhase.Stationary:
            case TouchPhase.Moved:
                OnTouchUpdate(_Touch);
                break;
            case TouchPhase.Canceled:
            case TouchPhase.Ended:
                OnTouchEnded(_Touch);
                break;
            default:
                break;
        }
    }
    private void OnTouchBegan(Touch _Touch)
    {
        // Negating y makes the swipe match world directions. The swipe is start minus current, so
        // dragging right by 200 gives (-200, 0), an angle of -90 and a yaw of 90, heading toward
        // +X.
        Vector3 mousePos = new Vector2(_Touch.position.x, -_Touch.position.y);

        m_StartTouchPosition = mousePos;
        m_WasMoveLocked = m_MoveLocked;
        // A second tap within 0.5 seconds of the last one locks movement.
        m_MoveLocked = Time.time < m_LastClickTime + m_DoubleClickMaxTime;

        if (m_MoveLocked || m_WasMoveLocked)
        {
            // Direction from the tap toward the centre, scaled to the maximum magnitude of 800, so
            // a locked boat runs at full speed toward the tapped side.
            Vector3 center = new Vector2(Screen.width * 0.5f, -Screen.height * 0.5f);
            Vector3 dir = center - mousePos;
            dir = dir.normalized * m_SwipeMaxMagnitude;

            m_CurrentSwipe = dir;
            m_LastSwipeDirection = dir;

            if (m_WasMoveLocked)
            {
                // After a locked touch, a new drag is measured from the centre rather than from
                // where it began.
                m_StartTouchPosition = center;
            }
        }

        m_LastClickTime = Time.time;
    }
    private void OnTouchUpdate(Touch _Touch)
    {
        if (m_MoveLocked)
        {
            return;
        }

        Vector3 mousePos = new Vector2(_Touch.position.x, -_Touch.position.y);
        m_CurrentSwipe = m_StartTouchPosition - mousePos;

        m_LastSwipeDirection = m_CurrentSwipe;
    }
    private void OnTouchEnded(Touch _Touch)
    {
        if (m_MoveLocked)
        {
            return;
        }

        m_CurrentSwipe = Vector3.zero;
    }
    public void OnIsleSpawn(Vector3 _SpawnPosition, Quaternion _SpawnRotation)
    {
        m_Character.UpdateLocalPositionAndRotation(_SpawnPosition, _SpawnRotation);
    }

    public Vector3 GetStartTouchPosition()
    {
        return m_StartTouchPosition;
    }
    public Quaternion GetWantedBoatRotation()
    {
        // Atan2 of (x, y) gives 0 for a swipe of (0, 200), so the yaw is 0 and the boat faces +Z;
        // pitch and roll are kept from the current rotation.
        float angle = Mathf.Atan2(GetLastSwipeDirection().x, GetLastSwipeDirection().y) * Mathf.Rad2Deg;

        Quaternion result = m_Boat.rotation;
        Vector3 eulerAngles = result.eulerAngles;
        eulerAngles.y = -angle;
        result = Quaternion.Euler(eulerAngles);

        return result;
    }
    public Vector3 GetLastSwipeDirection()
    {
        return m_LastSwipeDirection;
    }
    public float GetCurrentClampedSwipeMagnitude()
    {
        return Mathf.Clamp(m_CurrentSwipe.magnitude, 0.0f, m_SwipeMaxMagnitude);
    }

    private void UpdateSpeedAndRotation()
    {
        // Arguments are evaluated left to right, so GetNextPosition updates m_Speed before
        // GetNextRotation reads it.
        m_Character.UpdateLocalPositionAndRotation(GetNextPosition(), GetNextRotation());

        // Network updates go out only when the pose changed.
        if (m_LastKnownPosition != transform.position || m_LastKnownRotation != transform.rotation)
        {
            m_LastKnownPosition = transform.position;
            m_LastKnownRotation = transform.rotation;
            m_Character.SendPositionAndRotation(transform.position, transform.rotation);
        }
    }
    private Vector3 GetNextPosition()
    {
        float wantedMagnitude = GetCurrentClampedSwipeMagnitude();

        // Per-frame target distance: a swipe of 400 out of 800, Speed 10 and deltaTime 0.02 give
        // 0.5 × 10 × 0.02 = 0.1.
        float speedFactor = wantedMagnitude / m_SwipeMaxMagnitude * m_Character.Speed * Time.deltaTime;
        // Eases toward the target; with no swipe and speed at or below m_MinSpeed it snaps to
        // zero.
        if (m_Speed > m_MinSpeed || wantedMagnitude != 0.0f)
        {
            m_Speed = Mathf.Lerp(m_Speed, speedFactor, Time.deltaTime);
        }
        else
        {
            m_Speed = 0.0f;
        }

        return transform.position + m_Boat.forward * m_Speed;
    }
    private Quaternion GetNextRotation()
    {
        Quaternion initial      = m_Boat.rotation;

        // Current speed as a fraction of full speed, so turning scales with speed and a stopped
        // boat does not turn; at full speed with Steering 1 the lerp factor is 0.01 per frame.
        float multiplier        = (m_Speed / (m_Character.Speed * Time.deltaTime));
        float steeringFactor    = m_Character.Steering * m_RotationDamp * multiplier;

        Quaternion wantedRot    = GetWantedBoatRotation();
        Quaternion finalRot     = Quaternion.Lerp(initial, wantedRot, steeringFactor);


        return finalRot;
    }

    private void CheckShootArea()
    {
        foreach (Canon canon in m_Character.Canons)
        {
            canon.DrawShootArea(canon.IsLeft ? Color.green : Color.red);

            // Iterates a copy so destroyed enemies, which compare equal to null, can be removed
            // from the list during the loop.
            foreach (GameObject enemy in m_InRangeEnemy.ToList())
            {
                if (enemy == null)
                {
                    m_InRangeEnemy.Remove(enemy);
                    continue;
                }

                BoatCharacter enemyBoat = enemy.GetComponentInParent<BoatCharacter>();
                if (!enemyBoat.IsAlive)
                {
                    continue;
                }

                if (canon.IsInArea(enemy))
                {
                    // Shoot aims every frame but sends at most one shot per canon cooldown.
                    canon.Shoot(enemy);
                }
            }
        }
    }
}
