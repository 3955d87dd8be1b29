/*
 * Client side of a LiteNetLib game session. Start registers the packet types and starts a
 * NetManager; Update polls it and keeps sending discovery requests until a peer is connected, and
 * the first discovery response triggers Connect. Once connected, it hooks sceneLoaded and loads
 * scene 1, where OnSceneLoaded finds the GameManager, spawns the local boat and sends its boat and
 * isle poses. Incoming packets are dispatched by the serializer to handlers that find boats in
 * m_OtherPlayers by connection id, while the Send methods stamp the local ConnectId on outgoing
 * packets. Losing the connection clears the remote boats and returns to scene 0.
 */
using System.Collections.Generic;
using UnityEngine;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine.SceneManagement;

public class Client : MonoBehaviour, INetEventListener
{
    /// <summary>
    /// Prefab instantiated by SpawnBoat for every boat, local or remote.
    /// </summary>
    [SerializeField]
    private GameObject m_Boat;

    /// <summary>
    /// Assigned only in OnSceneLoaded, so handlers that use it need scene 1 to have loaded.
    /// </summary>
    private GameManager m_GameManager;

    //Network
    private NetManager m_NetClient;
    private NetSerializer m_NetSerializer;

    //Players
    private BoatCharacter m_Player;
    /// <summary>
    /// Remote boats keyed by the ConnectId carried in their packets; the local boat is held in
    /// m_Player and never stored here.
    /// </summary>
    private Dictionary<long, BoatCharacter> m_OtherPlayers = new Dictionary<long, BoatCharacter>();

    /// <summary>
    /// Connect is only called while PeersCount is 0, so the first peer is the server; the code
    /// treats null as not connected.
    /// </summary>
    private NetPeer Peer
    {
        get { return m_NetClient.GetFirstPeer(); }
    }

    #region unity
    void Start()
    {
        // Keeps this object and its NetManager alive across the loads of scene 1 and scene 0.
        DontDestroyOnLoad(this);

        // Registration precedes starting the manager, so the serializer exists before the first
        // PollEvents can deliver data.
        RegisterCustomPacket();

        // The name is passed to NetManager's constructor as its connection key.
        ConnectToServer("TestServer");
    }

    
    void Update()
    {
        // Nothing to poll until ConnectToServer has created the manager.
        if(m_NetClient == null)
            return;

        // Listener callbacks are raised from this call, so every handler below runs inside Update
        // on the main thread.
        m_NetClient.PollEvents();

        // Repeats every frame while unconnected, broadcasting a one-byte discovery request to port
        // 5000.
        if (Peer == null || Peer.ConnectionState != ConnectionState.Connected)
            m_NetClient.SendDiscoveryRequest(new byte[] {1}, 5000);
    }
    #endregion

    #region networking

    /// <summary>
    /// Custom types are registered before the packets that contain them. SubscribeReusable reuses
    /// one packet instance per type, so handlers must not keep packet references.
    /// </summary>
    private void RegisterCustomPacket()
    {
        m_NetSerializer = new NetSerializer();
        m_NetSerializer.RegisterCustomType(PlayerData.Serialize, PlayerData.Deserialize);
        m_NetSerializer.RegisterCustomType(IsleData.Serialize, IsleData.Deserialize);
        m_NetSerializer.RegisterCustomType(CanonballData.Serialize, CanonballData.Deserialize);
        m_NetSerializer.SubscribeReusable<PlayerDataPacket, NetPeer>(OnPlayerDataPacketReceived);
        m_NetSerializer.SubscribeReusable<IsleDataPacket, NetPeer>(OnIsleDataPacketReceived);
        m_NetSerializer.SubscribeReusable<CanonballDataPacket, NetPeer>(OnCanonballDataPacketReceived);
        m_NetSerializer.SubscribeReusable<PlayerConnectionInfoPacket, NetPeer>(OnPlayerConnectionInfoPacketReceived);
        m_NetSerializer.SubscribeReusable<DamageDataPacket, NetPeer>(OnDamageDataPacketReceived);
        m_NetSerializer.SubscribeReusable<DeathDataPacket, NetPeer>(OnDeathDataPacketReceived);
        m_NetSerializer.SubscribeReusable<RespawnDataPacket, NetPeer>(OnRespawnDataPacketReceived);
        m_NetSerializer.SubscribeReusable<LootedCrateDataPacket, NetPeer>(OnLootedCrateDataPacketReceived);
    }

