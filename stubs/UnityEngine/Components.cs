// Stand-in for the Unity engine (UnityEngine): camera, colliders, renderer, material and particle system,
// as data the scripts read and write. Nothing is drawn or simulated beyond the trigger checks in Physics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Component
	{
		public float fieldOfView = 60.0f;

		// Perspective projection in pixels; z is the depth in front of the camera.
		public Vector3 WorldToScreenPoint( Vector3 _Position )
		{
			Vector3 local = transform.InverseTransformPoint( _Position );
			float focal = Screen.height * 0.5f / (float)Math.Tan( fieldOfView * 0.5f * Mathf.Deg2Rad );
			return new Vector3( Screen.width * 0.5f + local.x / local.z * focal, Screen.height * 0.5f + local.y / local.z * focal, local.z );
		}
	}

	public class Collider : Component
	{
		[SerializeField] private Vector3 m_Center;
		[SerializeField] private float m_Radius = 0.5f;

		public Vector3 center { get { return m_Center; } set { m_Center = value; } }
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		internal Vector3 WorldCenter { get { return transform.position + transform.rotation * m_Center; } }
		internal virtual float Extent { get { return m_Radius; } }
	}

	public class SphereCollider : Collider
	{
	}

	// Counts as a sphere of its larger half-extent.
	public class CapsuleCollider : Collider
	{
		[SerializeField] private float m_Height = 2.0f;

		public float height { get { return m_Height; } set { m_Height = value; } }

		internal override float Extent { get { return Math.Max( radius, m_Height * 0.5f ); } }
	}

	public class Renderer : Component
	{
		public Material sharedMaterial;
	}

	public class Material : Object
	{
		private Dictionary<string, Vector4> m_Properties = new Dictionary<string, Vector4>();

		public Vector4 GetVector( string _Name )
		{
			return m_Properties.GetValueOrDefault( _Name );
		}

		public void SetVector( string _Name, Vector4 _Value )
		{
			m_Properties[ _Name ] = _Value;
		}

		public float GetFloat( string _Name )
		{
			return GetVector( _Name ).x;
		}

		public void SetFloat( string _Name, float _Value )
		{
			SetVector( _Name, new Vector4( _Value, 0, 0, 0 ) );
		}
	}

	public class ParticleSystem : Component
	{
		[SerializeField] private float m_StartSize = 1.0f;
		[SerializeField] private float m_StartSpeed = 1.0f;
		[SerializeField] private float m_StartLifetime = 1.0f;

		public MainModule main { get { return new MainModule( this ); } }

		// No particles are simulated or drawn here.
		public void Clear()
		{
		}

		public void Play()
		{
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule( ParticleSystem _System )
			{
				m_System = _System;
			}

			public float startSizeMultiplier { get { return m_System.m_StartSize; } set { m_System.m_StartSize = value; } }
			public float startSpeedMultiplier { get { return m_System.m_StartSpeed; } set { m_System.m_StartSpeed = value; } }
			public float startLifetimeMultiplier { get { return m_System.m_StartLifetime; } set { m_System.m_StartLifetime = value; } }
		}
	}
}
