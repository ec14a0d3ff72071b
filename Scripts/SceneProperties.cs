/*
 * Marks a scene in the editor with a white box gizmo and an optional icon. It also caches the
 * scene's Scenario and GameState, searching with FindObjectOfType on first use.
 */
using UnityEngine;

public class SceneProperties : MonoBehaviour
{
    public string m_sNextScene;
    public string m_sIconName;
	public float m_fDrawSize = 0.1f;
	
	void OnDrawGizmos()
	{
		Gizmos.color = Color.white;
		Gizmos.DrawCube(transform.position,  new Vector3(m_fDrawSize * 0.8f, m_fDrawSize*1.8f, m_fDrawSize* 0.8f ) );
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		Gizmos.DrawWireCube (transform.position, new Vector3 (m_fDrawSize, m_fDrawSize*2.0f, m_fDrawSize));
		
		// Draw the icon
		if(m_sIconName.Length > 0)
		{
			Gizmos.DrawIcon(transform.position, m_sIconName, true);
		}
	}

    private Scenario m_currScenario = null;
    private GameState m_gameState = null;

    protected Scenario GetScenario()
    {
        // The search is repeated on each call while no Scenario is found.
        if (m_currScenario == null)
        {
            m_currScenario = (Scenario)FindObjectOfType(typeof(Scenario));
        }

        return m_currScenario;
    }

    protected GameState GetGameState()
    {
        if(m_gameState == null)
        {
            m_gameState = (GameState)FindObjectOfType(typeof(GameState));
        }

        return m_gameState;
    }
}
