/*
 * Describes one playable scenario placed in a scene: game mode, name, description, first scene,
 * level pack and store item. In the editor it draws a box gizmo tinted by game mode. Save and
 * LoadSavedScenario round-trip only the name, description, first scene and level pack through
 * PlayerPrefs, under keys built by GameSaveManager. IsUnlocked combines store ownership with a
 * required number of completed maps.
 */
using UnityEngine;

public class Scenario : MonoBehaviour
{
	public string m_sMainMenu = "MainMenu";
    public StartGameInfo.GameMode m_gameMode;
	public string m_sScenarioName;
    public string m_scenarioDescription;
    public string LevelPackName
    {
        get
        {
            return m_sLevelPackName;
        }
        set
        {
            m_sLevelPackName = value;
        }
    }
    protected string m_sLevelPackName = "VillainPacks/TestVillainPack";

	public float m_fDrawSize = 0.1f;
    public FigureInfo.UniverseType m_property;
	
	void OnDrawGizmos()
	{
		Gizmos.color = IconColor();
		// With the default size 0.1, the solid box is 0.08 × 0.18 × 0.08 inside a 0.1 × 0.2 × 0.1
		// wire box.
		Gizmos.DrawCube(transform.position,  new Vector3(m_fDrawSize * 0.8f, m_fDrawSize*1.8f, m_fDrawSize* 0.8f ) );
		Gizmos.color = new Color(1.0f, 0.0f, 0.0f, 0.5f);
		Gizmos.DrawWireCube (transform.position, new Vector3 (m_fDrawSize, m_fDrawSize*2.0f, m_fDrawSize));
		
		// Draw the icon
		if(m_sIconName.Length > 0)
		{
			Gizmos.DrawIcon(transform.position, m_sIconName, true);
		}
	}

    public string SceneToLoad
    {
        get
        {
            return m_sSceneToLoad;
        }
        set
        {
            m_sSceneToLoad = value;
        }
    }

    private string m_sSceneToLoad = string.Empty;

    public string m_sFirstScene;
    public string m_sIconName;

    public void Save(GameSaveManager gsm)
    {
        PlayerPrefs.SetString(gsm.GetGameSaveKey("scenario_name"), m_sScenarioName);
        PlayerPrefs.SetString(gsm.GetGameSaveKey("scenario_desc"), m_scenarioDescription);
        PlayerPrefs.SetString(gsm.GetGameSaveKey("scenario_scene1"), m_sFirstScene);
        PlayerPrefs.SetString(gsm.GetGameSaveKey("scenario_lvlpack"), m_sLevelPackName);
    }

    /// <summary>
    /// Returns null when no name was saved. Otherwise it builds a new Scenario object; fields other
    /// than the four saved strings keep their defaults, and a missing level pack key yields an
    /// empty string.
    /// </summary>
    public static Scenario LoadSavedScenario(GameSaveManager gsm)
    {
        string sSceneName = PlayerPrefs.GetString(gsm.GetGameSaveKey("scenario_name"), string.Empty);
        if (sSceneName == string.Empty)
        {
            return null;
        }

        GameObject scenarioObj = new GameObject("Scenario");
        Scenario newScenario = scenarioObj.AddComponent<Scenario>();

        newScenario.m_sScenarioName = sSceneName;
        newScenario.m_scenarioDescription = PlayerPrefs.GetString(gsm.GetGameSaveKey("scenario_desc"), string.Empty);
        newScenario.m_sFirstScene = PlayerPrefs.GetString(gsm.GetGameSaveKey("scenario_scene1"), string.Empty);
        newScenario.m_sLevelPackName = PlayerPrefs.GetString(gsm.GetGameSaveKey("scenario_lvlpack"), string.Empty);

        return newScenario;
    }
	
	/// <summary>
	/// KOTH is green, PLAYGROUND red, SURVIVAL blue; any other mode stays yellow.
	/// </summary>
	public Color IconColor()
	{
		Color retColor = Color.yellow;
		switch(m_gameMode)
		{
		case StartGameInfo.GameMode.KOTH: {
			retColor = Color.green;
			break; }
		case StartGameInfo.GameMode.PLAYGROUND: {
			retColor = Color.red;
			break; }
		case StartGameInfo.GameMode.SURVIVAL: {
			retColor = Color.blue;
			break; }
		}
		return retColor;
	}

    /// <summary>
    /// Counts as bought when no store id is set or the store has no persistent item for it.
    /// </summary>
    public bool IsBought()
    {
		if (string.IsNullOrEmpty(m_sStoreItemId))
		{
			return true;
		}

        StoreItemPersistant storeItemP = StoreManager.Instance.GetStoreItem(m_sStoreItemId) as StoreItemPersistant;
		if (storeItemP == null)
		{
			return true;
		}

        return storeItemP.IsBought();
    }
    public string m_sStoreItemId;

    public bool IsUnlocked()
    {
        if (!IsBought())
        {
            return false;
        }

        // For example, with m_iSetCompletedCount 3 and two maps completed, the scenario stays
        // locked.
        if( ScoreManager.GetMapCompletedCount() < m_iSetCompletedCount  )
        {
            return false;
        }

        return true;
    }

    public bool IsCompleted()
    {
        return ScoreManager.IsMapCompleted( m_sFirstScene );
    }

    public int m_iSetCompletedCount; 
    public int m_mapListPosition;
}
