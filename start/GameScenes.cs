// Unity's part that its scene and prefab files hold: builds the menu scene (0), the game scene (1) and the
// prefabs the scripts point at, with the Unity stand-in, setting the scripts' serialized fields as the
// inspector would. Blank objects stand where the art would be.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityStandardAssets.Effects;
using UnityStandardAssets.Water;

public static class GameScenes
{
	// The boat's detection sphere meets boats only, not canonballs or crates.
	public const int DetectionLayer = 8;
	/// <summary>
	/// Boat roots sit on this layer. Register leaves it unignored against DetectionLayer, so a
	/// detection sphere still meets another boat's capsule.
	/// </summary>
	public const int BoatLayer = 9;

	private static GameObject m_ClientPrefab;
	private static GameObject m_ServerPrefab;
	private static GameObject m_IslePrefab;
	private static GameObject m_CratePrefab;

	public static Button HostButton { get; private set; }
	public static Button JoinButton { get; private set; }

	public static void Register()
	{
		// Two detection spheres also ignore each other, so boats meet only as sphere against boat
		// capsule. Physics.Step also skips pairs that share a root, so a sphere never meets its
		// own boat.
		Physics.IgnoreLayerCollision( DetectionLayer, 0 );
		Physics.IgnoreLayerCollision( DetectionLayer, DetectionLayer );
		// Asset gives BuildPrefabs its own pending list and then drops it. The prefabs therefore
		// never go live or get Awake, Start or Update; only copies made from them do.
		Engine.Asset( BuildPrefabs );
		// The builder runs when Engine.LoadScene loads that index. Its objects are collected and
		// made live together after it returns, so every field set here is in place before any
		// Awake.
		SceneManager.Register( 0, BuildMenu );
		SceneManager.Register( 1, BuildGame );
	}

	private static void BuildMenu()
	{
		GameObject menu = Node( "Menu", null, true );
		MenuController controller = menu.AddComponent<MenuController>();
		Text waiting = MakeText( "WaitingText", menu.transform, "Waiting for server" );
		// Hidden at first; the controller reaches it through m_Text.
		waiting.gameObject.SetActive( false );
		// Kept in static properties so Program can invoke onClick as a press would; MakeButton
		// labels each button with its name.
		HostButton = MakeButton( "Host", menu.transform, controller.Host );
		JoinButton = MakeButton( "Join", menu.transform, controller.Join );
		// The names must match MenuController's non-public fields exactly, or GetField gives null
		// and Set throws.
		Set( controller, "m_ClientPrefab", m_ClientPrefab, "m_ServerPrefab", m_ServerPrefab, "m_Host", HostButton, "m_Join", JoinButton, "m_Text", waiting );
	}

	// Eight isle spawns 300 from the centre, so players sail to meet.
	private static void BuildGame()
	{
		GameObject container = Node( "IsleContainer", null );
		for( int i = 0; i < 8; i++ )
		{
			// Spawn i sits 45·i degrees round the y axis: i = 0 gives (300, 0, 0), i = 1 about
			// (212.1, 0, 212.1), and i = 2 gives (0, 0, 300).
			float angle = i * 45.0f * Mathf.Deg2Rad;
			Node( "IsleSpawn" + i, container.transform ).transform.position = new Vector3( 300.0f * (float)Math.Cos( angle ), 0.0f, 300.0f * (float)Math.Sin( angle ) );
		}
		// The prefab fields are read at scene build time, so BuildPrefabs must already have run.
		Add<GameManager>( Node( "GameManager", null ), "m_IslePrefab", m_IslePrefab, "m_CratePrefab", m_CratePrefab, "m_IsleContainer", container );
	}

