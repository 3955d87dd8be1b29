// One test a job of shared/JOBS.md, through the start's scenes and the scripts as a user plays them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.Effects;
using Xunit;

/// <summary>
/// Every test here starts from the menu scene with the engine already advanced 3 s by Play's
/// constructor. Tests run one after another because parallelization is disabled, and each ends with
/// the engine quit and any Remote stopped.
/// </summary>
public class JobTests : Play
{
	/// <summary>
	/// Reads the ServerUI's private m_ConnectedPlayers field by reflection. If no ServerUI exists
	/// yet, the call throws, so callers test Find&lt;ServerUI&gt;() first.
	/// </summary>
	private static Text ServerText()
	{
		return Get<Text>( Find<ServerUI>(), "m_ConnectedPlayers" );
	}

	[Fact]
	public void Host_StartsServerAndClient_HidesTheMenu()
	{
		// Taken before the click so the same Text object can be checked after the menu changes.
		Text waiting = Get<Text>( Find<MenuController>(), "m_Text" );
		Click( GameScenes.HostButton );

		// These checks run with no frame in between, so the Host click must hide both buttons and
		// show the waiting text at once.
		Assert.False( GameScenes.HostButton.gameObject.activeSelf );
		Assert.False( GameScenes.JoinButton.gameObject.activeSelf );
		Assert.True( waiting.gameObject.activeSelf );
		// The && short-circuits, so ServerText is only read once a ServerUI exists. Until polls
		// this for up to 10 s of 1/60 s frames.
		Assert.True( Until( () => Find<ServerUI>() && ServerText() && ServerText().text == "Player connected : 1" ) );
	}

	[Fact]
	public void Join_WithNoServer_WaitsWithDots_ThenBringsTheMenuBack()
	{
		Text waiting = Get<Text>( Find<MenuController>(), "m_Text" );
		// The starting text is kept so the growth by one dot can be compared exactly.
		string text = waiting.text;
		Click( GameScenes.JoinButton );
		Assert.NotNull( Find<Client>() );

		// Frames starts its clock at half a step, so 0.35 s runs 21 frames, and the text must have
		// gained exactly one dot by then.
		Frames( 0.35f );
		Assert.Equal( text + ".", waiting.text );
		// No Remote or server exists, so after 6 more seconds the Client object must be gone and
		// the menu restored.
		Frames( 6.0f );
		Assert.Null( Find<Client>() );
		Assert.True( GameScenes.HostButton.gameObject.activeSelf && GameScenes.JoinButton.gameObject.activeSelf );
		Assert.False( waiting.gameObject.activeSelf );
	}

	[Fact]
	public void EnterTheGame_SpawnsTheBoatAtItsIsle()
	{
		BoatCharacter player = Host();
		// One extra frame after Host so the scene's first-frame setup has run before the checks.
		Frame();

		Assert.NotNull( Find<GameManager>() );
		// The local boat's name carries the client's connect id in brackets.
		Assert.Equal( "PlayerBoat[" + Find<Client>().GetPlayerConnectID() + "]", player.name );
		// The isle must lie 300 units from the origin, compared to 3 decimals.
		Assert.Equal( 300.0f, Vector3.Distance( player.Isle.transform.position, Vector3.zero ), 3 );
		Assert.Equal( player.Isle.GetRespawnPosition( 0 ), player.transform.position );
		// The camera must sit at the scene root, not under the boat.
		Assert.Null( Find<Camera>().transform.parent );
		LifeBar bar = Get<LifeBar>( player.UI, "m_LifeBar" );
		// Both sliders start at the full 5, so the red bar has nothing to trail yet.
		Assert.Equal( 5.0f, Get<Slider>( bar, "m_CurrentLife" ).value );
		Assert.Equal( 5.0f, Get<Slider>( bar, "m_RedLife" ).value );
		Assert.Equal( ": 0", Get<Text>( player.UI, "m_GoldText" ).text );
		// The boat's steering child carries a sphere collider whose radius must read exactly 41.
		Assert.Equal( 41.0f, player.GetComponentInChildren<BoatController>().GetComponent<SphereCollider>().radius );
	}

