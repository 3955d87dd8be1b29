/*
 * Exposes parts of the player canvas prefab, assigned in the inspector, through read-only getters.
 * BoatUI.Init reads each property once right after instantiating the prefab and keeps its own
 * copies. It searches PlayerGoldPanel's children for the gold Text and Image, so that panel must
 * contain both.
 */
using UnityEngine;

public class CharacterCanvasComponent : MonoBehaviour
{
	[SerializeField] private LifeBar m_Lifebar;
	[SerializeField] private RespawnWindow m_RespawnWindow;
	[SerializeField] private UpgradeWindow m_UpgradeWindow;
	[SerializeField] private Transform m_EnemyDirContainer;
	[SerializeField] private Transform m_Overlay;
	[SerializeField] private Transform m_PlayerGoldPanel;
	[SerializeField] private RectTransform m_PlayerDirectionArrow;

	public LifeBar Lifebar { get { return m_Lifebar; } }
	public RespawnWindow RespawnWindow { get { return m_RespawnWindow; } }
	public UpgradeWindow UpgradeWindow { get { return m_UpgradeWindow; } }
	public Transform EnemyDirContainer { get { return m_EnemyDirContainer; } }
	public Transform Overlay { get { return m_Overlay; } }
	public Transform PlayerGoldPanel { get { return m_PlayerGoldPanel; } }
	public RectTransform PlayerDirectionArrow { get { return m_PlayerDirectionArrow; } }
}
