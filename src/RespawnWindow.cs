/*
 * Death window that counts down m_RespawnTime seconds before enabling its respawn button. When
 * clicked, it hides and asks the character to respawn. Its upgrade button hands over to BoatUI's
 * upgrade window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RespawnWindow : MonoBehaviour
{
	[SerializeField] private Text m_Description;
	[SerializeField] private Button m_RespawnButton;
	[SerializeField] private Button m_UpgradeButton;

	private BoatCharacter m_Character;
	private int m_RespawnTime = 5;

	private BoatUI m_BoatUI;

	public void Init( BoatCharacter _Character, BoatUI _BoatUI )
	{
		m_Character = _Character;
		m_BoatUI = _BoatUI;
	}

	public void ActiveWindow()
	{
		gameObject.SetActive( true );
		StartCoroutine( UpdateWindow() );
		// Disabled after the coroutine has already written the first countdown line, and enabled
		// again only when the countdown ends.
		m_RespawnButton.interactable = false;
	}

	private void UpdateDescription( string _Description )
	{
		m_Description.text = _Description;
	}

	private IEnumerator UpdateWindow()
	{
		string description = "Restart available in {0}...";

		// With m_RespawnTime at 5, the text shows 5 down to 1, one second apart.
		for( int i = m_RespawnTime; i > 0; i-- )
		{
			UpdateDescription( string.Format(description, i ) );
			yield return new WaitForSeconds( 1.0f );
		}

		UpdateDescription( "Restart available" );
		m_RespawnButton.interactable = true;
	}

	public void HandleRespawnClick()
	{
		gameObject.SetActive( false );
		m_Character.SendRespawn();
	}

	public void HandleUpgradeClick()
	{
		m_BoatUI.ActiveUpgradeWindow();
	}
}
