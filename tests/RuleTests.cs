// The rules the jobs rest on: the cannons' arc and cool-down, the swipe and the double tap, the upgrade
// costs and caps, the unique ids, and the fires lit as HP falls.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// These tests reach the game's rules directly through its public methods, reflection on private
/// fields, and scripted touches.
/// </summary>
public class RuleTests : Play
{
	[Fact]
	public void Canon_AimsWithin20DegreesAnd40_FiresOncePer3Seconds()
	{
		BoatCharacter player = Host();
		Join();
		Canon canon = player.Canons.First( c => c.IsLeft );
		Transform muzzle = Get<Transform>( canon, "m_ShootAnchor" );
		GameObject target = new GameObject( "Target" );
		// The arc cases: ±19 degrees is inside and ±21 outside at distance 30. At angle 0,
		// distance 39 is inside and 41 outside.
		foreach( (float angle, float distance, bool inside) in new[] { ( 19.0f, 30.0f, true ), ( -19.0f, 30.0f, true ), ( 21.0f, 30.0f, false ), ( -21.0f, 30.0f, false ), ( 0.0f, 39.0f, true ), ( 0.0f, 41.0f, false ) } )
		{
			// The target is placed from the muzzle, turned about the up axis from the cannon's
			// forward.
			target.transform.position = muzzle.position + Quaternion.AngleAxis( angle, Vector3.up ) * canon.transform.forward * distance;
			Assert.Equal( inside, canon.IsInArea( target ) );
		}

		target.transform.position = muzzle.position + canon.transform.forward * 30.0f;
		// The target is a bare GameObject and the remote has no boat, so only these direct Shoot
		// calls produce packets.
		canon.Shoot( target );
		Frames( 2.9f );
		canon.Shoot( target );
		Frames( 0.2f );
		canon.Shoot( target );
		Frames( 0.5f );
		// Shots at 0 s, 2.9 s and about 3.1 s: the second falls inside the cool-down, so exactly
		// two packets arrive.
		Assert.True( Until( () => m_Remote.All<CanonballDataPacket>().Count == 2 ) );
	}

	[Fact]
	public void Swipe_SpeedClampsAt800_DoubleTapLocksFullSpeed_NextTapReleases()
	{
		BoatCharacter player = Host();
		BoatController controller = player.GetComponentInChildren<BoatController>();
		Touch( 960.0f, 100.0f, TouchPhase.Began );
		Frame();
		// A 1600 px swipe, twice the clamp, must read back as 800.
		Touch( 960.0f, 1700.0f, TouchPhase.Moved );
		Frames( 5.0f );
		Assert.Equal( 800.0f, controller.GetCurrentClampedSwipeMagnitude(), 2 );
		// At the clamp, the controller's per-frame speed equals player.Speed × deltaTime, to one
		// decimal.
		Assert.Equal( 1.0f, Get<float>( controller, "m_Speed" ) / ( player.Speed * Time.deltaTime ), 1 );
		Touch( 960.0f, 1700.0f, TouchPhase.Ended );
		Frames( 1.0f );
		Assert.Equal( 0.0f, controller.GetCurrentClampedSwipeMagnitude() );

		// Two taps at one spot: after the first nothing is locked, and after the second the move
		// is locked.
		foreach( bool locked in new[] { false, true } )
		{
			Touch( 1460.0f, 540.0f, TouchPhase.Began );
			Frame();
			Touch( 1460.0f, 540.0f, TouchPhase.Ended );
			Frames( 0.2f );
			Assert.Equal( locked, controller.MoveLocked );
		}
		// While locked, full magnitude holds with no finger down.
		Assert.Equal( 800.0f, controller.GetCurrentClampedSwipeMagnitude(), 2 );
		Frames( 0.5f );
		Touch( 960.0f, 540.0f, TouchPhase.Began );
		Frame();
		// A new touch releases the lock and records that it had been locked.
		Assert.True( controller.WasMoveLocked && !controller.MoveLocked );
		Touch( 960.0f, 540.0f, TouchPhase.Ended );
		Frame();
		Assert.Equal( 0.0f, controller.GetCurrentClampedSwipeMagnitude() );
	}

