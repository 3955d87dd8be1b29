/*
 * Drives the local player's on-screen HUD. Init must run first: it creates the canvas from a
 * prefab, takes the widgets it needs, wires up the respawn and upgrade windows, and fills the life
 * bar. Each frame, Update places the swipe direction arrow and points one arrow at each tracked
 * enemy that is close but off screen. The respawn and upgrade windows slide sideways with DOTween
 * tweens. The gold panel fades in and out through coroutines, and m_HideGoldCoroutine holds the
 * pending fade-out that ShowGold cancels.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BoatUI : MonoBehaviour
{
	[SerializeField] private BoatCharacter m_Character;
	[SerializeField] private BoatController m_Controller;

	[SerializeField] private GameObject m_BoatCanvasPrefab;
	[SerializeField] private GameObject m_ArrowPrefab;

	private Camera m_Camera;

	private LifeBar m_LifeBar;
	private RespawnWindow m_RespawnWindow;
	private UpgradeWindow m_UpgradeWindow;
	private Transform m_EnemyDirContainer;
	private Transform m_Overlay;
	private RectTransform m_DirectionArrow;
	private Text m_GoldText;
	private Image m_GoldIcon;

	/// <summary>
	/// One arrow per tracked enemy boat, created by AddEnemyArrow under the enemy direction
	/// container; keys must be unique, since Dictionary.Add throws on a repeated boat.
	/// </summary>
	private Dictionary< BoatCharacter, RectTransform > m_EnemyArrow = new Dictionary<BoatCharacter, RectTransform>();
	/// <summary>
	/// Enemies farther than this many world units from this object get no arrow.
	/// </summary>
	private float m_EnemyMaxDistance = 500.0f;
	/// <summary>
	/// Pending delayed fade-out started by HideGold; ShowGold stops it so that a panel shown again
	/// is not hidden by an older request.
	/// </summary>
	private Coroutine m_HideGoldCoroutine;

	/// <summary>
	/// Must run before the first Update, since UpdateArrow and UpdateEnemyPosition use the camera
	/// and widgets gathered here; it ends by filling the life bar to MaxHP and showing zero gold,
	/// which fades out two seconds later.
	/// </summary>
	public void Init( BoatCharacter _Character )
	{
		m_Character = _Character;

		m_Camera = FindObjectOfType< Camera >();

		GameObject boatCanvasInstance = Instantiate( m_BoatCanvasPrefab );
		CharacterCanvasComponent canvasComponent = boatCanvasInstance.GetComponent< CharacterCanvasComponent >();

		m_LifeBar = canvasComponent.Lifebar;
		m_RespawnWindow = canvasComponent.RespawnWindow;
		m_UpgradeWindow = canvasComponent.UpgradeWindow;

		m_DirectionArrow = canvasComponent.PlayerDirectionArrow;
		m_EnemyDirContainer = canvasComponent.EnemyDirContainer;
		m_Overlay = canvasComponent.Overlay;
		m_GoldText = canvasComponent.PlayerGoldPanel.GetComponentInChildren<Text>();
		m_GoldIcon = canvasComponent.PlayerGoldPanel.GetComponentInChildren<Image>();

		m_UpgradeWindow.Init( this, m_Character );

		m_RespawnWindow.Init( m_Character, this );

		InitLifeBar( m_Character.MaxHP );
		UpdateGold( 0 );
	}

	public void InitLifeBar( float _MaxHP )
	{
		m_LifeBar.Init( _MaxHP );
	}

	void Update ()
	{
		UpdateArrow();
		UpdateEnemyPosition();
	}

	public void UpdateArrow()
	{
		if( m_Character.IsAlive )
		{
			m_DirectionArrow.gameObject.SetActive( true );
			Vector3 startPos = m_Controller.GetStartTouchPosition();
			Vector3 lastSwipeDir = m_Controller.GetLastSwipeDirection();
			// Atan2(x, y) measures the angle from screen up, so a swipe of (1, 0) gives 90 degrees
			// and (0, 1) gives 0.
			float angle = Mathf.Atan2( lastSwipeDir.x, lastSwipeDir.y ) * Mathf.Rad2Deg;

			Quaternion quat = m_DirectionArrow.rotation;
			Vector3 euler = quat.eulerAngles;
			euler.z = angle;
			quat.eulerAngles = euler;
			m_DirectionArrow.rotation = quat;

			Vector3 boatScreenPos = m_Camera.WorldToScreenPoint( m_Character.transform.position );
			// When movement is free, the touch start point, with its y negated, becomes the
			// arrow's position.
			Vector3 posFrom = new Vector3( startPos.x, -startPos.y, startPos.z );

			// While movement is locked, the arrow sits 100 units along its own rotated up axis
			// from the boat's screen point.
			m_DirectionArrow.position = ( m_Controller.MoveLocked ) ? boatScreenPos + m_DirectionArrow.up * 100.0f : posFrom;

			float swipeMag = m_Controller.GetCurrentClampedSwipeMagnitude();

			// When locked, the height is set to the arrow's current width; just after unlocking it
			// collapses to zero; otherwise it follows the clamped swipe length.
			if( m_Controller.MoveLocked )
			{
				swipeMag = m_DirectionArrow.sizeDelta.x;
			}
			else if( m_Controller.WasMoveLocked )
			{
				swipeMag = 0.0f;
			}

			m_DirectionArrow.sizeDelta = new Vector2( m_DirectionArrow.sizeDelta.x, swipeMag );
		}
		else
		{
			m_DirectionArrow.gameObject.SetActive( false );
		}
	}

	private void UpdateEnemyPosition()
	{
		// An arrow shows only when the enemy is within m_EnemyMaxDistance, both boats are alive
		// and the enemy is off screen; it is drawn at the player's screen point.
		foreach( KeyValuePair< BoatCharacter, RectTransform > pair in m_EnemyArrow )
		{
			bool closeEnemy = Vector3.Distance( transform.position, pair.Key.transform.position ) < m_EnemyMaxDistance;
			bool notVisibleInScreen = !IsVisible( pair.Key.gameObject );
			bool isAlive = pair.Key.IsAlive;
			bool playerIsAlive = m_Character.IsAlive;

			if( closeEnemy && isAlive && playerIsAlive && notVisibleInScreen )
			{
				pair.Value.gameObject.SetActive( true );
				pair.Value.position = m_Camera.WorldToScreenPoint( m_Character.transform.position );
				// The enemy is taken into camera space, and the negated angle turns the arrow
				// clockwise toward enemies on the camera's right; for example, dir (1, 1) gives
				// -45 degrees.
				Vector3 dir = m_Camera.transform.InverseTransformPoint( pair.Key.transform.position );
				float angle = -Mathf.Atan2( dir.x, dir.y ) * Mathf.Rad2Deg;
				pair.Value.eulerAngles = new Vector3( 0.0f, 0.0f, angle );
			}
			else
			{
				pair.Value.gameObject.SetActive( false );
			}
		}
	}

	/// <summary>
	/// Compares only the screen x and y with the screen rectangle; a point exactly on an edge
	/// counts as off screen.
	/// </summary>
	private bool IsVisible( GameObject _Enemy )
	{
		Vector3 screenPos = m_Camera.WorldToScreenPoint( _Enemy.transform.position );
		return ( screenPos.x > 0.0f && screenPos.x < Screen.width && screenPos.y > 0.0f && screenPos.y < Screen.height );
	}

	public void AddEnemyArrow( BoatCharacter _Enemy )
	{
		GameObject arrow = Instantiate( m_ArrowPrefab, m_EnemyDirContainer );
		m_EnemyArrow.Add( _Enemy, arrow.transform as RectTransform );
	}

	public void RemoveEnemyArrow( BoatCharacter _Enemy )
	{
		// Throws KeyNotFoundException when the boat has no arrow; the arrow object is destroyed
		// before its entry is dropped.
		Destroy( m_EnemyArrow[ _Enemy ].gameObject );
		m_EnemyArrow.Remove( _Enemy );
	}

	public void UpdateLifeBar( float _CurrentHP )
	{
		m_LifeBar.UpdateLifeBar( _CurrentHP );
	}

	public void ActiveRespawnWindow()
	{
		m_RespawnWindow.ActiveWindow();
	}

	/// <summary>
	/// Slides the respawn window out and the upgrade window in, and shows gold without scheduling a
	/// fade-out, so the balance stays visible while upgrading.
	/// </summary>
	public void ActiveUpgradeWindow()
	{
		MoveWindow( m_RespawnWindow.transform, false );
		MoveWindow( m_UpgradeWindow.transform, true );

		m_UpgradeWindow.gameObject.SetActive( true );

		ShowGold();
	}

	public void BackToRespawnWindow()
	{
		MoveWindow( m_RespawnWindow.transform, true );

		// The upgrade window is deactivated and the gold fade-out is scheduled only after its
		// slide-out tween completes.
		MoveWindow( m_UpgradeWindow.transform, false ).OnComplete( () =>
		{
			m_UpgradeWindow.gameObject.SetActive( false );
			HideGold();
		});
	}

	/// <summary>
	/// Snaps the window to its start x with a zero-length tween, then tweens to the end x over one
	/// second. The off-screen x is Screen.width plus half the window width, e.g. 1920 + 800 * 0.5 =
	/// 2320. The tweener is returned so callers can chain OnComplete.
	/// </summary>
	private Tweener MoveWindow( Transform _Window, bool _Appear )
	{
		float offset = Screen.width + _Window.GetComponent< RectTransform >().rect.width * 0.5f;
		float beginVal = (_Appear) ? offset : 0.0f;
		float endVal =  (_Appear) ? 0.0f : offset;

		_Window.DOLocalMoveX( beginVal, 0.0f );
		return _Window.DOLocalMoveX( endVal, 1.0f );
	}

	/// <summary>
	/// Fades the overlay image's alpha to 1 when active or 0 otherwise, and returns the tween for
	/// chaining.
	/// </summary>
	public Tweener ActiveOverlay( bool _Active, float _Duration )
	{
		return m_Overlay.GetComponent< Image >().DOFade( ( _Active ) ? 1.0f : 0.0f, _Duration );
	}

	/// <summary>
	/// Pass _Hide as false to keep the panel on screen; otherwise it fades out two seconds later.
	/// </summary>
	public void UpdateGold( int _Count, bool _Hide = true )
	{
		ShowGold();
		m_GoldText.text = ": " + _Count;
		if( _Hide == true )
		{
			HideGold();
		}
	}

	public void TiltGold()
	{
		// Completing the panel's running tweens first stops repeated calls from stacking shakes.
		// The panel then shakes for two seconds while the text and icon turn red over one second
		// and back to white over the next.
		m_GoldText.transform.parent.DOComplete();
		m_GoldText.transform.parent.DOShakePosition( 2.0f, 20, 10 );

		Sequence seq = DOTween.Sequence();
		seq.Append( m_GoldText.DOColor( Color.red, 1.0f ) );
		seq.Join( m_GoldIcon.DOColor( Color.red, 1.0f ) );
		seq.Append( m_GoldText.DOColor( Color.white, 1.0f ) );
		seq.Join( m_GoldIcon.DOColor( Color.white, 1.0f ) );
	}

	public void ShowGold()
	{
		if( m_HideGoldCoroutine != null )
		{
			StopCoroutine( m_HideGoldCoroutine );
		}
		StartCoroutine( FadeText( m_GoldText, 0.0f, 1.0f, 0.3f ) );
		StartCoroutine( FadeImage( m_GoldIcon, 0.0f, 1.0f, 0.3f ) );
	}

	public void HideGold()
	{
		m_HideGoldCoroutine = StartCoroutine( WaitAndMakeGoldDisapear( 2.0f ) );
	}

	private IEnumerator WaitAndMakeGoldDisapear( float _Duration )
	{
		yield return new WaitForSeconds( _Duration );
		StartCoroutine( FadeText( m_GoldText, 1.0f, 0.0f, 0.3f ) );
		StartCoroutine( FadeImage( m_GoldIcon, 1.0f, 0.0f, 0.3f ) );
	}
	
	/// <summary>
	/// t grows by deltaTime / _Duration each frame, so a 0.3 second fade at 60 frames per second
	/// takes about 18 frames; Mathf.Lerp clamps t, so the last step lands exactly on _EndVal.
	/// </summary>
	private IEnumerator FadeText( Text _Text, float _StartVal, float _EndVal, float _Duration )
	{
		float t = 0.0f;
		while( t <= 1.0f )
		{
			t += Time.deltaTime / _Duration;
			float alpha = Mathf.Lerp( _StartVal, _EndVal, t );
			Color newColor = _Text.color;
			newColor.a = alpha;
			_Text.color = newColor;
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Same alpha ramp as FadeText, applied to an Image.
	/// </summary>
	private IEnumerator FadeImage( Image _Image, float _StartVal, float _EndVal, float _Duration )
	{
		float t = 0.0f;
		while( t <= 1.0f )
		{
			t += Time.deltaTime / _Duration;
			float alpha = Mathf.Lerp( _StartVal, _EndVal, t );
			Color newColor = _Image.color;
			newColor.a = alpha;
			_Image.color = newColor;
			yield return null;
		}
		yield return null;
	}
}