	[Fact]
	public void ServerRelay_CountsPlayers_AndRelaysTheirPackets()
	{
		BoatCharacter player = Host();
		// Join creates a Remote that sends a discovery request to port 5000 on each Poll while it
		// has no peer, then connects to the first responder.
		Remote remote = Join();

		// The host's own client plus the Remote makes two.
		Assert.True( Until( () => ServerText().text == "Player connected : 2" ) );
		// The Remote stores a copy of every subscribed packet it receives, so All<T> returns the
		// full history in arrival order.
		Assert.True( Until( () => remote.All<PlayerDataPacket>().Any() && remote.All<IsleDataPacket>().Any() ) );
		PlayerData data = remote.All<PlayerDataPacket>().Last().PlayerData;
		Assert.Equal( Find<Client>().GetPlayerConnectID(), data.ID );
		// The relayed PlayerData must carry the host boat's actual position.
		Assert.Equal( player.transform.position.x, data.Position[ 0 ] );
		Assert.Equal( player.Isle.transform.position.z, remote.All<IsleDataPacket>().Last().IsleData.Position[ 2 ] );

		// The remote announces a canonball with unique id 77 at the origin, with a fourth argument
		// of 0 and a damage of 1.
		remote.Send( new CanonballDataPacket { CanonballData = new CanonballData( remote.Id, 77, new Vector3( 0, 0, 0 ), Quaternion.identity, 0.0f, 1.0f ) } );
		Assert.True( Until( () => remote.All<CanonballDataPacket>().Any() ) );
		// Single throws unless exactly one canonball packet came back, and it must be the one with
		// id 77.
		Assert.Equal( 77, remote.All<CanonballDataPacket>().Single().CanonballData.UniqueID );
		// The host scene spawns a Canonball named after the owning player's id.
		Assert.Equal( remote.Id.ToString(), Find<Canonball>().name );
	}

	[Fact]
	public void SeeOtherPlayers_SpawnsMovesAndPointsAtThem()
	{
		BoatCharacter player = Host();
		Join();
		// 200 units along x from the player, far enough that the test expects it off screen.
		Vector3 offScreen = player.transform.position + new Vector3( 200.0f, 0.0f, 0.0f );
		// RemoteBoat also places the remote's isle at (0, 0, -300) and waits until the client has
		// both the boat and its isle.
		BoatCharacter enemy = RemoteBoat( offScreen );

		Assert.Equal( "EnemyBoat[" + m_Remote.Id + "]", enemy.name );
		Assert.Equal( offScreen, enemy.transform.position );
		Assert.Equal( new Vector3( 0.0f, 0.0f, -300.0f ), enemy.Isle.transform.position );
		// The UI keeps one arrow per enemy boat, keyed by the boat itself.
		RectTransform arrow = Get<Dictionary<BoatCharacter, RectTransform>>( player.UI, "m_EnemyArrow" )[ enemy ];
		// The arrow's visibility is only checked after a frame has run with the enemy in place.
		Frame();
		Assert.True( arrow.gameObject.activeSelf );

		Vector3 inView = player.transform.position + new Vector3( 0.0f, 0.0f, 10.0f );
		// Moves the enemy 10 units ahead of the player along z, which the test expects to be in
		// view.
		m_Remote.Send( new PlayerDataPacket { PlayerData = new PlayerData( m_Remote.Id, inView, Quaternion.identity ) } );
		// Exact equality is awaited, so the received position must end up applied as sent.
		Assert.True( Until( () => enemy.transform.position == inView ) );
		Frame();
		Assert.False( arrow.gameObject.activeSelf );
	}

