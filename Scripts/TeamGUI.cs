/*
 * Draws an immediate-mode team menu near the top right of the screen. Its Team button expands into
 * a box with one button for the player character, one per teammate and a Close button. Choosing a
 * character turns off the IsometricCamera on GameState's current camera owner, turns on that
 * character's camera and makes it the owner. Start fixes the button and menu sizes, and the Team
 * click recomputes the menu height from the team size. GetGameState finds the scene's GameState
 * and caches it.
 */
using UnityEngine;

public class TeamGUI : MonoBehaviour
{
	public int m_iButtonTotal = 1; // i.e., Characters + 2 (one for Team, the other for Player Character)
	bool m_bShowTeam = false;
	
	int m_iCurrMenuW;
	int m_iCurrMenuH;
	int m_iMinMenuW;
	int m_iMinMenuH;
	public int m_iMaxMenuW;
	public int m_iMaxMenuH;

	int m_iButtonW;
	int m_iButtonH;
	Rect m_tempRect;
	
	GameState m_gameState;
	
    void	Start ()
    {
		m_iButtonW = 175;
		m_iButtonH = 75;
		
		m_iMinMenuW = m_iButtonW + 20;
		m_iMinMenuH = m_iButtonH + 20;
		
		m_iMaxMenuW = m_iButtonW + 20;
		m_iMaxMenuH = (m_iButtonH * m_iButtonTotal) + (m_iButtonTotal * 10);
		
		m_iCurrMenuW = m_iMinMenuW;
		m_iCurrMenuH = m_iMinMenuH;
   }
	
	void	OnGUI_dont_use ()
	{
		// The area sits one menu width left of the right edge and is as wide and tall as the
		// current menu size.
		m_tempRect.Set (Screen.width - (m_iCurrMenuW * 2), 0, m_iCurrMenuW, m_iCurrMenuH);
		GUILayout.BeginArea (m_tempRect);	
		
		m_tempRect.Set (0, 0, m_iCurrMenuW, m_iCurrMenuH);
		if (m_bShowTeam == true)
		{
			int iNumButtons = 0;
			int iSpacing = (iNumButtons-1) * 10;
			
			if (GetGameState () && GetGameState ().TeamSize > 0)
			{
				GUI.Box (m_tempRect, "Team:");
				++iNumButtons;
				
				iSpacing = (iNumButtons-1) * 10;
				
				// Button row n sits at y = 75n + 10(n − 1), centred horizontally, with row 0 taken
				// by the box label; the player is row 1 at y = 75.
				m_tempRect.Set ((m_iCurrMenuW / 2) - (m_iButtonW / 2), (m_iButtonH * iNumButtons) + iSpacing, m_iButtonW, m_iButtonH);
				GameObject playerObj = GetGameState ().PlayerChar;
				if (GUI.Button (m_tempRect, playerObj.name))
				{
					GetGameState ().MenuClick = true;
					GetGameState ().WhoseCamera.GetComponent<IsometricCamera> ().IsActive = false;
					playerObj.GetComponent<IsometricCamera> ().IsActive = true;
					GetGameState ().WhoseCamera = playerObj;
				}
				
				for (int i = 0; i < GetGameState ().TeamSize; ++i)
				{
					++iNumButtons;
					
					iSpacing = (iNumButtons-1) * 10;
					
					m_tempRect.Set ((m_iCurrMenuW / 2) - (m_iButtonW / 2), (m_iButtonH * iNumButtons) + iSpacing, m_iButtonW, m_iButtonH);
					GameObject teammate = GetGameState ().NextTeammate ();
					if (GUI.Button (m_tempRect, teammate.name))
					{
						GetGameState ().MenuClick = true;
						GetGameState ().WhoseCamera.GetComponent<IsometricCamera> ().IsActive = false;
						teammate.GetComponent<IsometricCamera> ().IsActive = true;
						GetGameState ().WhoseCamera = teammate;					
					}					
				}
				
			}
			else
			{
				GUI.Box (m_tempRect, "No team");
			}
			
			++iNumButtons;
			
			iSpacing = (iNumButtons-1) * 10;
			
			m_tempRect.Set ((m_iCurrMenuW / 2) - (m_iButtonW / 2), (m_iButtonH * iNumButtons) + iSpacing, m_iButtonW, m_iButtonH);
			if (GUI.Button (m_tempRect, "Close"))
			{
				// Shrinks back to one row; the width does not change, because the minimum and
				// maximum widths are equal.
				m_iCurrMenuW = m_iMaxMenuW;
				m_iCurrMenuH = m_iMinMenuH;
				m_bShowTeam = false;
				if (GetGameState ())
				{
					GetGameState ().MenuClick = true;
				}
			}
		}
		else
		{
			if (GUI.Button (m_tempRect, "Team"))
			{
				if (GetGameState ())
				{
					GetGameState ().MenuClick = true;
					// Rows are the teammates plus the box label, the player and Close, or just the
					// label and Close with no team. Example: a team of 2 gives a total of 5, so
					// the height is 5 × 75 + 5 × 10 = 425.
					m_iButtonTotal = GetGameState ().TeamSize;
					if (m_iButtonTotal > 0)
					{
						m_iButtonTotal = m_iButtonTotal + 3;
					}
					else
					{
						m_iButtonTotal = m_iButtonTotal + 2;
					}
				}
						
				m_iMaxMenuH = (m_iButtonH * m_iButtonTotal) + (m_iButtonTotal * 10);
				m_iCurrMenuW = m_iMaxMenuW;
				m_iCurrMenuH = m_iMaxMenuH;
				m_bShowTeam = true;
			}
		}
		
		GUILayout.EndArea ();
	}
	
	GameState	GetGameState ()
	{
		// Unity's object test is false for a missing or destroyed GameState, so the scene is
		// searched again in either case.
		if (!m_gameState)
		{
			m_gameState = (GameState)FindObjectOfType(typeof(GameState));
		}
		return m_gameState;
	} // end GetGameState method
}