	private static void BuildPrefabs()
	{
		// A separate root handed to ServerUI as a prefab, not a child of Server.
		GameObject serverUI = Node( "ServerUI", null, true );
		MakeText( "ConnectedPlayers", serverUI.transform, "" );
		m_ServerPrefab = Node( "Server", null );
		m_ServerPrefab.AddComponent<Server>();
		Add<ServerUI>( m_ServerPrefab, "m_UIPrefab", serverUI );

		m_ClientPrefab = Node( "Client", null );
		// The boat is its own prefab root, referenced by Client rather than parented to it.
		Add<Client>( m_ClientPrefab, "m_Boat", BuildBoat() );

		m_IslePrefab = Node( "Isle", null );
		GameObject playerSpawn = Node( "PlayerSpawn", m_IslePrefab.transform );
		// Player spawns begin 30 along the isle's local z. The five level spawns below sit 5 apart
		// from there: Spawn0 at 30 and Spawn4 at 50 from the isle's centre.
		playerSpawn.transform.localPosition = new Vector3( 0.0f, 0.0f, 30.0f );
		for( int level = 0; level < 5; level++ )
		{
			Node( "Spawn" + level, playerSpawn.transform ).transform.localPosition = new Vector3( 0.0f, 0.0f, 5.0f * level );
		}
		Add<Isle>( m_IslePrefab, "m_PlayerSpawn", playerSpawn );

		m_CratePrefab = Node( "Crate", null );
		m_CratePrefab.tag = "Crate";
		m_CratePrefab.AddComponent<SphereCollider>().radius = 2.0f;
		m_CratePrefab.AddComponent<Crate>();
	}

	private static GameObject BuildBoat()
	{
		GameObject boat = Node( "Boat", null );
		boat.tag = "Player";
		// Only the root gets layer 9; the PlayerBehavior child is set to DetectionLayer separately
		// below.
		boat.layer = BoatLayer;
		boat.AddComponent<CapsuleCollider>();
		BoatCharacter character = boat.AddComponent<BoatCharacter>();
		GameObject meshAnchor = Node( "MeshAnchor", boat.transform );

		Material water = new Material();
		water.SetVector( "WaveSpeed", new Vector4( 19.0f, 9.0f, -16.0f, -7.0f ) );
		water.SetFloat( "_WaveScale", 0.063f );
		GameObject waterObject = Node( "Water", boat.transform );
		waterObject.AddComponent<Renderer>().sharedMaterial = water;
		waterObject.AddComponent<WaterBasic>();
		Add<FollowTarget>( waterObject, "m_Target", boat, "m_FollowX", true, "m_FollowZ", true );

		GameObject behavior = Node( "PlayerBehavior", boat.transform );
		behavior.layer = DetectionLayer;
		behavior.AddComponent<SphereCollider>();
		GameObject camera = Node( "Camera", behavior.transform );
		// The camera sits 100 up and 50 behind the behavior object. Its look direction (0, -100,
		// 50) is that offset reversed, so it points at the parent's origin.
		camera.transform.localPosition = new Vector3( 0.0f, 100.0f, -50.0f );
		camera.transform.localRotation = Quaternion.LookRotation( new Vector3( 0.0f, -100.0f, 50.0f ) );
		camera.AddComponent<Camera>();
		camera.AddComponent<CameraController>();
		// BoatController gets the boat's Transform, not its GameObject, and shares the
		// BoatCharacter with BoatUI.
		BoatController controller = Add<BoatController>( behavior, "m_Boat", boat.transform, "m_Character", character );
		Add<BoatUI>( behavior, "m_Character", character, "m_Controller", controller, "m_BoatCanvasPrefab", BuildBoatCanvas(), "m_ArrowPrefab", Node( "Arrow", null, true ) );

		GameObject canonball = Node( "Canonball", null );
		canonball.tag = "Canonball";
		canonball.AddComponent<SphereCollider>();
		Add<Canonball>( canonball, "m_HitFx", Effect( "HitFx", 2.0f ), "m_MissFx", Effect( "MissFx", 1.0f ) );

		// The list index is the hull's level, so m_Boats[2] is Hull(2). Each is a fresh root with
		// its own collider and canons.
		Set( character, "m_Boats", new List<GameObject> { Hull( 0 ), Hull( 1 ), Hull( 2 ), Hull( 3 ), Hull( 4 ) }, "m_Water", waterObject,
			"m_PlayerBehavior", behavior, "m_MeshAnchor", meshAnchor, "m_CanonballPrefab", canonball, "m_FirePrefab", Effect( "Fire", 1.0f ) );
		return boat;
	}