	[Fact]
	public void Sail_SwipeMovesTheBoat_CameraAndWaterFollow()
	{
		BoatCharacter player = Host();
		Remote remote = Join();
		// An idle half second, then the count of received player packets is recorded.
		Vector3 start = player.transform.position;
		Frames( 0.5f );
		int sent = remote.All<PlayerDataPacket>().Count;
		Frames( 0.5f );
		// Another half second without input must bring no new player packets, so an unmoving boat
		// sends none.
		Assert.Equal( sent, remote.All<PlayerDataPacket>().Count );

		// A swipe of 400 px toward the boat's right.
		Vector3 right = player.transform.rotation * new Vector3( 1.0f, 0.0f, 0.0f );
		// Heading measured from +z toward +x. For right = (1, 0, 0) it is π/2.
		float heading = Mathf.Atan2( right.x, right.z );
		Touch( 960.0f, 540.0f, TouchPhase.Began );
		Frame();
		// World x maps to screen x and world z to screen y. With heading π/2, the finger moves
		// from (960, 540) to (1360, 540).
		Touch( 960.0f + 400.0f * (float)System.Math.Sin( heading ), 540.0f + 400.0f * (float)System.Math.Cos( heading ), TouchPhase.Moved );
		// The touch stays in the Moved phase for 3 s of frames.
		Frames( 3.0f );

		Assert.True( Vector3.Distance( start, player.transform.position ) > 3.0f );
		// After 3 s the bow must have turned toward the swipe, with more than 0.2 of the forward
		// vector along the original right.
		Assert.True( Vector3.Dot( player.transform.forward, right ) > 0.2f );
		// The on-screen direction arrow is as long as the 400 px swipe.
		Assert.Equal( 400.0f, Get<RectTransform>( player.UI, "m_DirectionArrow" ).sizeDelta.y, 2 );
		Vector3 boat = player.transform.position;
		// The camera must sit 100 up and 50 behind the boat in z, within 0.5.
		Assert.True( Vector3.Distance( new Vector3( boat.x, 100.0f, boat.z - 50.0f ), Find<Camera>().transform.position ) < 0.5f );
		Transform water = Get<GameObject>( player, "m_Water" ).transform;
		// The water tracks the boat's x and z but keeps its own height.
		Assert.True( Vector3.Distance( new Vector3( boat.x, water.position.y, boat.z ), water.position ) < 0.5f );
		// The latest position sent to the network must converge to within 1 unit of the boat.
		Assert.True( Until( () => Vector3.Distance( player.transform.position, Sent( remote ) ) < 1.0f ) );
	}

	/// <summary>
	/// Returns the most recent PlayerData position the Remote received. Last throws if none has
	/// arrived.
	/// </summary>
	private static Vector3 Sent( Remote _Remote )
	{
		float[] position = _Remote.All<PlayerDataPacket>().Last().PlayerData.Position;
		return new Vector3( position[ 0 ], position[ 1 ], position[ 2 ] );
	}

	[Fact]
	public void Fire_AtAnEnemyBesideTheBoat_BallFliesThenGoes()
	{
		BoatCharacter player = Host();
		Join();
		// Places the enemy 20 units to the boat's left in its own frame; the test sends no fire
		// command.
		RemoteBoat( player.transform.position + player.transform.rotation * new Vector3( -20.0f, 0.0f, 0.0f ) );

		// The host must fire on its own: the Remote receives a canonball packet and a Canonball
		// exists in the scene.
		Assert.True( Until( () => m_Remote.All<CanonballDataPacket>().Any() && Find<Canonball>() ) );
		CanonballData shot = m_Remote.All<CanonballDataPacket>().First().CanonballData;
		Assert.Equal( Find<Client>().GetPlayerConnectID(), shot.OwnerID );
		Assert.Equal( 1.0f, shot.Damage );
		Canonball ball = Find<Canonball>();
		// The distance is taken before a frame, so the next check shows the ball moving toward the
		// enemy.
		float distance = Vector3.Distance( ball.transform.position, Enemy( m_Remote.Id ).transform.position );
		Frame();
		Assert.True( Vector3.Distance( ball.transform.position, Enemy( m_Remote.Id ).transform.position ) < distance );
		Frames( 2.1f );
		// Unity's == reports a destroyed object as null while the C# reference is still set, so
		// the test compares with == rather than Assert.Null.
		Assert.True( ball == null );
	}

