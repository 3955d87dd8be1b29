/*
 * Ties one boat, local or remote, to the network Client and the scene. InitMine and InitOther both
 * run BothInit, which builds the hull from m_Boats, collects its canons and hit anchors, and fills
 * HP. InitMine then wires up the camera, UI, controller and Client, while InitOther destroys the
 * player behavior object. Local actions leave through the Send methods, and network events come
 * back through the On methods, which change HP, gold, life state, effects and UI. A boat counts as
 * local only once InitMine has set m_Client, and its stats are base values times upgrade factors.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using DG.Tweening;

public class BoatCharacter : MonoBehaviour
{
    [SerializeField]
    private List<GameObject>    m_Boats                 = new List<GameObject>();
    [SerializeField]
    private List<Canon>         m_Canons                = new List<Canon>();
    [SerializeField]
    private GameObject          m_Water                 = null;
    [SerializeField]
    private GameObject          m_PlayerBehavior        = null;
    [SerializeField]
    private GameObject          m_MeshAnchor            = null;
    [SerializeField]
    private GameObject          m_CanonballPrefab       = null;
    [SerializeField]
    private GameObject          m_FirePrefab            = null;

    private CameraController        m_CameraController      = null;
    private BoatController          m_Controller            = null;
    private BoatUI                  m_BoatUI                = null;
    private GameManager             m_GameManager           = null;

    private Client                  m_Client                = null;
    private Isle                    m_Isle                  = null;

    /// <summary>
    /// Every hit anchor of the current hull, each one a parent for fire effects.
    /// </summary>
    private List<GameObject>        m_HitAnchors            = new List<GameObject>();
    /// <summary>
    /// Anchors that hold no fire effect yet; SpawnFireFeedback removes entries and ClearHitAnchor
    /// refills it from m_HitAnchors.
    /// </summary>
    private List<GameObject>        m_AvailableHitAnchors   = new List<GameObject>();
    /// <summary>
    /// Canonballs created by OnCanonShoot, kept so DestroyCanonball can find one by its unique id.
    /// </summary>
    private List<Canonball>         m_Canonballs            = new List<Canonball>();

    /// <summary>
    /// HP ceiling, set only at init and respawn; the HP property reads the factors live, so the two
    /// can differ until the next respawn.
    /// </summary>
    private float                   m_MaxHP                 = 5.0f;
    private float                   m_HP                    = 0.0f;

    private float                   m_InitialHP             = 5.0f;
    private float                   m_InitialDamage         = 1.0f;
    private float                   m_InitialSteering       = 1.0f;
    private float                   m_InitialSpeed          = 10.0f;

    private float                   m_HPFactor              = 1.0f;
    private float                   m_DamageFactor          = 1.0f;
    private float                   m_SteeringFactor        = 1.0f;
    private float                   m_SpeedFactor           = 1.0f;

    /// <summary>
    /// Largest MaxRange among the hull's canons; RemoveBoatMesh does not reset it, so it can only
    /// grow.
    /// </summary>
    private float                   m_CanonMaxRange         = 0.0f;
    private float                   m_MaxRangeOffset        = 1.0f;

    private bool                    m_IsAlive               = false;
    private bool                    m_NeedReinitMesh        = false;
    /// <summary>
    /// Counter shared by shot ids and death ids, so this boat never hands out the same id twice.
    /// </summary>
    private int                     m_IncrementalUniqueID   = 0;
    private int                     m_Gold                  = 0;
    private int                     m_Level                 = 0;

    public BoatUI               UI                  { get { return m_BoatUI; } }
    public Isle                 Isle                { get { return m_Isle; } }
    public List<Canon>          Canons              { get { return m_Canons; } }

    public bool                 IsAlive             { get { return m_IsAlive; } }
    public long                 NetworkID           { get { return m_Client.GetPlayerConnectID(); } }
    public int                  Gold                { get { return m_Gold; } }

    /// <summary>
    /// With base 5 and body level 2, m_HPFactor is 3 and HP is 15.
    /// </summary>
    public float                HP                  { get { return m_InitialHP * m_HPFactor; } }
    public float                Damage              { get { return m_InitialDamage * m_DamageFactor; } }
    public float                Steering            { get { return m_InitialSteering * m_SteeringFactor; } }
    public float                Speed               { get { return m_InitialSpeed * m_SpeedFactor; } }

    /// <summary>
    /// The setter updates the life bar only on the local boat, which is also the only boat where
    /// InitMine assigns m_BoatUI.
    /// </summary>
    private float               CurrentHP
    {
        get { return m_HP; }
        set
        {
            m_HP = value;
            if (IsLocalyControlled())
            {
                m_BoatUI.UpdateLifeBar(m_HP);
            }
        }
    }
    /// <summary>
    /// BothInit sets this before InitMine assigns m_Client, so at that point the life bar is not
    /// initialized from here.
    /// </summary>
    public float                MaxHP
    {
        get { return m_MaxHP; }
        set
        {
            m_MaxHP = value;
            if (IsLocalyControlled())
            {
                m_BoatUI.InitLifeBar(m_MaxHP);
            }
        }
    }

    /// <summary>
    /// The body level adds whole units to the HP factor, and the new HP takes effect through MaxHP
    /// at the next OnRespawn. That respawn also rebuilds the hull because m_NeedReinitMesh is set,
    /// and the level picks both the hull prefab and the respawn position.
    /// </summary>
    public void UpgradeHPFactor(int _BodyLevel)
    {
        m_HPFactor = 1 + _BodyLevel;
        m_Level = _BodyLevel;
        m_NeedReinitMesh = true;
    }
    /// <summary>
    /// Each sail level adds 10 percent, so level 3 gives 1.3 and Speed 13; the controller reads
    /// Speed every frame, so the change applies at once.
    /// </summary>
    public void UpgradeSpeedFactor(int _SailLevel)
    {
        m_SpeedFactor = 1.0f + (_SailLevel * .1f);
    }
    public void UpgradeSteeringFactor(int _SteeringLevel)
    {
        m_SteeringFactor = 1.0f + (_SteeringLevel * .1f);
    }
    public void UpgradeDamageFactor(int _CannonLevel)
    {
        m_DamageFactor = 1.0f + (_CannonLevel * .1f);
    }

    /// <summary>
    /// Overwrites all four factors with the values carried by a respawn event, replacing any local
    /// Upgrade results.
    /// </summary>
    private void UpdateStatsAfterRespawn(float _BodyFactor, float _SailFactor, float _SteeringFactor, float _DamageFactor)
    {
        m_HPFactor          = _BodyFactor;
        m_SpeedFactor       = _SailFactor;
        m_SteeringFactor    = _SteeringFactor;
        m_DamageFactor      = _DamageFactor;
    }

    /// <summary>
    /// BothInit must run first because it fills m_CanonMaxRange, which sizes the controller's
    /// detection sphere; with canons of range 40 the radius is 41.
    /// </summary>
    public void InitMine(Client _Client, long _PlayerID)
    {
        BothInit("PlayerBoat[" + _PlayerID + "]");

        m_CameraController = GetComponentInChildren<CameraController>();
        m_CameraController.Init();

        m_BoatUI = GetComponentInChildren<BoatUI>();
        m_BoatUI.Init(this);

        float maxRange = m_CanonMaxRange + m_MaxRangeOffset;

        m_Controller = GetComponentInChildren<BoatController>();
        m_Controller.Init(maxRange);

        // Unparenting keeps the water where it is instead of moving it with the boat.
        m_Water.transform.SetParent(null);
        // Assigned last, so the HP setters called in BothInit do not yet treat the boat as local.
        m_Client = _Client;
    }
    public void InitOther(long _PlayerID)
    {
        BothInit("EnemyBoat[" + _PlayerID + "]");

        // Remote boats keep their hull, collider and canons but lose the player behavior object.
        Destroy(m_PlayerBehavior);
    }
    private void BothInit(string _Name)
    {
        this.gameObject.name = _Name;

        // Not delayed here, so canons and anchors are collected at once and the range computed in
        // InitMine is ready.
        InitializeBoatMesh(0, false);

        m_IsAlive = true;
        MaxHP = HP;
        CurrentHP = m_MaxHP;

        m_GameManager = FindObjectOfType<GameManager>();
    }
    /// <summary>
    /// Destroy only takes effect at the end of the frame, so right after RemoveBoatMesh the old
    /// hull is still the anchor's first child. The delayed path waits one frame so that InitCanon
    /// and InitHitAnchor see only the new hull.
    /// </summary>
    private void InitializeBoatMesh(int _BoatIndex, bool _Delayed)
    {
        RemoveBoatMesh();
        GameObject boat = Instantiate(m_Boats[_BoatIndex], m_MeshAnchor.transform);
        UpdatePlayerCollider(boat);

        if (_Delayed)
        {
            StartCoroutine(WaitAndInitializeBoatComponents());
        }
        else
        {
            InitCanon();
            InitHitAnchor();
        }
    }
    private void RemoveBoatMesh()
    {
        foreach (Transform boat in m_MeshAnchor.transform)
        {
            Destroy(boat.gameObject);
        }

        ClearHitAnchor();

        m_Canons.Clear();
        m_HitAnchors.Clear();
    }
    private IEnumerator WaitAndInitializeBoatComponents()
    {
        yield return null;
        InitCanon();
        InitHitAnchor();
    }
    private void InitCanon()
    {
        // Searches everything under the mesh anchor, so any hull not yet destroyed would add its
        // canons too.
        Canon[] canons = m_MeshAnchor.GetComponentsInChildren<Canon>();
        foreach (Canon canon in canons)
        {
            m_Canons.Add(canon);
            canon.Init(this);

            if (canon.MaxRange > m_CanonMaxRange)
            {
                m_CanonMaxRange = canon.MaxRange;
            }
        }
    }
    private void InitHitAnchor()
    {
        // Expects the hull as the mesh anchor's first child, with a child named "[HitAnchor]"
        // whose children are the individual anchors.
        foreach (Transform child in m_MeshAnchor.transform.GetChild(0).Find("[HitAnchor]"))
        {
            m_HitAnchors.Add(child.gameObject);
        }
        // ToList makes a separate list, so removing available anchors leaves m_HitAnchors intact.
        m_AvailableHitAnchors = m_HitAnchors.ToList();
    }
    /// <summary>
    /// Copies the hull prefab's capsule size onto the root collider and removes the prefab's own
    /// collider, leaving one capsule on the root sized for the current hull.
    /// </summary>
    private void UpdatePlayerCollider(GameObject _Boat)
    {
        CapsuleCollider boatCollider    = _Boat.GetComponent<CapsuleCollider>();
        CapsuleCollider myCollider      = GetComponent<CapsuleCollider>();

        myCollider.center = boatCollider.center;
        myCollider.radius = boatCollider.radius;
        myCollider.height = boatCollider.height;

        Destroy(boatCollider);
    }
    /// <summary>
    /// Only the local boat is moved to the isle, and the respawn position depends on m_Level.
    /// </summary>
    public void InitIsle(Isle _Isle, bool _Mine)
    {
        m_Isle = _Isle;

        if (_Mine)
        {
            m_Controller.OnIsleSpawn(_Isle.GetRespawnPosition(m_Level), _Isle.GetRespawnRotation());
        }
    }

    public void SendShoot(Vector3 _Position, Quaternion _Rotation, float _InitialSpeed)
    {
        // Damage is read at firing time, so an upgrade applies from the next shot on.
        m_Client.SendCanonBallData(GetNextUniqueID(), _Position, _Rotation, _InitialSpeed, Damage);
    }
    public void SendRespawn()
    {
        // Hides the overlay shown by DeathUI, then sends the current level and factors so the
        // respawn carries upgrades made while dead.
        m_BoatUI.ActiveOverlay(false, 1);
        m_Client.SendRespawnData(m_Level, m_HPFactor, m_SpeedFactor, m_SteeringFactor, m_DamageFactor);
    }
    public void SendPositionAndRotation(Vector3 _Position, Quaternion _Rotation)
    {
        m_Client.SendPlayerData(_Position, _Rotation);
    }
    public void SendHitReceived(long _OwnerID, long _UniqueHitID, float _Damage)
    {
        m_Client.SendHitData(_OwnerID, _UniqueHitID, _Damage);
    }
    public void SendLootedCrate(long _UniqueCrateID)
    {
        m_Client.SendLootedCrateData(_UniqueCrateID);
    }
    /// <summary>
    /// Destroys the player's isle along with the boat.
    /// </summary>
    public void OnPlayerDisconnect()
    {
        Destroy(m_Isle.gameObject);
        Destroy(this.gameObject);
    }
    /// <summary>
    /// Canonballs are created here from network data; Canon.Shoot only sends the request.
    /// </summary>
    public void OnCanonShoot(long _OwnerID, long _UniqueID, Vector3 _Position, Quaternion _Rotation, float _InitialSpeed, float _Damage)
    {
        GameObject canonball = Instantiate(m_CanonballPrefab);
        canonball.transform.position = _Position;
        canonball.transform.rotation = _Rotation;

        Canonball canonballBehavior = canonball.GetComponent<Canonball>();
        canonballBehavior.Init(_OwnerID, _UniqueID, _InitialSpeed, _Damage);
        m_Canonballs.Add(canonballBehavior);
    }
    public void OnDamageReceived(long _DamageDealerID, float _DamageAmount)
    {
        // Every boat applies damage and fire effects, but only the local boat decides its own
        // death and reports it with an id from the shared counter.
        CurrentHP -= _DamageAmount;
        DoDamageFeedback();

        if (IsLocalyControlled() && CurrentHP <= 0.0f)
        {
            long uniqueDeathID = GetNextUniqueID();

            Debug.Log("[Client] Player is dead with unique id : " + uniqueDeathID);
            m_Client.SendDeathData(uniqueDeathID);
        }
    }
    public void OnCrateLooted(long _CrateID, bool _ByMe)
    {
        m_GameManager.OnCrateLooted(_CrateID);

        if (_ByMe)
        {
            // Each crate looted by this player adds 10 gold.
            AddGold(10);
        }
    }
    public void OnDeath(long _UniqueDeathID)
    {
        // Clearing IsAlive stops BoatController input and makes the local controller skip this
        // boat as a target.
        m_IsAlive = false;

        DeathAnim();
        m_GameManager.OnPlayerDeath(_UniqueDeathID, transform.position);

        if (IsLocalyControlled())
        {
            DeathUI();
        }
    }
    public void OnRespawn(int _Level, float _HpFactor, float _SpeedFactor, float _SteeringFactor, float _DamageFactor)
    {
        m_IsAlive = true;

        UpdateStatsAfterRespawn(_HpFactor, _SpeedFactor, _SteeringFactor, _DamageFactor);

        // The hull is rebuilt after a body upgrade or when the received level differs; it is
        // delayed one frame because of the deferred destroy.
        if (m_NeedReinitMesh || m_Level != _Level)
        {
            m_Level = _Level;
            InitializeBoatMesh(m_Level, true);
        }

        // MaxHP follows the new factors, so a factor of 3 gives 15, and HP is then refilled to it.
        MaxHP = HP;
        CurrentHP = m_MaxHP;
        // Removes leftover fire effects and makes every anchor available again.
        ClearHitAnchor();
        // Stops a sinking still under way, so it does not pull the respawned boat down.
        transform.DOKill();

        // Uses the received level, which can pick a different respawn point than before.
        UpdateLocalPositionAndRotation(m_Isle.GetRespawnPosition(_Level), m_Isle.GetRespawnRotation());
    }
    private void OnTriggerEnter(Collider _Other)
    {
        // Only the owning client reports hits and crate loots, so remote copies of a boat ignore
        // triggers.
        if (!IsLocalyControlled())
        {
            return;
        }

        m_Controller.OnTriggerEnter(_Other);
    }
    public void UpdateLocalPositionAndRotation(Vector3 _Position, Quaternion _Rotation)
    {
        transform.position = _Position;
        transform.rotation = _Rotation;
    }
    public void DestroyCanonball(long _CanonballUniqueID)
    {
        // Matches the id built by GetNextUniqueID, then plays the hit effect.
        Canonball deadBall = m_Canonballs.Find(T => T.UniqueID == _CanonballUniqueID);

        m_Canonballs.Remove(deadBall);
        deadBall.OnDestroyFeedback(true);
    }
    private void AddGold(int _Count)
    {
        m_Gold += _Count;
        m_BoatUI.UpdateGold(m_Gold, true);
    }
    public void RemoveGold(int _Count)
    {
        // No floor is applied, so a count larger than m_Gold makes it negative.
        m_Gold -= _Count;
        m_BoatUI.UpdateGold(m_Gold, false);
    }

    /// <summary>
    /// Appends the counter in nine decimal digits after the network id, e.g. id 42 and counter 7
    /// give 42000000007, so ids sharing a digit prefix still give different results.
    /// </summary>
    private long GetNextUniqueID()
    {
        long result = NetworkID;

        for (int i = 0; i < 9; i++)
        {
            result *= 10;
        }

        result += m_IncrementalUniqueID;
        m_IncrementalUniqueID++;

        return result;
    }
    private void ClearHitAnchor()
    {
        // Fire effects are children of anchors, so destroying each anchor's children removes all
        // of them.
        foreach (GameObject anchor in m_HitAnchors)
        {
            foreach (Transform t in anchor.transform)
            {
                Destroy(t.gameObject);
            }
        }

        m_AvailableHitAnchors = m_HitAnchors.ToList();
    }

    private void DoDamageFeedback()
    {
        // The threshold drops as anchors fill. With max HP 5 and four free anchors it starts at 4,
        // so a hit down to 3.5 adds a fire; the ratio then falls to 0.75 and the threshold to 3.
        // At most one fire is added per hit, and with no anchors the ratio is NaN, the comparison
        // is false and no fire spawns.
        float freeAnchorRatio = (float)m_AvailableHitAnchors.Count / m_HitAnchors.Count;

        if (CurrentHP < m_MaxHP * 0.8f * freeAnchorRatio)
        {
            SpawnFireFeedback();
        }
    }
    private void SpawnFireFeedback()
    {
        if (m_AvailableHitAnchors.Count == 0)
        {
            return;
        }

        // The int Range excludes the upper bound, so any free anchor may be chosen.
        int feedbackIndex = Random.Range(0, m_AvailableHitAnchors.Count);

        // Parented under the anchor so ClearHitAnchor can find and destroy it; removing the index
        // keeps each anchor to one fire.
        Instantiate(m_FirePrefab, m_AvailableHitAnchors[feedbackIndex].transform);
        m_AvailableHitAnchors.RemoveAt(feedbackIndex);
    }

    private void DeathAnim()
    {
        // Sinks to y -8 over 8 seconds while tilting; OnRespawn kills these tweens.
        transform.DOMoveY(-8.0f, 8.0f);

        // Integer Range excludes 2 and yields -1, 0 or 1, so each tilt is -60, 0 or 60 degrees.
        float randomX = 60 * Random.Range(-1, 2);
        float randomZ = 60 * Random.Range(-1, 2);

        Vector3 randomRotation = new Vector3(randomX, 0.0f, randomZ);
        transform.DORotate(randomRotation, 8.0f, RotateMode.Fast);
    }
    private void DeathUI()
    {
        // After 2 seconds the overlay tween from BoatUI plays, and the respawn window opens only
        // once that tween finishes.
        Sequence seq = DOTween.Sequence();
        seq.AppendInterval(2).Append(m_BoatUI.ActiveOverlay(true, 1));
        seq.AppendCallback(() =>
        {
            m_BoatUI.ActiveRespawnWindow();
        });
    }

    private bool IsLocalyControlled()
    {
        // Only InitMine assigns m_Client.
        return m_Client != null;
    }
}
