/*
 * Shows health as two sliders: the current bar jumps to the new value at once, while the red bar
 * waits 1.5 seconds and then drains toward it, leaving the recent loss visible.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LifeBar : MonoBehaviour
{
	[SerializeField] private Slider m_RedLife;
	[SerializeField] private Slider m_CurrentLife;

	private Coroutine m_SlideCo = null;
	private float m_WaitBeforeSlide = 1.5f;

	public void Init( float _MaxHP )
	{
		m_CurrentLife.maxValue = _MaxHP;
		m_CurrentLife.value = _MaxHP;
		m_RedLife.maxValue = _MaxHP;
		m_RedLife.value = _MaxHP;
	}

	public void UpdateLifeBar( float _CurrentHP )
	{
		m_CurrentLife.value = _CurrentHP;
		if( m_SlideCo != null )
		{
			StopCoroutine( m_SlideCo );
		}
		// Each update restarts the delay, so the red bar only moves after 1.5 seconds without
		// changes.
		m_SlideCo = StartCoroutine( WaitAndSlideToCurrentLife() );
	}

	private IEnumerator WaitAndSlideToCurrentLife()
	{
		yield return new WaitForSeconds( m_WaitBeforeSlide );
		// Drains 2 HP per second and clamps at the current value; if health rose above the red
		// bar, the first step snaps the red bar up to it.
		while( m_RedLife.value != m_CurrentLife.value )
		{
			m_RedLife.value -= Time.deltaTime * 2.0f;
			if( m_RedLife.value < m_CurrentLife.value )
			{
				m_RedLife.value = m_CurrentLife.value;
			}
			yield return null;
		}

		m_SlideCo = null;
	}
}