	// A hull for a body level: its collider, four fire spots and cannons facing out of each side.
	private static GameObject Hull( int _Level )
	{
		GameObject hull = Node( "Hull" + _Level, null );
		CapsuleCollider collider = hull.AddComponent<CapsuleCollider>();
		collider.center = new Vector3( 0.0f, 1.0f, 0.0f );
		collider.radius = 2.0f;
		collider.height = 6.0f + _Level;

		GameObject hitAnchor = Node( "[HitAnchor]", hull.transform );
		for( int i = 0; i < 4; i++ )
		{
			// Four spots 2 apart along local z, at -3, -1, 1 and 3, raised 1.
			Node( "FireSpot" + i, hitAnchor.transform ).transform.localPosition = new Vector3( 0.0f, 1.0f, 2.0f * i - 3.0f );
		}
		foreach( string side in new[] { "Left", "Right" } )
		{
			GameObject canons = Node( side + "Canons", hull.transform );
			// Integer division gives _Level / 2 + 1 canons per side: 1 for levels 0 and 1, 2 for
			// levels 2 and 3, and 3 for level 4.
			for( int i = 0; i <= _Level / 2; i++ )
			{
				GameObject canon = Node( "Canon", canons.transform );
				// Left canons sit at x = -2 and right ones at x = 2, spaced 2 apart along z from
				// the hull's origin.
				canon.transform.localPosition = new Vector3( ( side == "Left" ) ? -2.0f : 2.0f, 1.0f, 2.0f * i );
				canon.transform.localRotation = Quaternion.Euler( 0.0f, ( side == "Left" ) ? -90.0f : 90.0f, 0.0f );
				GameObject pivot = Node( "Pivot", canon.transform );
				Node( "Barrel", pivot.transform );
				// The muzzle is 1.5 along the pivot's local z, which the canon's y rotation turns
				// toward its side.
				Node( "Muzzle", pivot.transform ).transform.localPosition = new Vector3( 0.0f, 0.0f, 1.5f );
				canon.AddComponent<Canon>();
			}
		}
		return hull;
	}

	private static GameObject Effect( string _Name, float _Multiplier )
	{
		GameObject effect = Node( _Name, null );
		// Each call makes a new root with one Particles child; the multiplier is its only setting,
		// 2 for hits and 1 for misses and fire.
		effect.AddComponent<ParticleSystemMultiplier>().multiplier = _Multiplier;
		Node( "Particles", effect.transform ).AddComponent<ParticleSystem>();
		return effect;
	}

	private static GameObject BuildBoatCanvas()
	{
		GameObject canvas = Node( "BoatCanvas", null, true );

		GameObject lifeBar = Node( "LifeBar", canvas.transform, true );
		// The component added here is found again with GetComponent<LifeBar> for the canvas field.
		Add<LifeBar>( lifeBar, "m_RedLife", Node( "RedLife", lifeBar.transform, true ).AddComponent<Slider>(), "m_CurrentLife", Node( "CurrentLife", lifeBar.transform, true ).AddComponent<Slider>() );

		RespawnWindow respawn = Window( "RespawnWindow", canvas ).AddComponent<RespawnWindow>();
		// The click handlers are bound to this RespawnWindow's own methods. MakeButton labels each
		// button with its name, so the respawn button reads Restart.
		Set( respawn, "m_Description", MakeText( "Description", respawn.transform, "" ), "m_RespawnButton", MakeButton( "Restart", respawn.transform, respawn.HandleRespawnClick ),
			"m_UpgradeButton", MakeButton( "Upgrade", respawn.transform, respawn.HandleUpgradeClick ) );

		UpgradeWindow upgrade = Window( "UpgradeWindow", canvas ).AddComponent<UpgradeWindow>();
		Set( upgrade, "m_BodyPanel", Panel( "Body", upgrade ), "m_SailPanel", Panel( "Sail", upgrade ), "m_SteeringPanel", Panel( "Steering", upgrade ), "m_CannonPanel", Panel( "Cannon", upgrade ) );
		// Wired to the window but kept in no field.
		MakeButton( "Close", upgrade.transform, upgrade.HandleCloseClick );

		GameObject overlay = Node( "Overlay", canvas.transform, true );
		// Black with alpha 0, fully transparent until its colour is changed.
		overlay.AddComponent<Image>().color = new Color( 0.0f, 0.0f, 0.0f, 0.0f );
		GameObject gold = Node( "GoldPanel", canvas.transform, true );
		MakeText( "Gold", gold.transform, "" );
		Node( "GoldIcon", gold.transform, true ).AddComponent<Image>();
		GameObject arrow = Node( "DirectionArrow", canvas.transform, true );
		( (RectTransform)arrow.transform ).sizeDelta = new Vector2( 100.0f, 0.0f );

		Add<CharacterCanvasComponent>( canvas, "m_Lifebar", lifeBar.GetComponent<LifeBar>(), "m_RespawnWindow", respawn, "m_UpgradeWindow", upgrade,
			"m_EnemyDirContainer", Node( "EnemyDirContainer", canvas.transform, true ).transform, "m_Overlay", overlay.transform, "m_PlayerGoldPanel", gold.transform,
			"m_PlayerDirectionArrow", arrow.transform );
		return canvas;
	}

