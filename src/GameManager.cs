/*
 * Places isles and crates in the game scene. Awake gathers the positions of the isle container's
 * children as spawn points. OnPlayerConnect takes a random spawn point out of that list for the
 * local isle, turns the isle to face the world origin and returns its Isle. OnOtherPlayerConnect
 * instead places a remote isle at the pose received from the network. Crates spawned on a death
 * are kept in a static list under the death id, so OnCrateLooted can find and destroy them.
 */
using System.Collections.Generic;
using UnityEngine;

public class GameManager : MonoBehaviour
{
    [SerializeField]
    private GameObject m_IslePrefab;
    [SerializeField]
    private GameObject m_CratePrefab;

    [SerializeField]
    private GameObject m_IsleContainer;

    private List<Vector3> m_SpawnAvailable = new List<Vector3>();

    private void Awake()
    {
        // Only direct children of the container are enumerated.
        foreach (Transform item in m_IsleContainer.transform)
            m_SpawnAvailable.Add(item.position);
    }

    public Isle OnPlayerConnect()
    {
        Vector3 position = GetAvailableSpawn();
        GameObject isle = GameObject.Instantiate(m_IslePrefab);
        isle.transform.position = position;
        isle.transform.LookAt(Vector3.zero);

        return isle.GetComponent<Isle>();
    }

    public void OnOtherPlayerConnect(BoatCharacter _Player, Vector3 _Position, Quaternion _Rotation)
    {
        GameObject isle = GameObject.Instantiate(m_IslePrefab);
        isle.transform.position = _Position;
        isle.transform.rotation = _Rotation;

        _Player.InitIsle(isle.GetComponent<Isle>(), false);
    }

    private Vector3 GetAvailableSpawn()
    {
        // The int overload excludes the upper bound: with 4 points it returns 0 to 3. With an
        // empty list it returns 0, and the indexer throws ArgumentOutOfRangeException.
        int index = Random.Range(0, m_SpawnAvailable.Count);
        Vector3 position = m_SpawnAvailable[index];
        // Removes the first equal position, so each spawn point is handed out at most once per
        // GameManager.
        m_SpawnAvailable.Remove(position);

        return position;
    }

    public void OnPlayerDeath(long _UniqueDeathID, Vector3 _DeathPosition)
    {
        SpawnCrate(_UniqueDeathID, _DeathPosition);
    }

    private void SpawnCrate(long _UniqueDeathID, Vector3 _DeathPosition)
    {
        GameObject crateObj = GameObject.Instantiate(m_CratePrefab);
        // The int overload gives whole degrees from 0 to 359 on each axis.
        Vector3 rotation = new Vector3(Random.Range(0, 360), Random.Range(0, 360), Random.Range(0, 360));
        crateObj.transform.Rotate(rotation);
        crateObj.transform.position = _DeathPosition;
        Crate crate = crateObj.GetComponent<Crate>();
        crate.Init(_UniqueDeathID);
        m_Crates.Add(crate);
    }

    public void OnCrateLooted(long _CrateID)
    {
        // Find returns null when no crate has that id, and crate.gameObject then throws.
        Crate crate = m_Crates.Find(T => T.UniqueID == _CrateID);
        m_Crates.Remove (crate);
        GameObject.Destroy(crate.gameObject);
    }

    /// <summary>
    /// Static, so the list outlives this GameManager instance and scene reloads.
    /// </summary>
    private static List<Crate> m_Crates = new List<Crate>();
}
