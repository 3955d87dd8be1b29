/*
 * Relay server that listens on port 5000 with LiteNetLib, answers discovery requests, keeps the
 * list of connected peers and rebroadcasts each game packet it receives. Network events are
 * dispatched only from Update through PollEvents, so every handler runs on the main thread. Start
 * creates the manager and then calls RegisterCustomPacket, which builds the serializer that
 * OnNetworkReceive uses. Player and isle packets go to every peer except the sender; the other
 * game packets and the connection notices go to every listed peer.
 */
using System;
using System.Collections.Generic;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;

public class Server : MonoBehaviour, INetEventListener
{
	private NetManager m_NetServer;
	private NetSerializer m_NetSerializer;
	private List<NetPeer> m_Players = new List<NetPeer>();
	private ServerUI m_ServerUI;

	[SerializeField] private string m_ServerName = "TestServer";

	void Start ()
	{
		// Keeps the server object alive across scene loads.
		DontDestroyOnLoad( this );
		m_ServerUI = GetComponent< ServerUI >();
		StartServer();
		RegisterCustomPacket();
	}

	void Update ()
	{
		if( m_NetServer == null )
		{
			return;
		}

		m_NetServer.PollEvents();
	}

	void OnDestroy()
	{
		if( m_NetServer != null )
		{
			m_NetServer.Stop();
		}
	}

	public void StartServer()
	{
		// Allows up to 100 connections, keyed by m_ServerName, so clients must present the same
		// key; UpdateTime is the library's internal update interval in milliseconds.
		m_NetServer = new NetManager( this, 100, m_ServerName );
		m_NetServer.UpdateTime = 15;
		m_NetServer.Start( 5000 );
		m_NetServer.DiscoveryEnabled = true;
	}

	public void StopServer()
	{
		m_NetServer.Stop();
	}

	public void OnPeerConnected( NetPeer _Peer )
	{
		Debug.Log( "[SERVER] We have new peer " + _Peer.EndPoint );

		// Existing peers are told about the newcomer before it is added, so the new peer gets no
		// notice about itself.
		OnPlayerConnectionInfo( _Peer.ConnectId, true );

		m_Players.Add(_Peer);
		m_ServerUI.UpdateConnectedPlayers( m_Players.Count );
	}

	/// <summary>
	/// Both disconnect overloads end in OnPlayerLeave, so the peer list and counter update the same
	/// way whichever one the library calls.
	/// </summary>
	public void OnPeerDisconnected( NetPeer _Peer, DisconnectReason _Reason, int _SocketErrorCode )
	{
		Debug.Log( "[SERVER] Peer disconnected " + _Peer.EndPoint );

		OnPlayerLeave( _Peer );
	}

	public void OnPeerDisconnected( NetPeer peer, DisconnectInfo disconnectInfo )
	{
		Debug.Log( "[SERVER] peer disconnected " + peer.EndPoint + ", info: " + disconnectInfo.Reason );

		OnPlayerLeave( peer );
	}

	public void OnNetworkError( NetEndPoint _EndPoint, int _SocketErrorCode )
	{
		Debug.Log( "[SERVER] error " + _SocketErrorCode );
	}

	public void OnNetworkReceiveUnconnected( NetEndPoint _RemoteEndPoint, NetDataReader _Reader, UnconnectedMessageType _MessageType)
	{
		if( _MessageType == UnconnectedMessageType.DiscoveryRequest )
		{
			Debug.Log( "[SERVER] Received discovery request. Send discovery response" );
			// Replies to the requester with a one-byte payload.
			m_NetServer.SendDiscoveryResponse( new byte[] { 1 }, _RemoteEndPoint );
		}
	}

	public void OnNetworkLatencyUpdate( NetPeer _Peer, int _Latency )
	{
	}

	public void OnNetworkReceive( NetPeer _Peer, NetDataReader _Reader )
	{
		// Reads every packet in the datagram and calls the matching subscribed handler with the
		// sending peer.
		m_NetSerializer.ReadAllPackets( _Reader, _Peer );
	}

