/*
 * Upgrade screen that links four stat panels to the boat character, and gives the panels callbacks
 * for gold and for level caps. Init must run before anything else. A body upgrade raises the caps
 * on the other three panels and updates the boat's HP.
 */
using UnityEngine;
using UnityEngine.UI;

public class UpgradeWindow : MonoBehaviour
{
	[SerializeField]
	private StatPanel m_BodyPanel;
	[SerializeField]
	private StatPanel m_SailPanel;
	[SerializeField]
	private StatPanel m_SteeringPanel;
	[SerializeField]
	private StatPanel m_CannonPanel;

	private BoatUI m_BoatUI;
	private BoatCharacter m_BoatCharacter;

	/// <summary>
	/// Indexed by body level 0 to 4, which caps the other stats at 5 to 25.
	/// </summary>
	private int[] m_MaxStatLevelLimits = { 5, 10, 15, 20, 25 };
	/// <summary>
	/// Four costs, matching the body panel's maximum level of 4.
	/// </summary>
	private int[] m_BodyCostArray = { 10, 30, 50, 100 };
	/// <summary>
	/// Cost table shared by the sail, steering and cannon panels.
	/// </summary>
	private int[] m_StatCostArray = {
		1, 2, 3, 4, 5, 7, 9, 11, 13, 15,
		18, 21, 24, 27, 30, 34, 38, 42, 46, 50,
		55, 60, 65, 70, 75 };

	public void Init(BoatUI _BoatUI, BoatCharacter _BoatCharacter)
	{
		m_BoatUI = _BoatUI;
		m_BoatCharacter = _BoatCharacter;
		m_BodyPanel.Init(this, "Body lv.{0}", 4, m_BodyCostArray, OnBodyUpgrade);
		m_SailPanel.Init(this, "Sail lv.{0}", 20, m_StatCostArray, m_BoatCharacter.UpgradeSpeedFactor);
		m_SteeringPanel.Init(this, "Steering lv.{0}", 20, m_StatCostArray, m_BoatCharacter.UpgradeSteeringFactor);
		m_CannonPanel.Init(this, "Cannon lv.{0}", 20, m_StatCostArray, m_BoatCharacter.UpgradeDamageFactor);
	}

	public void OnBodyUpgrade(int _BodyLevel)
	{
		m_SailPanel.UpdateMaxLevel();
		m_SteeringPanel.UpdateMaxLevel();
		m_CannonPanel.UpdateMaxLevel();
		m_BoatCharacter.UpgradeHPFactor(_BodyLevel);
	}

	public int GetPlayerGold()
	{
		return m_BoatCharacter.Gold;
	}

	public void RemovePlayerGold(int _Count)
	{
		m_BoatCharacter.RemoveGold(_Count);
	}

	public void TiltPlayerGold()
	{
		m_BoatUI.TiltGold();
	}

	public int GetMaxStatLevelLimit()
	{
		// For example, body level 2 gives a stat limit of 15.
		return m_MaxStatLevelLimits[m_BodyPanel.Level];
	}

	public void HandleCloseClick()
	{
		m_BoatUI.BackToRespawnWindow();
	}
}