	[Fact]
	public void Upgrades_CostMore_AreCappedByBody_ShowMaxLevel()
	{
		BoatCharacter player = Host();
		// Thirty crates give 300 gold.
		UpgradeWindow window = OpenUpgrades( player, 30 );
		StatPanel body = Get<StatPanel>( window, "m_BodyPanel" );
		StatPanel sail = Get<StatPanel>( window, "m_SailPanel" );

		// Sail costs 1 to 5 over five levels. The sixth click finds the button disabled, so Click
		// does nothing.
		for( int i = 0; i < 6; i++ )
		{
			Click( sail, "m_UpgradeButton" );
		}
		Assert.Equal( 300 - ( 1 + 2 + 3 + 4 + 5 ), player.Gold );
		// At its cap the panel shows Max level, disables the button and hides the cost.
		Assert.Equal( ( "Sail lv.5", "Max level", false, false ), ( Get<Text>( sail, "m_Title" ).text, Get<Text>( sail, "m_UpgradeText" ).text,
			Get<Button>( sail, "m_UpgradeButton" ).interactable, Get<Text>( sail, "m_CostText" ).gameObject.activeSelf ) );

		Click( body, "m_UpgradeButton" );
		// One body level, costing 10, lifts the sail cap, and the next sail level costs 7.
		Assert.Equal( ( "Upgrade", true, "7" ), ( Get<Text>( sail, "m_UpgradeText" ).text, Get<Button>( sail, "m_UpgradeButton" ).interactable, Get<Text>( sail, "m_CostText" ).text ) );
		for( int i = 0; i < 3; i++ )
		{
			Click( body, "m_UpgradeButton" );
		}
		// Body levels 1 to 4 cost 10, 30, 50 and 100, so 285 − 190 leaves 95.
		Assert.Equal( 285 - ( 10 + 30 + 50 + 100 ), player.Gold );
		Assert.Equal( ( "Body lv.4", "Max level" ), ( Get<Text>( body, "m_Title" ).text, Get<Text>( body, "m_UpgradeText" ).text ) );
	}

	[Fact]
	public void UniqueIDs_StayApart_ForPlayerIDsSharingADigitPrefix()
	{
		BoatCharacter player = Host();
		LiteNetLib.NetPeer peer = Get<LiteNetLib.NetManager>( Find<Client>(), "m_NetClient" ).GetFirstPeer();
		long id = peer.ConnectId;
		MethodInfo next = typeof( BoatCharacter ).GetMethod( "GetNextUniqueID", BindingFlags.Instance | BindingFlags.NonPublic );

		// Player 1's 24th shot and player 12's 4th.
		long Shot( long _PlayerID, int _Counter )
		{
			// Overwrites the peer's ConnectId and the boat's counter by reflection, then calls the
			// private GetNextUniqueID.
			typeof( LiteNetLib.NetPeer ).GetProperty( "ConnectId" ).SetValue( peer, _PlayerID );
			typeof( BoatCharacter ).GetField( "m_IncrementalUniqueID", BindingFlags.Instance | BindingFlags.NonPublic ).SetValue( player, _Counter );
			return (long)next.Invoke( player, null );
		}
		// Joining the digits of player and shot number would give 124 for both, so the two ids
		// must differ.
		long[] shots = { Shot( 1, 23 ), Shot( 12, 3 ) };
		// Restores the real connect id for the rest of the run.
		typeof( LiteNetLib.NetPeer ).GetProperty( "ConnectId" ).SetValue( peer, id );
		Assert.NotEqual( shots[ 0 ], shots[ 1 ] );
	}

	[Fact]
	public void Fires_LightOneByOne_AsHPFallsPastEachStep()
	{
		BoatCharacter player = Host();
		List<GameObject> anchors = Get<List<GameObject>>( player, "m_HitAnchors" );
		List<int> fires = new List<int>();
		for( int hp = 4; hp > 0; hp-- )
		{
			// Each direct call takes 1 HP with dealer id 0, from 5 down to 1.
			player.OnDamageReceived( 0, 1.0f );
			fires.Add( anchors.Sum( a => a.transform.childCount ) );
		}

		// The first hit lights no fire, and each later hit lights one more.
		Assert.Equal( new[] { 0, 1, 2, 3 }, fires );
	}
}