	private void RegisterCustomPacket()
	{
		m_NetSerializer = new NetSerializer();

		// These nested data types get their own write and read methods so that packets holding
		// them can be serialized.
		m_NetSerializer.RegisterCustomType( PlayerData.Serialize, PlayerData.Deserialize );
		m_NetSerializer.RegisterCustomType( IsleData.Serialize, IsleData.Deserialize );
		m_NetSerializer.RegisterCustomType( CanonballData.Serialize, CanonballData.Deserialize );

		// SubscribeReusable reuses one packet instance per type, so handlers must not keep the
		// packet after returning; each handler here serializes it immediately.
		m_NetSerializer.SubscribeReusable< PlayerDataPacket, NetPeer >( OnPlayerDataPacketReceived );
		m_NetSerializer.SubscribeReusable< IsleDataPacket, NetPeer >( OnIsleDataPacketReceived );
		m_NetSerializer.SubscribeReusable< CanonballDataPacket, NetPeer >( OnCanonBallDataPacketReceived );
		m_NetSerializer.SubscribeReusable< DamageDataPacket, NetPeer >( OnDamageDataPacketReceived );
		m_NetSerializer.SubscribeReusable< DeathDataPacket, NetPeer >( OnDeathDataPacketReceived );
		m_NetSerializer.SubscribeReusable< RespawnDataPacket, NetPeer >( OnRespawnDataPacketReceived );
		m_NetSerializer.SubscribeReusable< LootedCrateDataPacket, NetPeer >( OnLootedCrateDataPacketReceived );
	}

	/// <summary>
	/// Relayed to every other peer, skipping the sender; the packet is re-serialized for each peer
	/// and sent reliably and in order.
	/// </summary>
	private void OnPlayerDataPacketReceived( PlayerDataPacket _PlayerPacket, NetPeer _Peer )
	{
		foreach( NetPeer peer in m_Players )
		{
			if( peer == _Peer )
			{
				continue;
			}

			peer.Send( m_NetSerializer.Serialize( _PlayerPacket ), SendOptions.ReliableOrdered );
		}
	}

	private void OnIsleDataPacketReceived( IsleDataPacket _IslePacket, NetPeer _Peer )
	{
		foreach( NetPeer peer in m_Players )
		{
			if( peer == _Peer )
			{
				continue;
			}

			peer.Send( m_NetSerializer.Serialize( _IslePacket ), SendOptions.ReliableOrdered );
		}
	}

	/// <summary>
	/// Sent back to the sender as well as to everyone else, so all clients, the shooter included,
	/// get the same packet.
	/// </summary>
	private void OnCanonBallDataPacketReceived( CanonballDataPacket _CanonballPacket, NetPeer _Peer )
	{
		foreach( NetPeer peer in m_Players )
		{
			peer.Send( m_NetSerializer.Serialize( _CanonballPacket ), SendOptions.ReliableOrdered );
		}
	}

	private void OnDamageDataPacketReceived( DamageDataPacket _DamagePacket, NetPeer _Peer )
	{
		foreach( NetPeer peer in m_Players )
		{
			peer.Send( m_NetSerializer.Serialize( _DamagePacket ), SendOptions.ReliableOrdered );
		}
	}

	private void OnDeathDataPacketReceived( DeathDataPacket _DeathPacket, NetPeer _Peer )
	{
		foreach( NetPeer peer in m_Players )
		{
			peer.Send( m_NetSerializer.Serialize( _DeathPacket ), SendOptions.ReliableOrdered );
		}
	}

	private void OnRespawnDataPacketReceived( RespawnDataPacket _RespawnPacket, NetPeer _Peer )
	{
		foreach( NetPeer peer in m_Players )
		{
			peer.Send( m_NetSerializer.Serialize( _RespawnPacket ), SendOptions.ReliableOrdered );
		}
	}

	private void OnLootedCrateDataPacketReceived( LootedCrateDataPacket _CratePacket, NetPeer _Peer )
	{
		foreach( NetPeer peer in m_Players )
		{
			peer.Send( m_NetSerializer.Serialize( _CratePacket ), SendOptions.ReliableOrdered );
		}
	}

	/// <summary>
	/// The peer's ConnectId serves as its player ID.
	/// </summary>
	private void OnPlayerConnectionInfo( long _PlayerID, bool _Connected )
	{
		PlayerConnectionInfoPacket packet = new PlayerConnectionInfoPacket();
		packet.PlayerID = _PlayerID;
		packet.Connected = _Connected;

		foreach( NetPeer peer in m_Players )
		{
			peer.Send( m_NetSerializer.Serialize( packet ), SendOptions.ReliableOrdered );
		}
	}


	/// <summary>
	/// The peer is removed before the notice goes out, so only the remaining peers are told it
	/// left, and the counter shows the new total.
	/// </summary>
	private void OnPlayerLeave( NetPeer _Peer )
	{
		m_Players.Remove( _Peer );
		m_ServerUI.UpdateConnectedPlayers( m_Players.Count );

		OnPlayerConnectionInfo( _Peer.ConnectId, false );
	}
}
