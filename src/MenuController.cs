/*
 * Menu buttons that start networking: Host creates a server and a client, while Join creates only
 * a client. Both hide the buttons, show a waiting text and run a coroutine that animates dots,
 * then destroys the client and restores the buttons. A client that connects in the meantime loads
 * the game scene, which destroys this menu and stops the coroutine.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MenuController : MonoBehaviour
{
    [SerializeField]
    private GameObject m_ClientPrefab;
    [SerializeField]
    private GameObject m_ServerPrefab;

    [SerializeField]
    private Button m_Host;
    [SerializeField]
    private Button m_Join;

    [SerializeField]
    private Text m_Text;

    private GameObject m_Client;


    public void Host()
    {
        // The server instance is not kept, so ending the wait destroys only the client.
        GameObject.Instantiate(m_ServerPrefab);
        m_Client = GameObject.Instantiate(m_ClientPrefab);
        WaitServer();
    }
    
    public void Join()
    {
        m_Client = GameObject.Instantiate(m_ClientPrefab);
        WaitServer();
    }

    private void WaitServer()
    {
        m_Host.gameObject.SetActive(false);
        m_Join.gameObject.SetActive(false);
        m_Text.gameObject.SetActive(true);

        StartCoroutine(WaitServerResponse());
    }

    private IEnumerator WaitServerResponse()
    {
        float timeStart = Time.time;
        float waitTime = 5.0f;

        // Time is checked only between cycles of 1.2 s each (three dots at 0.3 s, one more 0.3 s
        // wait, then the three dots are trimmed). The fourth cycle ends at 4.8 s, still under 5,
        // so the loop exits at 6.0 s.
        while(Time.time < timeStart + waitTime)
        {
            for (int i = 0; i < 3; i++)
            {
                yield return new WaitForSeconds(0.3f);
                m_Text.text += ".";
            }
            yield return new WaitForSeconds(0.3f);
            m_Text.text = m_Text.text.Substring(0, m_Text.text.Length - 3);
        }

        GameObject.Destroy(m_Client);
        m_Host.gameObject.SetActive(true);
        m_Join.gameObject.SetActive(true);
        m_Text.gameObject.SetActive(false);
    }
}
