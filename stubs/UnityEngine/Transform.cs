// Stand-in for the Unity engine (UnityEngine): Transform and RectTransform. Local position and rotation
// are kept; world values follow the parents, so children move and turn with them. No scale.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		[SerializeField] private Vector3 m_LocalPosition;
		[SerializeField] private Quaternion m_LocalRotation = Quaternion.identity;
		private Transform m_Parent;
		internal List<Transform> m_Children = new List<Transform>();

		public Transform parent { get { return m_Parent; } }
		public int childCount { get { return m_Children.Count; } }

		public Vector3 localPosition { get { return m_LocalPosition; } set { m_LocalPosition = value; } }
		public Quaternion localRotation { get { return m_LocalRotation; } set { m_LocalRotation = value; } }

		public Vector3 position
		{
			get { return ( m_Parent == null ) ? m_LocalPosition : m_Parent.position + m_Parent.rotation * m_LocalPosition; }
			set { m_LocalPosition = ( m_Parent == null ) ? value : m_Parent.InverseTransformPoint( value ); }
		}

		public Quaternion rotation
		{
			get { return ( m_Parent == null ) ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = ( m_Parent == null ) ? value : Quaternion.Inverse( m_Parent.rotation ) * value; }
		}

		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler( value ); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public void SetParent( Transform _Parent )
		{
			SetParent( _Parent, true );
		}

		public void SetParent( Transform _Parent, bool _WorldPositionStays )
		{
			Vector3 worldPosition = position;
			Quaternion worldRotation = rotation;
			m_Parent?.m_Children.Remove( this );
			m_Parent = _Parent;
			m_Parent?.m_Children.Add( this );
			if( _WorldPositionStays )
			{
				position = worldPosition;
				rotation = worldRotation;
			}
		}

		public Transform GetChild( int _Index )
		{
			return m_Children[ _Index ];
		}

		public Transform Find( string _Name )
		{
			// Matches direct children by exact name only; Unity also accepts a path of names
			// separated by '/'.
			return m_Children.Find( c => c.name == _Name );
		}

		public IEnumerator GetEnumerator()
		{
			return m_Children.ToList().GetEnumerator();
		}

		public void LookAt( Transform _Target )
		{
			LookAt( _Target.position );
		}

		public void LookAt( Vector3 _Target )
		{
			rotation = Quaternion.LookRotation( _Target - position );
		}

		public void Rotate( Vector3 _EulerAngles )
		{
			m_LocalRotation = m_LocalRotation * Quaternion.Euler( _EulerAngles );
		}

		public Vector3 InverseTransformPoint( Vector3 _Position )
		{
			return Quaternion.Inverse( rotation ) * ( _Position - position );
		}
	}

	public class RectTransform : Transform
	{
		[SerializeField] private Vector2 m_SizeDelta;
		[SerializeField] private Vector2 m_OffsetMin;
		[SerializeField] private Vector2 m_OffsetMax;

		public Vector2 sizeDelta { get { return m_SizeDelta; } set { m_SizeDelta = value; } }
		public Vector2 offsetMin { get { return m_OffsetMin; } set { m_OffsetMin = value; } }
		public Vector2 offsetMax { get { return m_OffsetMax; } set { m_OffsetMax = value; } }
		/// <summary>
		/// Width and height come straight from sizeDelta; in Unity they also depend on the anchors
		/// and equal sizeDelta only when the anchors coincide.
		/// </summary>
		public Rect rect { get { return new Rect( m_SizeDelta.x, m_SizeDelta.y ); } }
	}

	public struct Rect
	{
		public float width;
		public float height;

		internal Rect( float _Width, float _Height )
		{
			width = _Width;
			height = _Height;
		}
	}
}