	[Fact]
	public void TakeHits_OneHitLowersHPAndLightsAFire()
	{
		BoatCharacter player = Host();
		Join();
		// Shoot puts a remote canonball with a fourth argument of 0 right at the boat: damage 2,
		// unique id 5. HP goes from 5 to 3.
		Shoot( player, 2.0f, 5 );

		Assert.True( Until( () => m_Remote.All<DamageDataPacket>().Any() && Get<float>( player, "m_HP" ) == 3.0f ) );
		// Extra frames so a second damage packet, if any, would have arrived before Single checks
		// for one.
		Frames( 0.5f );
		DamageDataPacket hit = m_Remote.All<DamageDataPacket>().Single();
		// The damage packet names the dealer, the receiver, the ball's unique id and the amount.
		Assert.Equal( ( m_Remote.Id, Find<Client>().GetPlayerConnectID(), 5L, 2.0f ), ( hit.DamageDealerID, hit.DamageReceiverID, hit.DamageUniqueID, hit.DamageAmount ) );
		Assert.Null( Find<Canonball>() );
		// The hit effect instance is found by its clone name.
		Assert.Contains( UnityEngine.Object.FindObjectsOfType<ParticleSystemMultiplier>(), e => e.name == "HitFx(Clone)" );
		// Exactly one fire child in total across all hit anchors.
		Assert.Equal( 1, Get<List<GameObject>>( player, "m_HitAnchors" ).Sum( a => a.transform.childCount ) );
		LifeBar bar = Get<LifeBar>( player.UI, "m_LifeBar" );
		Assert.Equal( 3.0f, Get<Slider>( bar, "m_CurrentLife" ).value );
		// The current life drops at once, while the red bar still shows 5.
		Assert.Equal( 5.0f, Get<Slider>( bar, "m_RedLife" ).value );
		Frames( 2.5f );
		// After 2.5 s the red bar has caught up to the current 3.
		Assert.Equal( 3.0f, Get<Slider>( bar, "m_RedLife" ).value );
	}

	[Fact]
	public void Sink_TheBoatGoesDown_CrateDrops_RespawnCountsDown()
	{
		BoatCharacter player = Host();
		Join();
		Vector3 position = player.transform.position;
		// Damage 5 against the starting 5 HP sinks the boat in one hit.
		Shoot( player, 5.0f, 1 );

		Assert.True( Until( () => !player.IsAlive && m_Remote.All<DeathDataPacket>().Any() ) );
		Assert.Equal( Find<Client>().GetPlayerConnectID(), m_Remote.All<DeathDataPacket>().Single().PlayerID );
		// The dropped crate shares the sinking boat's x.
		Assert.Equal( position.x, Find<Crate>().transform.position.x );
		Image overlay = Get<Transform>( player.UI, "m_Overlay" ).GetComponent<Image>();
		RespawnWindow window = Get<RespawnWindow>( player.UI, "m_RespawnWindow" );
		Button restart = Get<Button>( window, "m_RespawnButton" );
		// The respawn window may take up to 4 s to appear.
		Assert.True( Until( () => window.gameObject.activeSelf, 4.0f ) );
		Assert.Equal( 1.0f, overlay.color.a );
		Assert.False( restart.interactable );
		// The countdown starts at 5, and the button stays disabled until it ends.
		Assert.Equal( "Restart available in 5...", Get<Text>( window, "m_Description" ).text );
		// Within 6 more seconds the countdown ends and the restart button becomes interactable.
		Assert.True( Until( () => restart.interactable, 6.0f ) );
		Assert.Equal( "Restart available", Get<Text>( window, "m_Description" ).text );
		Frames( 1.0f );
		// One second later the wreck must rest exactly at y = -8.
		Assert.Equal( -8.0f, player.transform.position.y );
		int[] tilts = { -60, 0, 60 };
		// The wreck's rotation must equal one of the nine x and z tilt combinations of -60, 0 and
		// 60 degrees.
		Assert.Contains( tilts.SelectMany( x => tilts.Select( z => Quaternion.Euler( x, 0, z ) ) ), r => r == player.transform.rotation );
	}

