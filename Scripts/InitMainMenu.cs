/*
 * Clears the save-game flag and loads the player identifier. After m_fRateAppPause seconds, it
 * creates an AppRatingManager once and runs its main-menu checks.
 */
using UnityEngine;

public class InitMainMenu : MonoBehaviour
{
    public float m_fRateAppPause = 3.0f;

    private bool m_bNeedRateApp = true;
	
	void Start()
	{
		GameState gsGame = Utils.GetGameState();
		if (gsGame != null)
			gsGame.IsSaveGame = false;
		
        StartCoroutine(PlayerIdentifier.LoadIdentifier());
    }

    // Update is called once per frame
    void Update()
    {
        if (!m_bNeedRateApp)
            return;
        
        // The timer counts down in real frame time, so the default of 3 seconds is about 180
        // frames at 60 fps.
        m_fRateAppPause -= Time.deltaTime;
        if (m_fRateAppPause <= 0.0f)
        {
            // The flag is cleared before the GameState check, so the rating check is attempted
            // only once even when no GameState exists.
            m_bNeedRateApp = false;
            
            GameState gameState = Utils.GetGameState();
            if (gameState == null)
                return;

            GameObject arGo = new GameObject("AppRatingManager");
            AppRatingManager arm = arGo.AddComponent<AppRatingManager>();
            arm.MainMenuChecks();
        }
    }
	
	private void Message(string sMessage)
	{
		Debug.Log("Main camera message: " + sMessage);
	}	
}