	private static GameObject Window( string _Name, GameObject _Canvas )
	{
		GameObject window = Node( _Name, _Canvas.transform, true );
		( (RectTransform)window.transform ).sizeDelta = new Vector2( 800.0f, 600.0f );
		// Hidden from the start, with all its children, until a script activates it.
		window.SetActive( false );
		return window;
	}

	private static StatPanel Panel( string _Name, UpgradeWindow _Window )
	{
		StatPanel panel = Node( _Name, _Window.transform, true ).AddComponent<StatPanel>();
		// The button is made first so that its Label text can be passed as m_UpgradeText.
		Button button = MakeButton( "Upgrade", panel.transform, panel.HandleUpgradeClick );
		return Set( panel, "m_Title", MakeText( "Title", panel.transform, "" ), "m_UpgradeBar", Node( "Bar", panel.transform, true ).AddComponent<Scrollbar>(), "m_UpgradeButton", button,
			"m_UpgradeText", button.GetComponentInChildren<Text>(), "m_CostText", MakeText( "Cost", panel.transform, "" ), "m_GoldIcon", Node( "GoldIcon", panel.transform, true ).AddComponent<Image>() );
	}

	private static GameObject Node( string _Name, Transform _Parent, bool _UI = false )
	{
		// UI nodes get a RectTransform at creation, which the RectTransform casts in
		// BuildBoatCanvas and Window rely on.
		GameObject node = _UI ? new GameObject( _Name, typeof( RectTransform ) ) : new GameObject( _Name );
		// false keeps the local position, rotation and scale as they are; a null parent leaves the
		// object a root.
		node.transform.SetParent( _Parent, false );
		return node;
	}

	private static Text MakeText( string _Name, Transform _Parent, string _Text )
	{
		Text text = Node( _Name, _Parent, true ).AddComponent<Text>();
		text.text = _Text;
		return text;
	}

	private static Button MakeButton( string _Name, Transform _Parent, UnityAction _OnClick )
	{
		Button button = Node( _Name, _Parent, true ).AddComponent<Button>();
		button.onClick.AddListener( _OnClick );
		MakeText( "Label", button.transform, _Name );
		return button;
	}

	private static T Add<T>( GameObject _Object, params object[] _Fields ) where T : Component
	{
		// Adds the component and then fills its fields; T is the component type, so the fields are
		// looked up on it.
		return Set( _Object.AddComponent<T>(), _Fields );
	}

	// Sets serialized fields by name, in pairs of name and value.
	private static T Set<T>( T _Component, params object[] _Fields )
	{
		// Fields come in name and value pairs. With an odd count, the last _Fields[ i + 1 ] runs
		// past the end and throws.
		for( int i = 0; i < _Fields.Length; i += 2 )
		{
			// Finds non-public instance fields of T, but not public ones or private ones declared
			// in a base class. A missing or misspelled name gives null here, and SetValue then
			// throws.
			typeof( T ).GetField( (string)_Fields[ i ], System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic ).SetValue( _Component, _Fields[ i + 1 ] );
		}
		return _Component;
	}
}
