/*
 * Shows the connected player count, creating the text from a prefab under this object on the first
 * update and reusing it after that.
 */
using UnityEngine;
using UnityEngine.UI;

public class ServerUI : MonoBehaviour
{
	private Text m_ConnectedPlayers;

	[SerializeField] private GameObject m_UIPrefab;

	public void UpdateConnectedPlayers( int _Players )
	{
		if( m_ConnectedPlayers == null )
		{
			GameObject playerUI = Instantiate( m_UIPrefab );
			playerUI.transform.SetParent( transform );
			m_ConnectedPlayers = playerUI.GetComponentInChildren<Text>();
		}

		m_ConnectedPlayers.text = "Player connected : " + _Players;
	}
}
