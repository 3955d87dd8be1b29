/*
 * One upgradable stat row in the upgrade window. It shows a title with the level, a progress bar
 * and the next cost, spends gold through UpgradeWindow on click, and reports each new level
 * through a callback. Upgrading stops at the lower of its own max level and the window's current
 * limit, and UpdateMaxLevel re-enables the button when that limit rises.
 */
using UnityEngine;
using UnityEngine.UI;

public class StatPanel : MonoBehaviour
{
	[SerializeField] private Text m_Title;
	[SerializeField] private Scrollbar m_UpgradeBar;
	[SerializeField] private Button m_UpgradeButton;
	[SerializeField] private Text m_UpgradeText;
	[SerializeField] private Text m_CostText;
	[SerializeField] private Image m_GoldIcon;

	private UpgradeWindow m_UpgradeWindow;
	private System.Action<int> m_UpgradeCallBack;

	private int[] m_CostArray;

	private int m_MaxLevel;
	private int m_Level;
	private string m_TitleStr;

	private float m_BaseOffsetMinY;
	private float m_BaseOffsetMaxY;

	public int Level { get { return m_Level; } }

	public void Init( UpgradeWindow _UpgradeWindow, string _Title, int _MaxLevel, int[] _CostArray, System.Action<int> _UpgradeCallBack )
	{
		m_UpgradeWindow = _UpgradeWindow;
		m_UpgradeCallBack = _UpgradeCallBack;

		m_TitleStr = _Title;
		m_MaxLevel = _MaxLevel;
		m_CostArray = _CostArray;

		UpdateTitle();
		UpdateCost();

		// The base text offsets are saved so EnableUpgradeButton can restore them after
		// DisableUpgradeButton zeroes them.
		m_BaseOffsetMinY = m_UpgradeText.rectTransform.offsetMin.y;
		m_BaseOffsetMaxY = m_UpgradeText.rectTransform.offsetMax.y;
	}

	private void UpdateTitle()
	{
		// m_TitleStr is a format string; {0} receives the level.
		m_Title.text = string.Format( m_TitleStr, m_Level );
	}

	private void UpdateUpgradeBar()
	{
		// Fraction of the max level, e.g. level 1 of 4 gives 0.25; the float cast stops integer
		// division from giving 0.
		m_UpgradeBar.size = (float)m_Level / m_MaxLevel;
	}

	public void HandleUpgradeClick()
	{
		if( m_UpgradeWindow.GetPlayerGold() >= GetCost() )
		{
			m_UpgradeWindow.RemovePlayerGold( GetCost() );

			m_Level++;
			UpdateUpgradeBar();
			UpdateTitle();

			m_UpgradeCallBack( m_Level );

			// Once a cap is reached the cost is not read again, so a cost array with m_MaxLevel
			// entries covers every level; with costs {10, 20, 40} and a max of 3, levels 0 to 2
			// read those entries.
			if( ( m_Level >= m_UpgradeWindow.GetMaxStatLevelLimit() ) || ( m_Level >= m_MaxLevel ) )
			{
				DisableUpgradeButton();
			}
			else
			{
				UpdateCost();
			}
		}
		else
		{
			// Not enough gold, so the gold display is shaken instead.
			m_UpgradeWindow.TiltPlayerGold();
		}
	}

	public void UpdateMaxLevel()
	{
		// The button is re-enabled only when the level is below both caps.
		if( ( m_Level >= m_UpgradeWindow.GetMaxStatLevelLimit() ) || ( m_Level >= m_MaxLevel ) )
		{
			return;
		}

		EnableUpgradeButton();
	}

	public void UpdateCost()
	{
		m_CostText.text = GetCost().ToString();
	}

	private int GetCost()
	{
		return m_CostArray[ m_Level ];
	}

	private void DisableUpgradeButton()
	{
		m_UpgradeText.rectTransform.offsetMin = new Vector2( m_UpgradeText.rectTransform.offsetMin.x, 0.0f );
		m_UpgradeText.rectTransform.offsetMax = new Vector2( m_UpgradeText.rectTransform.offsetMax.x, 0.0f );
		m_UpgradeText.text = "Max level";
		m_UpgradeButton.interactable = false;

		m_CostText.gameObject.SetActive( false );
		m_GoldIcon.gameObject.SetActive( false );
	}

	private void EnableUpgradeButton()
	{
		m_UpgradeText.rectTransform.offsetMin = new Vector2( m_UpgradeText.rectTransform.offsetMin.x, m_BaseOffsetMinY );
		m_UpgradeText.rectTransform.offsetMax = new Vector2( m_UpgradeText.rectTransform.offsetMax.x, m_BaseOffsetMaxY );
		m_UpgradeText.text = "Upgrade";
		m_UpgradeButton.interactable = true;

		UpdateCost();
		m_CostText.gameObject.SetActive( true );
		m_GoldIcon.gameObject.SetActive( true );
	}
}
