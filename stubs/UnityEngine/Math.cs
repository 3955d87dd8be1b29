// Stand-in for the Unity engine (UnityEngine): vectors, quaternions, Mathf and Color, with Unity's
// conventions (left-handed, y up, Euler angles applied z, then x, then y).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2( float _X, float _Y )
		{
			x = _X;
			y = _Y;
		}

		public static implicit operator Vector3( Vector2 _Vector )
		{
			return new Vector3( _Vector.x, _Vector.y, 0.0f );
		}

		public override string ToString()
		{
			// Joins the components with default float formatting, so 0.125f prints as 0.125; Unity
			// rounds each component to a fixed number of decimals.
			return "(" + x + ", " + y + ")";
		}
	}

	public struct Vector3
	{
		public float x;
		public float y;
		public float z;

		public Vector3( float _X, float _Y, float _Z )
		{
			x = _X;
			y = _Y;
			z = _Z;
		}

		public static Vector3 zero { get { return new Vector3( 0, 0, 0 ); } }
		public static Vector3 up { get { return new Vector3( 0, 1, 0 ); } }
		public static Vector3 forward { get { return new Vector3( 0, 0, 1 ); } }

		public float magnitude { get { return (float)Math.Sqrt( Dot( this, this ) ); } }
		public Vector3 normalized { get { float length = magnitude; return ( length > 1E-05f ) ? this * ( 1.0f / length ) : zero; } }

		public static float Dot( Vector3 _A, Vector3 _B )
		{
			return _A.x * _B.x + _A.y * _B.y + _A.z * _B.z;
		}

		public static float Distance( Vector3 _A, Vector3 _B )
		{
			return ( _A - _B ).magnitude;
		}

		public static Vector3 operator +( Vector3 _A, Vector3 _B ) { return new Vector3( _A.x + _B.x, _A.y + _B.y, _A.z + _B.z ); }
		public static Vector3 operator -( Vector3 _A, Vector3 _B ) { return new Vector3( _A.x - _B.x, _A.y - _B.y, _A.z - _B.z ); }
		public static Vector3 operator *( Vector3 _A, float _B ) { return new Vector3( _A.x * _B, _A.y * _B, _A.z * _B ); }

		// Approximate, as in Unity.
		public static bool operator ==( Vector3 _A, Vector3 _B ) { return Dot( _A - _B, _A - _B ) < 9.99999944E-11f; }
		public static bool operator !=( Vector3 _A, Vector3 _B ) { return !( _A == _B ); }
		public override bool Equals( object _Other ) { return _Other is Vector3 other && this == other; }
		public override int GetHashCode() { return HashCode.Combine( x, y, z ); }

		public override string ToString()
		{
			return "(" + x + ", " + y + ", " + z + ")";
		}
	}

	public struct Vector4
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Vector4( float _X, float _Y, float _Z, float _W )
		{
			x = _X;
			y = _Y;
			z = _Z;
			w = _W;
		}

		public static Vector4 operator *( Vector4 _A, float _B ) { return new Vector4( _A.x * _B, _A.y * _B, _A.z * _B, _A.w * _B ); }
	}

	public struct Quaternion
	{
		public float x;
		public float y;
		public float z;
		public float w;

		public Quaternion( float _X, float _Y, float _Z, float _W )
		{
			x = _X;
			y = _Y;
			z = _Z;
			w = _W;
		}

		public static Quaternion identity { get { return new Quaternion( 0, 0, 0, 1 ); } }

		public static Quaternion AngleAxis( float _Angle, Vector3 _Axis )
		{
			Vector3 axis = _Axis.normalized * (float)Math.Sin( _Angle * Mathf.Deg2Rad * 0.5f );
			return new Quaternion( axis.x, axis.y, axis.z, (float)Math.Cos( _Angle * Mathf.Deg2Rad * 0.5f ) );
		}

		public static Quaternion Euler( float _X, float _Y, float _Z )
		{
			return AngleAxis( _Y, Vector3.up ) * AngleAxis( _X, new Vector3( 1, 0, 0 ) ) * AngleAxis( _Z, Vector3.forward );
		}

		public static Quaternion Euler( Vector3 _Euler )
		{
			return Euler( _Euler.x, _Euler.y, _Euler.z );
		}

		public Vector3 eulerAngles
		{
			get
			{
				// Rows of the rotation matrix give the angles back for the z, x, y order.
				float m12 = 2 * ( y * z - w * x );
				if( Math.Abs( m12 ) > 0.99999f )
				{
					return Wrap( new Vector3( -Math.Sign( m12 ) * 90.0f, Mathf.Atan2( -2 * ( x * z - w * y ), 1 - 2 * ( y * y + z * z ) ) * Mathf.Rad2Deg, 0.0f ) );
				}
				return Wrap( new Vector3( (float)Math.Asin( -m12 ) * Mathf.Rad2Deg,
					Mathf.Atan2( 2 * ( x * z + w * y ), 1 - 2 * ( x * x + y * y ) ) * Mathf.Rad2Deg,
					Mathf.Atan2( 2 * ( x * y + w * z ), 1 - 2 * ( x * x + z * z ) ) * Mathf.Rad2Deg ) );
			}
			set { this = Euler( value ); }
		}

		private static Vector3 Wrap( Vector3 _Angles )
		{
			return new Vector3( Mathf.Repeat( _Angles.x, 360 ), Mathf.Repeat( _Angles.y, 360 ), Mathf.Repeat( _Angles.z, 360 ) );
		}

		public static Quaternion LookRotation( Vector3 _Forward )
		{
			Vector3 forward = _Forward.normalized;
			// A zero vector normalizes to zero, so this gives Euler(0, 0, 0), the identity,
			// without any message; Unity also returns the identity but logs that the look rotation
			// vector is zero.
			return Euler( (float)Math.Asin( -forward.y ) * Mathf.Rad2Deg, Mathf.Atan2( forward.x, forward.z ) * Mathf.Rad2Deg, 0.0f );
		}

		public static Quaternion Inverse( Quaternion _Rotation )
		{
			return new Quaternion( -_Rotation.x, -_Rotation.y, -_Rotation.z, _Rotation.w );
		}

		// Normalized linear interpolation along the shorter way, t clamped to [0, 1].
		public static Quaternion Lerp( Quaternion _A, Quaternion _B, float _T )
		{
			float t = Mathf.Clamp( _T, 0.0f, 1.0f );
			float sign = ( _A.x * _B.x + _A.y * _B.y + _A.z * _B.z + _A.w * _B.w < 0.0f ) ? -1.0f : 1.0f;
			Quaternion result = new Quaternion( _A.x + ( sign * _B.x - _A.x ) * t, _A.y + ( sign * _B.y - _A.y ) * t, _A.z + ( sign * _B.z - _A.z ) * t, _A.w + ( sign * _B.w - _A.w ) * t );
			float length = (float)Math.Sqrt( result.x * result.x + result.y * result.y + result.z * result.z + result.w * result.w );
			return new Quaternion( result.x / length, result.y / length, result.z / length, result.w / length );
		}

		public static Quaternion operator *( Quaternion _A, Quaternion _B )
		{
			return new Quaternion(
				_A.w * _B.x + _A.x * _B.w + _A.y * _B.z - _A.z * _B.y,
				_A.w * _B.y + _A.y * _B.w + _A.z * _B.x - _A.x * _B.z,
				_A.w * _B.z + _A.z * _B.w + _A.x * _B.y - _A.y * _B.x,
				_A.w * _B.w - _A.x * _B.x - _A.y * _B.y - _A.z * _B.z );
		}

		public static Vector3 operator *( Quaternion _Rotation, Vector3 _Point )
		{
			Quaternion result = _Rotation * new Quaternion( _Point.x, _Point.y, _Point.z, 0.0f ) * Inverse( _Rotation );
			return new Vector3( result.x, result.y, result.z );
		}

		// Equal when they turn alike, as in Unity.
		public static bool operator ==( Quaternion _A, Quaternion _B ) { return Math.Abs( _A.x * _B.x + _A.y * _B.y + _A.z * _B.z + _A.w * _B.w ) > 0.999999f; }
		public static bool operator !=( Quaternion _A, Quaternion _B ) { return !( _A == _B ); }
		public override bool Equals( object _Other ) { return _Other is Quaternion other && this == other; }
		public override int GetHashCode() { return HashCode.Combine( x, y, z, w ); }
	}

	public static class Mathf
	{
		public const float PI = (float)Math.PI;
		public const float Rad2Deg = 180.0f / PI;
		public const float Deg2Rad = PI / 180.0f;

		public static float Atan2( float _Y, float _X )
		{
			return (float)Math.Atan2( _Y, _X );
		}

		public static float Clamp( float _Value, float _Min, float _Max )
		{
			// When _Min is above _Max this always gives _Min: Clamp(5, 3, 1) gives Max(3, Min(1,
			// 5)) = 3. Unity tests value < min and then value > max, so it gives 1.
			return Math.Max( _Min, Math.Min( _Max, _Value ) );
		}

		public static float Lerp( float _A, float _B, float _T )
		{
			return _A + ( _B - _A ) * Clamp( _T, 0.0f, 1.0f );
		}

		public static float Repeat( float _T, float _Length )
		{
			return Clamp( _T - (float)Math.Floor( _T / _Length ) * _Length, 0.0f, _Length );
		}
	}

	public struct Color
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color( float _R, float _G, float _B, float _A = 1.0f )
		{
			r = _R;
			g = _G;
			b = _B;
			a = _A;
		}

		public static Color red { get { return new Color( 1, 0, 0 ); } }
		public static Color green { get { return new Color( 0, 1, 0 ); } }
		public static Color white { get { return new Color( 1, 1, 1 ); } }

		public static Color Lerp( Color _A, Color _B, float _T )
		{
			return new Color( Mathf.Lerp( _A.r, _B.r, _T ), Mathf.Lerp( _A.g, _B.g, _T ), Mathf.Lerp( _A.b, _B.b, _T ), Mathf.Lerp( _A.a, _B.a, _T ) );
		}
	}
}