    /// <summary>
    /// Requires a connected peer, because Peer is null otherwise.
    /// </summary>
    public long GetPlayerConnectID()
    {
        return Peer.ConnectId;
    }
    #endregion

    #region scene management

    private void GoToScene(int _SceneIndex)
    {
        SceneManager.LoadScene(_SceneIndex);
    }

    /// <summary>
    /// Only the load of build index 1 spawns anything; the return to scene 0 is ignored here.
    /// </summary>
    private void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        if (scene.buildIndex != 1)
            return;

        // Has to come before SpawnPlayer, which calls m_GameManager.OnPlayerConnect.
        m_GameManager = FindObjectOfType<GameManager>();

        SpawnPlayer();
    }
    #endregion

    /// <summary>
    /// Sends the leave notice and stops the manager when this object is destroyed.
    /// </summary>
    private void OnDestroy()
    {
        OnDisconnect();
    }

    #region network events

    public void OnNetworkError(NetEndPoint endPoint, int socketErrorCode)
    {
        Debug.Log("[CLIENT] We received error " + socketErrorCode);
        Debug.LogError("Error here, does it mean we lost the connection ?");
    }

    public void OnNetworkReceiveUnconnected(NetEndPoint remoteEndPoint, NetDataReader reader, UnconnectedMessageType messageType)
    {
        // The PeersCount check means only a response received while there is no peer starts a
        // connection; later responses are ignored while a peer exists, even one still connecting.
        if (messageType == UnconnectedMessageType.DiscoveryResponse && m_NetClient.PeersCount == 0)
        {
            Debug.Log("[CLIENT] Received discovery response. Connecting to: " + remoteEndPoint);
            m_NetClient.Connect(remoteEndPoint);
        }
    }

    public void OnPeerConnected(NetPeer _Peer)
    {
        Debug.Log("[CLIENT] We connected to " + _Peer.EndPoint);
        // Subscribed on each connection rather than in Start; the unsubscribe in OnConnectionLost
        // keeps one subscription per connection.
        SceneManager.sceneLoaded += OnSceneLoaded;
        GoToScene(1);
    }

    public void OnPeerDisconnected(NetPeer peer, DisconnectInfo disconnectInfo)
    {
        Debug.Log("[CLIENT] We disconnected because " + disconnectInfo.Reason);
        OnConnectionLost();
    }

    private void OnConnectionLost()
    {
        SceneManager.sceneLoaded -= OnSceneLoaded;
        // Their boats go with the game scene; they are spawned anew after a reconnection.
        m_OtherPlayers.Clear();
        GoToScene(0);
    }

    public void OnNetworkLatencyUpdate(NetPeer peer, int latency)
    {
    }
    
    /// <summary>
    /// One datagram can hold several packets; ReadAllPackets hands each one to its subscribed
    /// handler along with the peer.
    /// </summary>
    public void OnNetworkReceive(NetPeer peer, NetDataReader reader)
    {
        m_NetSerializer.ReadAllPackets(reader, peer);
    }
    #endregion

    #region Packets Reader

    /// <summary>
    /// A Connected notice makes this client resend its own boat and isle data. Otherwise the named
    /// player is removed in turn from the dictionary, from the local UI's enemy arrows, and then
    /// through the boat's own disconnect handling. An unknown id throws KeyNotFoundException.
    /// </summary>
    private void OnPlayerConnectionInfoPacketReceived(PlayerConnectionInfoPacket _ConnectionInfoPacket, NetPeer _Peer)
    {
        if (_ConnectionInfoPacket.Connected)
            SendNecessaryDataToServer();
        else
        {
            BoatCharacter player = m_OtherPlayers[_ConnectionInfoPacket.PlayerID];
            m_OtherPlayers.Remove(_ConnectionInfoPacket.PlayerID);
            m_Player.UI.RemoveEnemyArrow(player);
            player.OnPlayerDisconnect();
        }
    }

    /// <summary>
    /// An id not seen before gets a boat first, because SpawnBoat adds remote ids to m_OtherPlayers
    /// and so makes the indexer below succeed.
    /// </summary>
    private void OnPlayerDataPacketReceived(PlayerDataPacket _PlayerPacket, NetPeer _Peer)
    {
        long playerID = _PlayerPacket.PlayerData.ID;
        if(!m_OtherPlayers.ContainsKey(playerID))
            SpawnBoat(playerID);

        float[] positionArray = _PlayerPacket.PlayerData.Position;
        Vector3 position = new Vector3(positionArray[0], positionArray[1],positionArray[2]);

        float[] rotationArray = _PlayerPacket.PlayerData.Rotation;
        Quaternion rotation = new Quaternion(rotationArray[0], rotationArray[1], rotationArray[2], rotationArray[3]);
        
        m_OtherPlayers[playerID].UpdateLocalPositionAndRotation(position, rotation);
    }

    /// <summary>
    /// The isle is matched to its boat by OwnerID, so that player's data packet must arrive first.
    /// SendNecessaryDataToServer sends player then isle, both ReliableOrdered.
    /// </summary>
    private void OnIsleDataPacketReceived(IsleDataPacket _IslePacket, NetPeer _Peer)
    {
        long isleID = _IslePacket.IsleData.OwnerID;
        Vector3 position = new Vector3(_IslePacket.IsleData.Position[0], _IslePacket.IsleData.Position[1], _IslePacket.IsleData.Position[2]);
        Quaternion rotation = new Quaternion();
        rotation.x = _IslePacket.IsleData.Rotation[0];
        rotation.y = _IslePacket.IsleData.Rotation[1];
        rotation.z = _IslePacket.IsleData.Rotation[2];
        rotation.w = _IslePacket.IsleData.Rotation[3];
        
        m_GameManager.OnOtherPlayerConnect(m_OtherPlayers[isleID], position, rotation);
    }
    
    /// <summary>
    /// Each received shot is handed to the local boat together with the shooter's id.
    /// </summary>
    private void OnCanonballDataPacketReceived(CanonballDataPacket _CanonballPacket, NetPeer _Peer)
    {
        long ownerID = _CanonballPacket.CanonballData.OwnerID;
        long uniqueID = _CanonballPacket.CanonballData.UniqueID;

        Vector3 position = new Vector3(_CanonballPacket.CanonballData.Position[0], _CanonballPacket.CanonballData.Position[1], _CanonballPacket.CanonballData.Position[2]);
        Quaternion rotation = new Quaternion();
        rotation.x = _CanonballPacket.CanonballData.Rotation[0];
        rotation.y = _CanonballPacket.CanonballData.Rotation[1];
        rotation.z = _CanonballPacket.CanonballData.Rotation[2];
        rotation.w = _CanonballPacket.CanonballData.Rotation[3];

        float initialSpeed = _CanonballPacket.CanonballData.InitialSpeed;
        float damage = _CanonballPacket.CanonballData.Damage;

        m_Player.OnCanonShoot(ownerID, uniqueID, position, rotation, initialSpeed, damage);
    }
    
    /// <summary>
    /// The hit boat can be local or remote; after it takes the damage, the local boat removes the
    /// ball by its unique id.
    /// </summary>
    private void OnDamageDataPacketReceived(DamageDataPacket _DamagePacket, NetPeer _Peer)
    {
        long damageReceiverID = _DamagePacket.DamageReceiverID;
        long damageDealerID = _DamagePacket.DamageDealerID;
        long damageUniqueID = _DamagePacket.DamageUniqueID;
        float damageAmount = _DamagePacket.DamageAmount;
        BoatCharacter playerReceivingDamage;

        // A receiver id equal to this client's ConnectId means the local boat was hit.
        if (damageReceiverID == GetPlayerConnectID())
            playerReceivingDamage = m_Player;
        else
            playerReceivingDamage = m_OtherPlayers[damageReceiverID];

        playerReceivingDamage.OnDamageReceived(damageDealerID, damageAmount);
        // Destroy canonball
        m_Player.DestroyCanonball(damageUniqueID);
    }

    private void OnDeathDataPacketReceived(DeathDataPacket _DeathPacket, NetPeer _Peer)
    {
        long playerID = _DeathPacket.PlayerID;
        long uniqueDeathID = _DeathPacket.UniqueDeathID;

        // Same local-or-remote choice as for damage; a remote id missing from the dictionary
        // throws.
        if (playerID == GetPlayerConnectID())
            m_Player.OnDeath(uniqueDeathID);
        else
            m_OtherPlayers[playerID].OnDeath(uniqueDeathID);
    }

    private void OnRespawnDataPacketReceived(RespawnDataPacket _RespawnPacket, NetPeer _Peer)
    {
        long playerID = _RespawnPacket.PlayerID;
        BoatCharacter player;

        if (playerID == GetPlayerConnectID())
            player = m_Player;
        else
            player = m_OtherPlayers[playerID];

        int level = _RespawnPacket.Level;
        float HPFactor = _RespawnPacket.HPFactor;
        float SpeedFactor = _RespawnPacket.SpeedFactor;
        float SteeringFactor = _RespawnPacket.SteeringFactor;
        float DamageFactor = _RespawnPacket.DamageFactor;

        // The four factors and the level are passed through unchanged to the boat.
        player.OnRespawn(level, HPFactor, SpeedFactor, SteeringFactor, DamageFactor);
    }

    /// <summary>
    /// Crate removal always goes through the local boat; the flag is true only when this client did
    /// the looting.
    /// </summary>
    private void OnLootedCrateDataPacketReceived(LootedCrateDataPacket _CratePacket, NetPeer _Peer)
    {
        long crateID = _CratePacket.UniqueID;
        long playerID = _CratePacket.PlayerID;

        m_Player.OnCrateLooted(crateID, playerID == GetPlayerConnectID());
    }

    #endregion

    #region server calls

    /// <summary>
    /// ReliableOrdered keeps player and isle packets in send order, which the isle handler on
    /// receivers depends on.
    /// </summary>
    public void SendPlayerData(Vector3 _Position, Quaternion _Rotation)
    {
        PlayerDataPacket packet = new PlayerDataPacket();
        packet.PlayerData = new PlayerData(GetPlayerConnectID(), _Position, _Rotation);

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableOrdered);
    }

    public void SendIsleData(Vector3 _Position, Quaternion _Rotation)
    {
        IsleDataPacket packet = new IsleDataPacket();
        packet.IsleData = new IsleData(GetPlayerConnectID(), _Position, _Rotation);

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableOrdered);
    }

    public void SendCanonBallData(long _UniqueID, Vector3 _Position, Quaternion _Rotation, float _InitialSpeed, float _Damage)
    {
        CanonballDataPacket packet = new CanonballDataPacket();
        packet.CanonballData = new CanonballData(GetPlayerConnectID(), _UniqueID, _Position, _Rotation, _InitialSpeed, _Damage);

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableOrdered);
    }

    /// <summary>
    /// The receiver field is this client's id, so a hit is reported by the boat that was hit,
    /// naming the dealer.
    /// </summary>
    public void SendHitData(long _DamageDealerID, long _UniqueHitID, float _DamageAmount)
    {
        DamageDataPacket packet = new DamageDataPacket();
        packet.DamageDealerID = _DamageDealerID;
        packet.DamageReceiverID = GetPlayerConnectID();
        packet.DamageUniqueID = _UniqueHitID;
        packet.DamageAmount = _DamageAmount;

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableOrdered);
    }

    public void SendLootedCrateData(long _UniqueID)
    {
        LootedCrateDataPacket packet = new LootedCrateDataPacket();
        packet.UniqueID = _UniqueID;
        packet.PlayerID = GetPlayerConnectID();

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableOrdered);
    }

    /// <summary>
    /// Death and respawn go ReliableUnordered: they are delivered, but not ordered relative to each
    /// other.
    /// </summary>
    public void SendDeathData(long _UniqueDeathID)
    {
        DeathDataPacket packet = new DeathDataPacket();
        packet.PlayerID = GetPlayerConnectID();
        packet.UniqueDeathID = _UniqueDeathID;

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableUnordered);
    }

    public void SendRespawnData(int _Level, float _HPFactor, float _SpeedFactor, float _SteeringFactor, float _DamageFactor)
    {
        RespawnDataPacket packet = new RespawnDataPacket();
        packet.PlayerID = GetPlayerConnectID();
        packet.Level = _Level;
        packet.HPFactor = _HPFactor;
        packet.SpeedFactor = _SpeedFactor;
        packet.SteeringFactor = _SteeringFactor;
        packet.DamageFactor = _DamageFactor;

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableUnordered);
    }

    /// <summary>
    /// Player data goes before isle data so that receivers create the boat before attaching its
    /// isle.
    /// </summary>
    private void SendNecessaryDataToServer()
    {
        SendPlayerData(m_Player.transform.position, m_Player.transform.rotation);
        SendIsleData(m_Player.Isle.transform.position, m_Player.Isle.transform.rotation);
    }
    #endregion

    #region connection
    /// <summary>
    /// Skipped when no peer exists. Only PlayerID is set, so Connected stays false and the notice
    /// reads as a leave; the manager is stopped after queuing it.
    /// </summary>
    private void OnDisconnect()
    {
        if(Peer == null)
            return;

        PlayerConnectionInfoPacket packet = new PlayerConnectionInfoPacket();
        packet.PlayerID = GetPlayerConnectID();

        Peer.Send(m_NetSerializer.Serialize(packet), SendOptions.ReliableUnordered);

        m_NetClient.Stop();
    }

    /// <summary>
    /// UpdateTime sets the manager's logic interval to 15 ms; Start opens the socket so discovery
    /// can begin in Update.
    /// </summary>
    public void ConnectToServer(string _ServerName)
    {
        m_NetClient = new NetManager(this, _ServerName);
        m_NetClient.UpdateTime = 15;
        m_NetClient.Start();
    }

    /// <summary>
    /// Order matters: a free spawn point is taken for the isle, SpawnBoat runs the InitMine branch
    /// because the id is this client's own, the isle is attached as the local one, and then the
    /// poses are sent.
    /// </summary>
    private void SpawnPlayer()
    {
        Isle isle = m_GameManager.OnPlayerConnect();

        m_Player = SpawnBoat(Peer.ConnectId);
        m_Player.InitIsle(isle, true);
    
        SendNecessaryDataToServer();
    }

    /// <summary>
    /// The local id is never added to the dictionary. A remote id is added, initialized, and given
    /// an enemy arrow on the local boat's UI, so m_Player must exist before any remote boat is
    /// spawned.
    /// </summary>
    private BoatCharacter SpawnBoat(long _PeerID)
    {
        GameObject boat = GameObject.Instantiate(m_Boat);
        BoatCharacter player = boat.GetComponent<BoatCharacter>();

        if(_PeerID == Peer.ConnectId)
            player.InitMine(this, _PeerID);
        else
        {
            m_OtherPlayers.Add(_PeerID, player);
            m_OtherPlayers[_PeerID].InitOther(_PeerID);
            m_Player.UI.AddEnemyArrow(m_OtherPlayers[_PeerID]);
        }

        return player;
    }
    #endregion
}
