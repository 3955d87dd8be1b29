// Stand-in for the Unity engine (UnityEngine): the frame loop, scene loading, triggers, time, touch input,
// screen and console. Engine is the host's side of it (what Unity's player does): the start and the tests
// call Frame, Quit and Asset; the game's scripts never do.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		internal static List<GameObject> s_Objects = new List<GameObject>();
		internal static List<Object> s_ToDestroy = new List<Object>();
		internal static List<Coroutine> s_Coroutines = new List<Coroutine>();
		private static List<GameObject> s_Pending;
		private static Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

		// Builds objects that stay outside every scene, as prefabs are: they get no messages.
		public static void Asset( Action _Build )
		{
			List<GameObject> saved = s_Pending;
			s_Pending = new List<GameObject>();
			_Build();
			s_Pending = saved;
		}

		// One frame: triggers, Start, Update, coroutines, then the end of frame's destroys and scene load.
		// A negative step follows the real clock.
		public static void Frame( float _Step = -1.0f )
		{
			Time.Advance( _Step );
			Physics.Step();

			List<MonoBehaviour> behaviours = s_Objects.Where( g => g.activeInHierarchy ).SelectMany( g => g.m_Components.OfType<MonoBehaviour>() ).Where( b => b.m_Awoken ).ToList();
			foreach( MonoBehaviour behaviour in behaviours.Where( b => !b.m_Started ).ToList() )
			{
				behaviour.m_Started = true;
				Send( behaviour, "Start" );
			}
			foreach( MonoBehaviour behaviour in behaviours.Where( b => b && b.gameObject.activeInHierarchy ) )
			{
				Send( behaviour, "Update" );
			}

			foreach( Coroutine coroutine in s_Coroutines.ToList() )
			{
				if( !coroutine.m_Owner || !coroutine.m_Owner.gameObject.activeInHierarchy )
				{
					coroutine.m_Done = true;
				}
				else if( !coroutine.m_Done && coroutine.Ready )
				{
					coroutine.Step();
				}
			}
			s_Coroutines.RemoveAll( c => c.m_Done );

			DestroyPending();
			if( SceneManager.s_ToLoad >= 0 )
			{
				LoadScene( SceneManager.s_ToLoad );
			}
		}

		// As Unity does on quit: every object is destroyed, so OnDestroy runs.
		public static void Quit()
		{
			s_ToDestroy.AddRange( s_Objects.Where( g => g.transform.parent == null ) );
			DestroyPending();
			s_Coroutines.Clear();
			Physics.s_Touching.Clear();
			SceneManager.Reset();
			Input.SetTouches();
		}

		internal static bool Try( Action _Action )
		{
			try
			{
				_Action();
				return true;
			}
			catch( Exception e )
			{
				Debug.LogError( ( e is TargetInvocationException ) ? e.InnerException : e );
				return false;
			}
		}

		internal static void Send( MonoBehaviour _Target, string _Message, params object[] _Args )
		{
			Type type = _Target.GetType();
			if( !s_Messages.TryGetValue( ( type, _Message ), out MethodInfo method ) )
			{
				for( Type t = type; method == null && t != typeof( MonoBehaviour ); t = t.BaseType )
				{
					method = t.GetMethod( _Message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				}
				s_Messages[ ( type, _Message ) ] = method;
			}
			if( method != null )
			{
				Try( () => method.Invoke( _Target, _Args ) );
			}
		}

		internal static Transform Root( Transform _Transform )
		{
			return ( _Transform.parent == null ) ? _Transform : Root( _Transform.parent );
		}

		// A new object joins the scene at once, unless a scene, an asset or a copy is being built.
		internal static void Created( GameObject _Object )
		{
			if( s_Pending != null )
			{
				s_Pending.Add( _Object );
			}
			else
			{
				MakeLive( new List<GameObject> { _Object } );
			}
		}

		private static void MakeLive( List<GameObject> _Objects )
		{
			foreach( GameObject gameObject in _Objects )
			{
				gameObject.m_Live = true;
				s_Objects.Add( gameObject );
			}
			foreach( GameObject gameObject in _Objects.Where( g => g.activeInHierarchy ) )
			{
				Awake( gameObject );
			}
		}

		// Awake for the live, active object and its active children, once each.
		internal static void Awake( GameObject _Object )
		{
			if( !_Object.m_Live )
			{
				return;
			}
			foreach( MonoBehaviour behaviour in _Object.GetComponentsInChildren<MonoBehaviour>().Where( b => !b.m_Awoken ).ToList() )
			{
				behaviour.m_Awoken = true;
				Send( behaviour, "Awake" );
			}
		}

		private static void DestroyPending()
		{
			while( s_ToDestroy.Count > 0 )
			{
				List<Object> objects = s_ToDestroy.ToList();
				s_ToDestroy.Clear();
				objects.ForEach( DestroyNow );
			}
		}

		private static void DestroyNow( Object _Object )
		{
			if( !_Object )
			{
				return;
			}
			if( _Object is GameObject gameObject )
			{
				foreach( Transform child in gameObject.transform )
				{
					DestroyNow( child.gameObject );
				}
				gameObject.m_Components.Skip( 1 ).ToList().ForEach( DestroyNow );
				gameObject.transform.m_Destroyed = true;
				gameObject.transform.parent?.m_Children.Remove( gameObject.transform );
				s_Objects.Remove( gameObject );
			}
			else
			{
				Component component = (Component)_Object;
				if( component is MonoBehaviour behaviour && behaviour.m_Awoken )
				{
					Send( behaviour, "OnDestroy" );
				}
				component.gameObject.m_Components.Remove( component );
			}
			_Object.m_Destroyed = true;
		}

		private static void LoadScene( int _BuildIndex )
		{
			SceneManager.s_ToLoad = -1;
			s_ToDestroy.AddRange( s_Objects.Where( g => g.transform.parent == null && !g.m_Persistent ) );
			DestroyPending();

			s_Pending = new List<GameObject>();
			SceneManager.s_Scenes[ _BuildIndex ]();
			List<GameObject> built = s_Pending;
			s_Pending = null;
			MakeLive( built );

			SceneManager.Loaded( _BuildIndex );
		}

		// Instantiate: copies the hierarchy, its serialized fields (public or [SerializeField]) and the
		// [Serializable] objects they hold; references into the copied hierarchy point at the copies.
		internal static GameObject Clone( GameObject _Original, Transform _Parent )
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			List<GameObject> saved = s_Pending;
			s_Pending = new List<GameObject>();

			GameObject copy = CopyTree( _Original, map );
			copy.name = _Original.name + "(Clone)";
			foreach( KeyValuePair<Object, Object> pair in map.Where( p => p.Key is Component ) )
			{
				CopyFields( pair.Key, pair.Value, map );
			}
			copy.transform.SetParent( _Parent, false );

			List<GameObject> built = s_Pending;
			s_Pending = saved;
			if( saved != null )
			{
				saved.AddRange( built );
			}
			else
			{
				MakeLive( built );
			}
			return copy;
		}

		private static GameObject CopyTree( GameObject _Original, Dictionary<Object, Object> _Map )
		{
			GameObject copy = new GameObject( _Original.name, _Original.transform.GetType() );
			copy.tag = _Original.tag;
			copy.layer = _Original.layer;
			copy.m_Active = _Original.m_Active;
			_Map[ _Original ] = copy;
			_Map[ _Original.transform ] = copy.transform;
			foreach( Component component in _Original.m_Components.Skip( 1 ) )
			{
				_Map[ component ] = copy.AddComponent( component.GetType() );
			}
			foreach( Transform child in _Original.transform )
			{
				CopyTree( child.gameObject, _Map ).transform.SetParent( copy.transform, false );
			}
			return copy;
		}

		private static void CopyFields( object _From, object _To, Dictionary<Object, Object> _Map )
		{
			for( Type type = _From.GetType(); type != typeof( Component ) && type != typeof( object ); type = type.BaseType )
			{
				foreach( FieldInfo field in type.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) )
				{
					if( field.IsPublic || field.IsDefined( typeof( SerializeField ) ) )
					{
						field.SetValue( _To, CopyValue( field.GetValue( _From ), _Map ) );
					}
				}
			}
		}

		private static object CopyValue( object _Value, Dictionary<Object, Object> _Map )
		{
			if( _Value is Object reference )
			{
				return _Map.TryGetValue( reference, out Object copy ) ? copy : reference;
			}
			if( _Value is Delegate call && call.Target is Object target && _Map.ContainsKey( target ) )
			{
				return Delegate.CreateDelegate( call.GetType(), _Map[ target ], call.Method );
			}
			if( _Value is IList list )
			{
				IList listCopy = (IList)Activator.CreateInstance( list.GetType() );
				foreach( object item in list )
				{
					listCopy.Add( CopyValue( item, _Map ) );
				}
				return listCopy;
			}
			if( _Value != null && !( _Value is string ) && _Value.GetType().IsClass && _Value.GetType().IsDefined( typeof( SerializableAttribute ), false ) )
			{
				object copy = Activator.CreateInstance( _Value.GetType(), true );
				CopyFields( _Value, copy, _Map );
				return copy;
			}
			return _Value;
		}
	}

	public static class Time
	{
		private static Stopwatch s_Clock = Stopwatch.StartNew();
		private static float s_LastClock;

		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance( float _Step )
		{
			float clock = (float)s_Clock.Elapsed.TotalSeconds;
			// Unity caps deltaTime at Time.maximumDeltaTime. Here the real-clock gap is used
			// uncapped, so a long pause gives one large step.
			deltaTime = ( _Step >= 0.0f ) ? _Step : clock - s_LastClock;
			s_LastClock = clock;
			time += deltaTime;
			frameCount++;
		}
	}

	public enum TouchPhase
	{
		Began,
		Moved,
		Stationary,
		Ended,
		Canceled
	}

	public struct Touch
	{
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static Touch[] s_Touches = new Touch[ 0 ];

		public static int touchCount { get { return s_Touches.Length; } }

		public static Touch GetTouch( int _Index )
		{
			return s_Touches[ _Index ];
		}

		// There is no touch screen here: the host sets the touches of the coming frames.
		public static void SetTouches( params Touch[] _Touches )
		{
			s_Touches = _Touches;
		}
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1920 by 1080, where Unity reports the actual window or display size.
		/// </summary>
		public static int width { get { return 1920; } }
		public static int height { get { return 1080; } }
	}

	public static class Debug
	{
		public static void Log( object _Message )
		{
			Console.WriteLine( _Message );
		}

		public static void LogError( object _Message )
		{
			Console.WriteLine( "Error: " + _Message );
		}

		// Nothing is drawn: there is no renderer.
		public static void DrawLine( Vector3 _From, Vector3 _To, Color _Color )
		{
		}
	}

	public static class Random
	{
		private static System.Random s_Random = new System.Random();

		public static int Range( int _Min, int _Max )
		{
			return ( _Max <= _Min ) ? _Min : s_Random.Next( _Min, _Max );
		}

		public static float Range( float _Min, float _Max )
		{
			// NextDouble stays below 1, so _Max itself is never returned; Unity's float Range
			// includes its maximum.
			return _Min + (float)s_Random.NextDouble() * ( _Max - _Min );
		}
	}

	// Triggers only: each frame, colliders of different root objects that start to overlap get
	// OnTriggerEnter, and OnTriggerExit when they part. Shapes count as spheres.
	public static class Physics
	{
		internal static HashSet<(Collider, Collider)> s_Touching = new HashSet<(Collider, Collider)>();
		private static HashSet<(int, int)> s_IgnoredLayers = new HashSet<(int, int)>();

		public static void IgnoreLayerCollision( int _Layer1, int _Layer2, bool _Ignore = true )
		{
			(int, int) pair = ( Math.Min( _Layer1, _Layer2 ), Math.Max( _Layer1, _Layer2 ) );
			if( _Ignore )
			{
				s_IgnoredLayers.Add( pair );
			}
			else
			{
				s_IgnoredLayers.Remove( pair );
			}
		}

		internal static void Step()
		{
			List<Collider> colliders = Engine.s_Objects.Where( g => g.activeInHierarchy ).SelectMany( g => g.m_Components.OfType<Collider>() ).ToList();
			HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();
			for( int i = 0; i < colliders.Count; i++ )
			{
				for( int j = i + 1; j < colliders.Count; j++ )
				{
					Collider a = colliders[ i ], b = colliders[ j ];
					int layerA = a.gameObject.layer, layerB = b.gameObject.layer;
					// Unlike Unity, no Rigidbody or trigger flag is needed: any two overlapping
					// colliders with different roots, on layers that are not ignored, fire.
					if( Engine.Root( a.transform ) != Engine.Root( b.transform ) && !s_IgnoredLayers.Contains( ( Math.Min( layerA, layerB ), Math.Max( layerA, layerB ) ) )
						&& Vector3.Distance( a.WorldCenter, b.WorldCenter ) < a.Extent + b.Extent )
					{
						touching.Add( ( a, b ) );
					}
				}
			}
			foreach( (Collider a, Collider b) in touching.Where( p => !s_Touching.Contains( p ) ).ToList() )
			{
				Notify( a, "OnTriggerEnter", b );
				Notify( b, "OnTriggerEnter", a );
			}
			foreach( (Collider a, Collider b) in s_Touching.Where( p => !touching.Contains( p ) && p.Item1 && p.Item2 ).ToList() )
			{
				Notify( a, "OnTriggerExit", b );
				Notify( b, "OnTriggerExit", a );
			}
			s_Touching = touching;
		}

		// To the MonoBehaviours on the collider's own object.
		private static void Notify( Collider _Collider, string _Message, Collider _Other )
		{
			// Unity also sends these messages to the object holding the attached Rigidbody; here
			// only the collider's own object gets them.
			foreach( MonoBehaviour behaviour in _Collider.gameObject.m_Components.OfType<MonoBehaviour>().Where( m => m.m_Awoken ).ToList() )
			{
				Engine.Send( behaviour, _Message, _Other );
			}
		}
	}
}
