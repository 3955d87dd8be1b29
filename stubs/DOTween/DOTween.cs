// Stand-in for DOTween (DG.Tweening): the tweens and sequences BoatCharacter and BoatUI call, played for
// real on the Unity stand-in's time by a hidden object kept across scene loads. Linear easing.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public enum RotateMode
	{
		Fast
	}

	public delegate void TweenCallback();

	public class Tween
	{
		internal Func<float> m_Duration;
		internal UnityEngine.Object m_Target;
		internal int m_Frame = Time.frameCount;
		internal float m_Elapsed;
		internal bool m_Complete;
		private TweenCallback m_OnComplete;

		// Plays the tween to a time from its start; true once it has ended.
		internal virtual bool Goto( float _Time )
		{
			if( !m_Complete && _Time >= m_Duration() )
			{
				m_Complete = true;
				m_OnComplete?.Invoke();
			}
			return m_Complete;
		}

		internal void AddOnComplete( TweenCallback _OnComplete )
		{
			m_OnComplete += _OnComplete;
		}
	}

	public class Tweener : Tween
	{
		private readonly Func<Action<float>> m_Begin;
		private Action<float> m_Apply;

		// _Begin reads the start value when the tween starts and returns what sets the value for a progress.
		internal Tweener( UnityEngine.Object _Target, float _Duration, Func<Action<float>> _Begin )
		{
			m_Target = _Target;
			m_Duration = () => _Duration;
			m_Begin = _Begin;
		}

		internal override bool Goto( float _Time )
		{
			if( !m_Target )
			{
				return true;
			}
			m_Apply = m_Apply ?? m_Begin();
			float duration = m_Duration();
			// Progress is elapsed time over duration, used as is, which is linear easing;
			// DOTween's default ease is OutQuad.
			m_Apply( ( duration > 0.0f ) ? Math.Min( 1.0f, _Time / duration ) : 1.0f );
			return base.Goto( _Time );
		}

		public Tweener OnComplete( TweenCallback _Callback )
		{
			AddOnComplete( _Callback );
			return this;
		}
	}

	public class Sequence : Tween
	{
		private List<(float m_Start, Tween m_Tween)> m_Steps = new List<(float, Tween)>();
		private float m_LastStart;

		internal Sequence()
		{
			m_Duration = () => m_Steps.Select( s => s.m_Start + s.m_Tween.m_Duration() ).DefaultIfEmpty( 0.0f ).Max();
		}

		public Sequence Append( Tween _Tween )
		{
			return Insert( m_Duration(), _Tween );
		}

		// Plays beside the step before it.
		public Sequence Join( Tween _Tween )
		{
			return Insert( m_LastStart, _Tween );
		}

		public Sequence AppendInterval( float _Interval )
		{
			return Insert( m_Duration(), new Tween { m_Duration = () => _Interval } );
		}

		public Sequence AppendCallback( TweenCallback _Callback )
		{
			Tween call = new Tween { m_Duration = () => 0.0f };
			call.AddOnComplete( _Callback );
			return Insert( m_Duration(), call );
		}

		private Sequence Insert( float _Start, Tween _Tween )
		{
			DOTween.s_Tweens.Remove( _Tween );
			m_LastStart = _Start;
			m_Steps.Add( ( _Start, _Tween ) );
			return this;
		}

		internal override bool Goto( float _Time )
		{
			foreach( (float start, Tween tween) in m_Steps.Where( s => _Time >= s.m_Start ) )
			{
				tween.Goto( _Time - start );
			}
			return base.Goto( _Time );
		}
	}

	public static class DOTween
	{
		internal static List<Tween> s_Tweens = new List<Tween>();
		private static Runner s_Runner;

		public static Sequence Sequence()
		{
			return Add( new Sequence() );
		}

		internal static T Add<T>( T _Tween ) where T : Tween
		{
			if( !s_Runner )
			{
				GameObject runner = new GameObject( "[DOTween]" );
				UnityEngine.Object.DontDestroyOnLoad( runner );
				s_Runner = runner.AddComponent<Runner>();
			}
			s_Tweens.Add( _Tween );
			return _Tween;
		}

		// Tweens start on the frame after they are made.
		private class Runner : MonoBehaviour
		{
			private void Update()
			{
				foreach( Tween tween in s_Tweens.Where( t => t.m_Frame < Time.frameCount ).ToList() )
				{
					bool ended = true;
					tween.m_Elapsed += Time.deltaTime;
					Engine.Try( () => ended = tween.Goto( tween.m_Elapsed ) );
					if( ended )
					{
						s_Tweens.Remove( tween );
					}
				}
			}

			private void OnDestroy()
			{
				s_Tweens.Clear();
			}
		}
	}

	public static class ShortcutExtensions
	{
		private static Tweener To( UnityEngine.Object _Target, float _Duration, Func<Action<float>> _Begin )
		{
			return DOTween.Add( new Tweener( _Target, _Duration, _Begin ) );
		}

		public static Tweener DOMoveY( this Transform _Transform, float _Y, float _Duration )
		{
			return To( _Transform, _Duration, () =>
			{
				float from = _Transform.position.y;
				return p => _Transform.position = new Vector3( _Transform.position.x, Mathf.Lerp( from, _Y, p ), _Transform.position.z );
			} );
		}

		public static Tweener DOLocalMoveX( this Transform _Transform, float _X, float _Duration )
		{
			return To( _Transform, _Duration, () =>
			{
				Vector3 from = _Transform.localPosition;
				return p => _Transform.localPosition = new Vector3( Mathf.Lerp( from.x, _X, p ), from.y, from.z );
			} );
		}

		public static Tweener DORotate( this Transform _Transform, Vector3 _EulerAngles, float _Duration, RotateMode _Mode )
		{
			return To( _Transform, _Duration, () =>
			{
				Quaternion from = _Transform.rotation;
				return p => _Transform.rotation = Quaternion.Lerp( from, Quaternion.Euler( _EulerAngles ), p );
			} );
		}

		// Shakes around where it was, less and less, and ends there.
		public static Tweener DOShakePosition( this Transform _Transform, float _Duration, float _Strength, int _Vibrato )
		{
			return To( _Transform, _Duration, () =>
			{
				Vector3 from = _Transform.position;
				return p =>
				{
					float angle = p * _Duration * _Vibrato * 2.0f * Mathf.PI;
					_Transform.position = from + new Vector3( (float)Math.Cos( angle ), (float)Math.Sin( angle ), 0.0f ) * ( _Strength * ( 1.0f - p ) );
				};
			} );
		}

		// Ends every tween on the transform at its end value.
		public static void DOComplete( this Transform _Transform )
		{
			foreach( Tween tween in DOTween.s_Tweens.Where( t => t.m_Target == _Transform ).ToList() )
			{
				tween.Goto( tween.m_Duration() );
				DOTween.s_Tweens.Remove( tween );
			}
		}

		// Stops every tween on the transform where it is.
		public static void DOKill( this Transform _Transform )
		{
			DOTween.s_Tweens.RemoveAll( t => t.m_Target == _Transform );
		}

		public static Tweener DOFade( this Image _Image, float _Alpha, float _Duration )
		{
			return To( _Image, _Duration, () =>
			{
				float from = _Image.color.a;
				return p => _Image.color = new Color( _Image.color.r, _Image.color.g, _Image.color.b, Mathf.Lerp( from, _Alpha, p ) );
			} );
		}

		public static Tweener DOColor( this Graphic _Graphic, Color _Color, float _Duration )
		{
			return To( _Graphic, _Duration, () =>
			{
				Color from = _Graphic.color;
				return p => _Graphic.color = Color.Lerp( from, _Color, p );
			} );
		}
	}
}