	[Fact]
	public void Loot_ACrateOnce_GivesTenGold()
	{
		BoatCharacter player = Host();
		Join();
		// Loot puts the remote's boat 3 units behind the player and sends one death per crate,
		// with death id Id * 100 + i. It waits for 10 gold per crate.
		Loot( player, 1 );
		Frames( 0.5f );

		Assert.Equal( 10, player.Gold );
		Assert.Equal( ": 10", Get<Text>( player.UI, "m_GoldText" ).text );
		Assert.Equal( Find<Client>().GetPlayerConnectID(), m_Remote.All<LootedCrateDataPacket>().Single().PlayerID );
		// The crate is gone once looted, and Single shows a single loot packet went out.
		Assert.Null( Find<Crate>() );
	}

	[Fact]
	public void Upgrade_BuysWithGold_ShakesWhenShort_ClosesBack()
	{
		BoatCharacter player = Host();
		// Two crates give 20 gold before the sink opens the upgrade window.
		UpgradeWindow upgrade = OpenUpgrades( player, 2 );
		RespawnWindow respawn = Get<RespawnWindow>( player.UI, "m_RespawnWindow" );
		// Waits out the window slide before checking positions.
		Frames( 1.1f );

		Assert.True( upgrade.gameObject.activeSelf );
		Assert.Equal( 0.0f, upgrade.transform.localPosition.x );
		// The respawn window has slid off to x = 2320 while the upgrade window sits at 0.
		Assert.Equal( 2320.0f, respawn.transform.localPosition.x );
		Text gold = Get<Text>( player.UI, "m_GoldText" );
		Assert.Equal( 1.0f, gold.color.a );

		StatPanel body = Get<StatPanel>( upgrade, "m_BodyPanel" );
		Click( body, "m_UpgradeButton" );
		// The first body level costs 10, so 20 gold becomes 10, and the next level shows a cost of
		// 30.
		Assert.Equal( ( 10, "Body lv.1", "30" ), ( player.Gold, Get<Text>( body, "m_Title" ).text, Get<Text>( body, "m_CostText" ).text ) );
		Vector3 panel = gold.transform.parent.position;
		// With 10 gold against a cost of 30 the purchase fails. The gold text turns red and its
		// parent panel shakes.
		Click( body, "m_UpgradeButton" );
		Frames( 1.0f );
		Assert.Equal( 10, player.Gold );
		Assert.True( gold.color.r > 0.9f && gold.color.g < 0.1f );
		Assert.NotEqual( panel, gold.transform.parent.position );
		Frames( 1.1f );
		// After a further 1.1 s the panel is back where it started.
		Assert.Equal( panel, gold.transform.parent.position );

		Click( upgrade.transform.Find( "Close" ).GetComponent<Button>() );
		Frames( 1.1f );
		Assert.False( upgrade.gameObject.activeSelf );
		// Closing slides the respawn window back to x = 0.
		Assert.Equal( 0.0f, respawn.transform.localPosition.x );
	}

