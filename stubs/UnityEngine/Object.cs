// Stand-in for the Unity engine (UnityEngine): objects, game objects, components, MonoBehaviour and
// coroutines, with the members the game's scripts call. Not Unity itself: nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[AttributeUsage( AttributeTargets.Field )]
	public class SerializeField : Attribute
	{
	}

	[AttributeUsage( AttributeTargets.Class )]
	public class ExecuteInEditMode : Attribute
	{
	}

	public class Object
	{
		internal bool m_Destroyed;
		private string m_Name;

		public virtual string name { get { return m_Name; } set { m_Name = value; } }

		// As in Unity, a destroyed object compares equal to null and converts to false.
		public static implicit operator bool( Object _Object )
		{
			return !ReferenceEquals( _Object, null ) && !_Object.m_Destroyed;
		}

		public static bool operator ==( Object _A, Object _B )
		{
			bool a = _A, b = _B;
			return ( a || b ) ? ReferenceEquals( _A, _B ) : true;
		}

		public static bool operator !=( Object _A, Object _B )
		{
			return !( _A == _B );
		}

		public override bool Equals( object _Other )
		{
			return ReferenceEquals( this, _Other );
		}

		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public override string ToString()
		{
			// Gives the bare name; Unity adds the type in parentheses.
			return name;
		}

		public static GameObject Instantiate( GameObject _Original, Transform _Parent = null )
		{
			return Engine.Clone( _Original, _Parent );
		}

		// Takes effect at the end of the frame.
		public static void Destroy( Object _Object )
		{
			if( _Object && !Engine.s_ToDestroy.Contains( _Object ) )
			{
				Engine.s_ToDestroy.Add( _Object );
			}
		}

		public static void DontDestroyOnLoad( Object _Object )
		{
			GameObject gameObject = ( _Object as GameObject ) ?? ( (Component)_Object ).gameObject;
			Engine.Root( gameObject.transform ).gameObject.m_Persistent = true;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return FindObjectsOfType<T>().FirstOrDefault();
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			// Only components are gathered, so FindObjectsOfType<GameObject>() gives an empty
			// array here, where Unity returns the active game objects.
			return Engine.s_Objects.Where( g => g.activeInHierarchy ).SelectMany( g => g.m_Components.OfType<T>() ).ToArray();
		}
	}

	public sealed class GameObject : Object
	{
		internal List<Component> m_Components = new List<Component>();
		internal bool m_Active = true;
		internal bool m_Live;
		internal bool m_Persistent;

		public string tag = "Untagged";
		public int layer;

		public GameObject( string _Name = "GameObject", params Type[] _Components )
		{
			name = _Name;
			Transform transform = _Components.Contains( typeof( RectTransform ) ) ? new RectTransform() : new Transform();
			transform.m_GameObject = this;
			m_Components.Add( transform );
			foreach( Type type in _Components.Where( t => !typeof( Transform ).IsAssignableFrom( t ) ) )
			{
				AddComponent( type );
			}
			Engine.Created( this );
		}

		public Transform transform { get { return (Transform)m_Components[ 0 ]; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return m_Active; } }
		public bool activeInHierarchy { get { return m_Active && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy ); } }

		public void SetActive( bool _Active )
		{
			m_Active = _Active;
			if( activeInHierarchy )
			{
				Engine.Awake( this );
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent( typeof( T ) );
		}

		internal Component AddComponent( Type _Type )
		{
			Component component = (Component)Activator.CreateInstance( _Type, true );
			component.m_GameObject = this;
			m_Components.Add( component );
			if( m_Live && activeInHierarchy )
			{
				Engine.Awake( this );
			}
			return component;
		}

		public T GetComponent<T>()
		{
			return m_Components.OfType<T>().FirstOrDefault();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>().FirstOrDefault();
		}

		// Itself and its active children, depth first.
		public T[] GetComponentsInChildren<T>()
		{
			// Components on this object are returned even when it is inactive; Unity leaves out
			// components on objects that are not active in the hierarchy.
			return m_Components.OfType<T>().Concat( transform.m_Children.Where( c => c.gameObject.m_Active ).SelectMany( c => c.gameObject.GetComponentsInChildren<T>() ) ).ToArray();
		}

		public T GetComponentInParent<T>()
		{
			T component = GetComponent<T>();
			return ( component != null || transform.parent == null ) ? component : transform.parent.gameObject.GetComponentInParent<T>();
		}
	}

	public class Component : Object
	{
		internal GameObject m_GameObject;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject.transform; } }
		public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
		public override string name { get { return m_GameObject.name; } set { m_GameObject.name = value; } }

		public T GetComponent<T>()
		{
			return m_GameObject.GetComponent<T>();
		}

		public T GetComponentInChildren<T>()
		{
			return m_GameObject.GetComponentInChildren<T>();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return m_GameObject.GetComponentsInChildren<T>();
		}

		public T GetComponentInParent<T>()
		{
			return m_GameObject.GetComponentInParent<T>();
		}
	}

	// Unity's messages (Awake, Start, Update, OnDestroy, OnTriggerEnter, OnTriggerExit) are found by name.
	public class MonoBehaviour : Component
	{
		internal bool m_Awoken;
		internal bool m_Started;

		public Coroutine StartCoroutine( IEnumerator _Routine )
		{
			Coroutine coroutine = new Coroutine( this, _Routine );
			Engine.s_Coroutines.Add( coroutine );
			coroutine.Step();
			return coroutine;
		}

		public void StopCoroutine( Coroutine _Coroutine )
		{
			_Coroutine.m_Done = true;
		}
	}

	public sealed class Coroutine
	{
		internal readonly MonoBehaviour m_Owner;
		private readonly IEnumerator m_Routine;
		internal bool m_Done;
		private int m_Frame;
		private float m_ResumeTime;

		internal Coroutine( MonoBehaviour _Owner, IEnumerator _Routine )
		{
			m_Owner = _Owner;
			m_Routine = _Routine;
		}

		// Resumes after Update: `yield return null` on the next frame, WaitForSeconds once its time has passed.
		internal bool Ready { get { return Time.frameCount > m_Frame && Time.time >= m_ResumeTime; } }

		internal void Step()
		{
			m_Frame = Time.frameCount;
			bool running = false;
			Engine.Try( () => running = m_Routine.MoveNext() );
			m_Done |= !running;
			// Any other yielded value, including a Coroutine or another IEnumerator, resumes on
			// the next frame; Unity waits for a yielded coroutine to finish.
			WaitForSeconds wait = m_Done ? null : m_Routine.Current as WaitForSeconds;
			m_ResumeTime = ( wait == null ) ? 0.0f : Time.time + wait.m_Seconds;
		}
	}

	public sealed class WaitForSeconds
	{
		internal readonly float m_Seconds;

		public WaitForSeconds( float _Seconds )
		{
			m_Seconds = _Seconds;
		}
	}
}
