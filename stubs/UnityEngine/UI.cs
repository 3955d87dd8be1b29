// Stand-in for the Unity engine (UnityEngine.UI and UnityEngine.Events): the UI components the scripts
// set, as data. Nothing is drawn; a click is the host calling onClick.Invoke().
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		[SerializeField] private List<UnityAction> m_Calls = new List<UnityAction>();

		public void AddListener( UnityAction _Call )
		{
			m_Calls.Add( _Call );
		}

		public void Invoke()
		{
			m_Calls.ToList().ForEach( c => c() );
		}
	}
}

namespace UnityEngine.UI
{
	public class Graphic : Component
	{
		[SerializeField] private Color m_Color = Color.white;

		public Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return (RectTransform)transform; } }
	}

	public class Text : Graphic
	{
		[SerializeField] private string m_Text = "";

		public string text { get { return m_Text; } set { m_Text = value; } }
	}

	public class Image : Graphic
	{
	}

	public class Button : Component
	{
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private UnityEvent m_OnClick = new UnityEvent();

		public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
		public UnityEvent onClick { get { return m_OnClick; } }
	}

	public class Slider : Component
	{
		[SerializeField] private float m_MaxValue = 1.0f;
		[SerializeField] private float m_Value;

		public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; this.value = m_Value; } }
		/// <summary>
		/// The lower bound is fixed at 0, where Unity's slider has a settable minValue. Setting the
		/// value raises no onValueChanged event.
		/// </summary>
		public float value { get { return m_Value; } set { m_Value = Mathf.Clamp( value, 0.0f, m_MaxValue ); } }
	}

	public class Scrollbar : Component
	{
		[SerializeField] private float m_Size;

		public float size { get { return m_Size; } set { m_Size = Mathf.Clamp( value, 0.0f, 1.0f ); } }
	}
}
