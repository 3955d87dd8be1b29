// What the tests share: the start's scenes loaded in the Unity stand-in, frames of 1/60 s, the menu's
// buttons, and a second player (Remote) speaking the game's packets to the real Server over loopback.
// One engine and port 5000: the tests run one at a time, and each quits the engine after.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using LiteNetLib;
using LiteNetLib.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

public abstract class Play : IDisposable
{
	protected const float Step = 1.0f / 60.0f;
	protected Remote m_Remote;

	protected Play()
	{
		GameScenes.Register();
		SceneManager.LoadScene( 0 );
		// A first frame of some seconds, as a player spends in the menu: the scripts time taps and shots
		// from time 0.
		Engine.Frame( 3.0f );
	}

	public void Dispose()
	{
		Engine.Quit();
		m_Remote?.Stop();
	}

	protected void Frame()
	{
		m_Remote?.Poll();
		Engine.Frame( Step );
		Thread.Sleep( 2 );
	}

	protected void Frames( float _Seconds )
	{
		for( float t = Step * 0.5f; t < _Seconds; t += Step )
		{
			Frame();
		}
	}

	protected bool Until( Func<bool> _Done, float _Seconds = 10.0f )
	{
		for( float t = 0.0f; t < _Seconds && !_Done(); t += Step )
		{
			Frame();
		}
		return _Done();
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	protected static T Get<T>( object _Object, string _Field )
	{
		return (T)_Object.GetType().GetField( _Field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic ).GetValue( _Object );
	}

	protected static void Touch( float _X, float _Y, TouchPhase _Phase )
	{
		Input.SetTouches( new Touch { position = new Vector2( _X, _Y ), phase = _Phase } );
	}

	// A user's click reaches a button only while it is interactable.
	protected static void Click( UnityEngine.UI.Button _Button )
	{
		if( _Button.interactable )
		{
			_Button.onClick.Invoke();
		}
	}

	protected static void Click( object _Owner, string _Field )
	{
		Click( Get<UnityEngine.UI.Button>( _Owner, _Field ) );
	}

	protected static BoatCharacter Enemy( long _ID )
	{
		return Get<Dictionary<long, BoatCharacter>>( Find<Client>(), "m_OtherPlayers" ).GetValueOrDefault( _ID );
	}

	// Clicks Host and waits for this client's boat in the game scene.
	protected BoatCharacter Host()
	{
		Click( GameScenes.HostButton );
		Assert.True( Until( () => Find<Client>() && Get<BoatCharacter>( Find<Client>(), "m_Player" ) ) );
		return Get<BoatCharacter>( Find<Client>(), "m_Player" );
	}

	protected Remote Join()
	{
		m_Remote = new Remote();
		Assert.True( Until( () => m_Remote.Connected ) );
		return m_Remote;
	}

	// The remote's boat at a place, with its isle far off.
	protected BoatCharacter RemoteBoat( Vector3 _Position )
	{
		m_Remote.Send( new PlayerDataPacket { PlayerData = new PlayerData( m_Remote.Id, _Position, Quaternion.identity ) } );
		m_Remote.Send( new IsleDataPacket { IsleData = new IsleData( m_Remote.Id, new Vector3( 0.0f, 0.0f, -300.0f ), Quaternion.identity ) } );
		Assert.True( Until( () => Enemy( m_Remote.Id ) && Enemy( m_Remote.Id ).Isle ) );
		return Enemy( m_Remote.Id );
	}

	// A still canonball of the remote's at the boat.
	protected void Shoot( BoatCharacter _Boat, float _Damage, long _UniqueID )
	{
		m_Remote.Send( new CanonballDataPacket { CanonballData = new CanonballData( m_Remote.Id, _UniqueID, _Boat.transform.position, Quaternion.identity, 0.0f, _Damage ) } );
	}

	// The remote's boat sinks just behind the player, each time dropping a crate the player loots.
	protected void Loot( BoatCharacter _Player, int _Crates )
	{
		int gold = _Player.Gold;
		RemoteBoat( _Player.transform.position + _Player.transform.rotation * new Vector3( 0.0f, 0.0f, -3.0f ) );
		for( int i = 0; i < _Crates; i++ )
		{
			m_Remote.Send( new DeathDataPacket { PlayerID = m_Remote.Id, UniqueDeathID = m_Remote.Id * 100 + i } );
		}
		Assert.True( Until( () => _Player.Gold == gold + 10 * _Crates ) );
	}

	// The player sinks; returns once its respawn window may restart.
	protected RespawnWindow Sink( BoatCharacter _Player )
	{
		Shoot( _Player, 5.0f, 1 );
		RespawnWindow window = Get<RespawnWindow>( _Player.UI, "m_RespawnWindow" );
		Assert.True( Until( () => window.gameObject.activeSelf && Get<UnityEngine.UI.Button>( window, "m_RespawnButton" ).interactable, 12.0f ) );
		return window;
	}

	// Gold from crates, then sunk, then the respawn window's Upgrade clicked.
	protected UpgradeWindow OpenUpgrades( BoatCharacter _Player, int _Crates )
	{
		Join();
		Loot( _Player, _Crates );
		Click( Sink( _Player ), "m_UpgradeButton" );
		return Get<UpgradeWindow>( _Player.UI, "m_UpgradeWindow" );
	}

	public class Remote : INetEventListener
	{
		private static MethodInfo s_Copy = typeof( object ).GetMethod( "MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic );
		private readonly NetManager m_Net;
		private readonly NetSerializer m_Serializer = new NetSerializer();
		public readonly List<object> Received = new List<object>();

		public Remote()
		{
			m_Net = new NetManager( this, "TestServer" );
			m_Net.Start();
			m_Serializer.RegisterCustomType( PlayerData.Serialize, PlayerData.Deserialize );
			m_Serializer.RegisterCustomType( IsleData.Serialize, IsleData.Deserialize );
			m_Serializer.RegisterCustomType( CanonballData.Serialize, CanonballData.Deserialize );
			Subscribe<PlayerDataPacket>();
			Subscribe<IsleDataPacket>();
			Subscribe<CanonballDataPacket>();
			Subscribe<DamageDataPacket>();
			Subscribe<DeathDataPacket>();
			Subscribe<RespawnDataPacket>();
			Subscribe<LootedCrateDataPacket>();
			Subscribe<PlayerConnectionInfoPacket>();
		}

		public bool Connected { get { return m_Net.GetFirstPeer() != null && m_Net.GetFirstPeer().ConnectionState == ConnectionState.Connected; } }
		public long Id { get { return m_Net.GetFirstPeer().ConnectId; } }

		public List<T> All<T>()
		{
			return Received.OfType<T>().ToList();
		}

		private void Subscribe<T>() where T : class, new()
		{
			m_Serializer.SubscribeReusable<T, NetPeer>( ( p, peer ) => Received.Add( s_Copy.Invoke( p, null ) ) );
		}

		public void Send<T>( T _Packet ) where T : class, new()
		{
			m_Net.GetFirstPeer().Send( m_Serializer.Serialize( _Packet ), SendOptions.ReliableOrdered );
		}

		public void Poll()
		{
			m_Net.PollEvents();
			if( m_Net.GetFirstPeer() == null )
			{
				m_Net.SendDiscoveryRequest( new byte[] { 1 }, 5000 );
			}
		}

		public void Stop()
		{
			m_Net.Stop();
		}

		public void OnNetworkReceiveUnconnected( NetEndPoint _EndPoint, NetDataReader _Reader, UnconnectedMessageType _Type )
		{
			if( _Type == UnconnectedMessageType.DiscoveryResponse && m_Net.PeersCount == 0 )
			{
				m_Net.Connect( _EndPoint );
			}
		}

		public void OnNetworkReceive( NetPeer _Peer, NetDataReader _Reader )
		{
			m_Serializer.ReadAllPackets( _Reader, _Peer );
		}

		public void OnPeerConnected( NetPeer _Peer ) { }
		public void OnPeerDisconnected( NetPeer _Peer, DisconnectInfo _Info ) { }
		public void OnNetworkError( NetEndPoint _EndPoint, int _Error ) { }
		public void OnNetworkLatencyUpdate( NetPeer _Peer, int _Latency ) { }
	}
}
