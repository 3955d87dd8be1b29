// Stand-in for LiteNetLib 0.7's API (the members Server.cs and Client.cs call), handing on to the real
// LiteNetLib 2.1.5 package for the work: UDP, connecting, reliable delivery and unconnected messages.
extern alias LNL;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using LiteNetLib.Utils;
using Real = LNL::LiteNetLib;

namespace LiteNetLib
{
	public interface INetEventListener
	{
		void OnPeerConnected( NetPeer _Peer );
		void OnPeerDisconnected( NetPeer _Peer, DisconnectInfo _DisconnectInfo );
		void OnNetworkError( NetEndPoint _EndPoint, int _SocketErrorCode );
		void OnNetworkReceive( NetPeer _Peer, NetDataReader _Reader );
		void OnNetworkReceiveUnconnected( NetEndPoint _RemoteEndPoint, NetDataReader _Reader, UnconnectedMessageType _MessageType );
		void OnNetworkLatencyUpdate( NetPeer _Peer, int _Latency );
	}

	public enum SendOptions
	{
		ReliableUnordered,
		ReliableOrdered
	}

	public enum ConnectionState
	{
		Connected = (int)Real.ConnectionState.Connected
	}

	// The first byte of a discovery message tells which it is.
	public enum UnconnectedMessageType
	{
		DiscoveryRequest,
		DiscoveryResponse
	}

	// In the order of 2.1.5's.
	public enum DisconnectReason
	{
		ConnectionFailed,
		Timeout,
		HostUnreachable,
		NetworkUnreachable,
		RemoteConnectionClose,
		DisconnectPeerCalled,
		ConnectionRejected,
		InvalidProtocol,
		UnknownHost,
		Reconnect,
		PeerToPeerConnection,
		PeerNotFound
	}

	public struct DisconnectInfo
	{
		public DisconnectReason Reason;
	}

	public class NetEndPoint
	{
		internal readonly IPEndPoint m_EndPoint;

		internal NetEndPoint( IPEndPoint _EndPoint )
		{
			m_EndPoint = new IPEndPoint( _EndPoint.Address, _EndPoint.Port );
		}

		public override string ToString()
		{
			return m_EndPoint.ToString();
		}
	}

	public class NetPeer
	{
		private readonly Real.NetPeer m_Peer;

		internal NetPeer( Real.NetPeer _Peer, long _ConnectId )
		{
			m_Peer = _Peer;
			ConnectId = _ConnectId;
		}

		// Picked by the client and sent in its connection request, so both ends share it.
		public long ConnectId { get; private set; }
		public NetEndPoint EndPoint { get { return new NetEndPoint( m_Peer ); } }
		public ConnectionState ConnectionState { get { return (ConnectionState)m_Peer.ConnectionState; } }

		public void Send( byte[] _Data, SendOptions _Options )
		{
			m_Peer.Send( _Data, Enum.Parse<Real.DeliveryMethod>( _Options.ToString() ) );
		}
	}

	public class NetManager
	{
		private readonly Real.NetManager m_Manager;
		private readonly INetEventListener m_Listener;
		private readonly int m_MaxConnections;
		private readonly string m_Key;
		private readonly Dictionary<Real.NetPeer, NetPeer> m_Peers = new Dictionary<Real.NetPeer, NetPeer>();

		public NetManager( INetEventListener _Listener, string _Key ) : this( _Listener, 1, _Key )
		{
		}

		public NetManager( INetEventListener _Listener, int _MaxConnections, string _Key )
		{
			m_Listener = _Listener;
			m_MaxConnections = _MaxConnections;
			m_Key = _Key;

			Real.EventBasedNetListener events = new Real.EventBasedNetListener();
			events.ConnectionRequestEvent += OnConnectionRequest;
			events.PeerConnectedEvent += p => m_Listener.OnPeerConnected( m_Peers[ p ] );
			events.PeerDisconnectedEvent += OnPeerDisconnected;
			events.NetworkErrorEvent += ( e, error ) => m_Listener.OnNetworkError( new NetEndPoint( e ), (int)error );
			events.NetworkReceiveEvent += ( p, r, channel, method ) => m_Listener.OnNetworkReceive( m_Peers[ p ], new NetDataReader( new Real.Utils.NetDataReader( r.GetRemainingBytes() ) ) );
			events.NetworkReceiveUnconnectedEvent += OnNetworkReceiveUnconnected;
			events.NetworkLatencyUpdateEvent += ( p, latency ) => m_Listener.OnNetworkLatencyUpdate( m_Peers[ p ], latency );
			m_Manager = new Real.NetManager( events ) { UnconnectedMessagesEnabled = true, AutoRecycle = true, IPv6Enabled = false };
		}