	[Fact]
	public void Respawn_RestoresHPHullAndPlace_WithTheUpgrades()
	{
		BoatCharacter player = Host();
		UpgradeWindow upgrade = OpenUpgrades( player, 2 );
		RespawnWindow respawn = Get<RespawnWindow>( player.UI, "m_RespawnWindow" );
		// The body level costs 10 of the 20 gold, leaving enough for the sail level.
		Click( Get<StatPanel>( upgrade, "m_BodyPanel" ), "m_UpgradeButton" );
		Click( Get<StatPanel>( upgrade, "m_SailPanel" ), "m_UpgradeButton" );
		Click( respawn, "m_RespawnButton" );

		Assert.True( Until( () => player.IsAlive ) );
		Frames( 1.1f );
		RespawnDataPacket packet = m_Remote.All<RespawnDataPacket>().Single();
		// The respawn packet carries level 1, HP factor 2 and speed factor 1.1.
		Assert.Equal( ( 1, 2.0f, 1.1f ), ( packet.Level, packet.HPFactor, packet.SpeedFactor ) );
		// Full HP after respawn is 10, and the life bar's maximum follows it.
		Assert.Equal( 10.0f, Get<float>( player, "m_HP" ) );
		Assert.Equal( 10.0f, Get<Slider>( Get<LifeBar>( player.UI, "m_LifeBar" ), "m_CurrentLife" ).maxValue );
		// The speed must read 11 after the sail upgrade, compared to 4 decimals.
		Assert.Equal( 11.0f, player.Speed, 4 );
		// The first child under the mesh anchor is now the level-1 hull.
		Assert.Equal( "Hull1(Clone)", Get<GameObject>( player, "m_MeshAnchor" ).transform.GetChild( 0 ).name );
		Assert.Equal( 0, Get<List<GameObject>>( player, "m_HitAnchors" ).Sum( a => a.transform.childCount ) );
		Assert.False( respawn.gameObject.activeSelf );
		Assert.Equal( 0.0f, Get<Transform>( player.UI, "m_Overlay" ).GetComponent<Image>().color.a );
		// The spawn point is the isle's respawn position 1; only x and z are compared.
		Vector3 spawn = player.Isle.GetRespawnPosition( 1 );
		Assert.Equal( spawn.x, player.transform.position.x, 3 );
		Assert.Equal( spawn.z, player.transform.position.z, 3 );

		// Another player back within the 8 s of its sinking (its death came late) floats upright at its isle.
		BoatCharacter enemy = Enemy( m_Remote.Id );
		m_Remote.Send( new DeathDataPacket { PlayerID = m_Remote.Id, UniqueDeathID = 1 } );
		Frames( 1.0f );
		// The remote respawns only 1 s after its death, well inside the 8 s.
		m_Remote.Send( new RespawnDataPacket { PlayerID = m_Remote.Id, HPFactor = 1.0f, SpeedFactor = 1.0f, SteeringFactor = 1.0f, DamageFactor = 1.0f } );
		Frames( 8.0f );
		// After 8 s the enemy must sit exactly at its isle's respawn position 0 and rotation.
		Assert.Equal( ( enemy.Isle.GetRespawnPosition( 0 ), enemy.Isle.GetRespawnRotation() ), ( enemy.transform.position, enemy.transform.rotation ) );
	}

	[Fact]
	public void Leave_OthersDropTheBoat_AndALostServerBringsTheMenu()
	{
		Host();
		Join();
		RemoteBoat( Vector3.zero );
		// This client's connection drops: back at the menu, it finds the server again and meets the others anew.
		object connection = Get<object>( Get<LiteNetLib.NetManager>( Find<Client>(), "m_NetClient" ), "m_Manager" );
		connection.GetType().GetMethod( "DisconnectAll", System.Type.EmptyTypes ).Invoke( connection, null );
		Assert.True( Until( () => Find<MenuController>() ) );
		// The client finds the server again and gets a new local boat.
		Assert.True( Until( () => Get<BoatCharacter>( Find<Client>(), "m_Player" ) ) );
		BoatCharacter player = Get<BoatCharacter>( Find<Client>(), "m_Player" );
		// The remote is announced anew, since the reconnected client had dropped it.
		BoatCharacter enemy = RemoteBoat( player.transform.position + new Vector3( 200.0f, 0.0f, 0.0f ) );
		Isle isle = enemy.Isle;
		RectTransform arrow = Get<Dictionary<BoatCharacter, RectTransform>>( player.UI, "m_EnemyArrow" )[ enemy ];
		m_Remote.Send( new PlayerConnectionInfoPacket { PlayerID = m_Remote.Id } );
		m_Remote.Stop();
		// Cleared so that Frame stops polling it and Dispose does not stop it again.
		m_Remote = null;

		Assert.True( Until( () => enemy == null ) );
		// The enemy's isle and arrow are destroyed with it.
		Assert.True( isle == null && arrow == null );
		Assert.Equal( "Player connected : 1", ServerText().text );

		UnityEngine.Object.Destroy( Find<Server>().gameObject );
		// Destroying the server must return the game to the menu and remove the GameManager.
		Assert.True( Until( () => Find<MenuController>() && !Find<GameManager>() ) );
	}

	[Fact]
	public void Effects_ScaleOnce_CratesBob_WaterScrolls()
	{
		BoatCharacter player = Host();
		// The hit effect prefab is read from the canonball prefab's private field.
		GameObject hitFx = Get<GameObject>( Get<GameObject>( player, "m_CanonballPrefab" ).GetComponent<Canonball>(), "m_HitFx" );
		ParticleSystem particles = UnityEngine.Object.Instantiate( hitFx ).GetComponentInChildren<ParticleSystem>();
		Frame();
		Frame();
		// The values are read only after two frames have run.
		Assert.Equal( ( 2.0f, 2.0f, 1.5f ), ( particles.main.startSizeMultiplier, particles.main.startSpeedMultiplier, particles.main.startLifetimeMultiplier ) );

		// A death with id -1 at the origin drops a crate.
		Find<GameManager>().OnPlayerDeath( -1, Vector3.zero );
		Transform crate = Find<Crate>().transform;
		List<float> heights = new List<float>();
		// Sixty frames give one second of crate heights.
		for( int i = 0; i < 60; i++ )
		{
			Frame();
			heights.Add( crate.position.y );
		}
		// The crate must dip just below -0.1 but not below -0.11, and end more than 0.1 above its
		// lowest point.
		Assert.True( heights.Min() < -0.1f && heights.Min() > -0.11f && heights.Last() > heights.Min() + 0.1f );

		Material water = Get<GameObject>( player, "m_Water" ).GetComponent<Renderer>().sharedMaterial;
		// Expected offset is WaveSpeed scaled by time / 20 times _WaveScale. Mathf.Repeat wraps
		// its x into [0, 1) before the 4-decimal comparison.
		Vector4 offset = water.GetVector( "WaveSpeed" ) * ( Time.time / 20 * water.GetFloat( "_WaveScale" ) );
		Assert.Equal( Mathf.Repeat( offset.x, 1 ), water.GetVector( "_WaveOffset" ).x, 4 );
	}

	[Fact]
	public void MultiKeyDictionary_GrowsOnRead_AndAnswersForPairs()
	{
		MultiKeyDictionary<string, int, bool> dictionary = new MultiKeyDictionary<string, int, bool>();
		// Reading a missing key yields an empty inner map, and afterwards the outer key counts as
		// present.
		Assert.Empty( dictionary[ "a" ] );
		Assert.True( dictionary.ContainsKey( "a" ) );
		dictionary[ "a" ][ 1 ] = true;
		// The pair check needs both the outer key and the inner key.
		Assert.True( dictionary.ContainsKey( "a", 1 ) );
		Assert.False( dictionary.ContainsKey( "a", 2 ) );
		Assert.False( dictionary.ContainsKey( "b", 1 ) );
	}
}