		public int UpdateTime { get { return m_Manager.UpdateTime; } set { m_Manager.UpdateTime = value; } }
		public bool DiscoveryEnabled { get; set; }
		public int PeersCount { get { return m_Peers.Count; } }

		public void Start()
		{
			m_Manager.Start();
		}

		public void Start( int _Port )
		{
			m_Manager.Start( _Port );
		}

		public void Stop()
		{
			m_Manager.Stop();
			m_Peers.Clear();
		}

		// Events reach the listener here, on the caller's thread.
		public void PollEvents()
		{
			m_Manager.PollEvents();
		}

		public NetPeer GetFirstPeer()
		{
			Real.NetPeer peer = m_Manager.FirstPeer;
			return ( peer == null ) ? null : m_Peers.GetValueOrDefault( peer );
		}

		/// <summary>
		/// LiteNetLib 0.7's Connect returns the new peer; this one returns nothing, and the peer is
		/// reached through GetFirstPeer.
		/// </summary>
		public void Connect( NetEndPoint _Target )
		{
			long connectId = System.Random.Shared.Next( 1, int.MaxValue );
			Real.Utils.NetDataWriter request = new Real.Utils.NetDataWriter();
			request.Put( m_Key );
			request.Put( connectId );
			Real.NetPeer peer = m_Manager.Connect( _Target.m_EndPoint, request );
			if( peer != null && !m_Peers.ContainsKey( peer ) )
			{
				m_Peers[ peer ] = new NetPeer( peer, connectId );
			}
		}

		// Discovery asks this machine only: the request goes to 127.0.0.1 at the port, never to a broadcast.
		public void SendDiscoveryRequest( byte[] _Data, int _Port )
		{
			SendUnconnected( UnconnectedMessageType.DiscoveryRequest, _Data, new IPEndPoint( IPAddress.Loopback, _Port ) );
		}

		public void SendDiscoveryResponse( byte[] _Data, NetEndPoint _RemoteEndPoint )
		{
			SendUnconnected( UnconnectedMessageType.DiscoveryResponse, _Data, _RemoteEndPoint.m_EndPoint );
		}

		private void SendUnconnected( UnconnectedMessageType _Type, byte[] _Data, IPEndPoint _Target )
		{
			m_Manager.SendUnconnectedMessage( new[] { (byte)_Type }.Concat( _Data ).ToArray(), _Target );
		}

		private void OnNetworkReceiveUnconnected( IPEndPoint _RemoteEndPoint, Real.NetPacketReader _Reader, Real.UnconnectedMessageType _MessageType )
		{
			UnconnectedMessageType type = (UnconnectedMessageType)_Reader.GetByte();
			if( type == UnconnectedMessageType.DiscoveryResponse || DiscoveryEnabled )
			{
				m_Listener.OnNetworkReceiveUnconnected( new NetEndPoint( _RemoteEndPoint ), new NetDataReader( new Real.Utils.NetDataReader( _Reader.GetRemainingBytes() ) ), type );
			}
		}

		// The request holds the key and the client's ConnectId.
		private void OnConnectionRequest( Real.ConnectionRequest _Request )
		{
			string key = _Request.Data.GetString();
			long connectId = _Request.Data.GetLong();
			if( key != m_Key || m_Manager.ConnectedPeersCount >= m_MaxConnections )
			{
				_Request.Reject();
				return;
			}
			Real.NetPeer peer = _Request.Accept();
			m_Peers[ peer ] = new NetPeer( peer, connectId );
		}

		private void OnPeerDisconnected( Real.NetPeer _Peer, Real.DisconnectInfo _Info )
		{
			NetPeer peer = m_Peers.GetValueOrDefault( _Peer );
			m_Peers.Remove( _Peer );
			if( peer != null )
			{
				m_Listener.OnPeerDisconnected( peer, new DisconnectInfo { Reason = (DisconnectReason)_Info.Reason } );
			}
		}
	}
}
