/*
 * Shows one map tile for a scenario: its name, map image, an objective flag, and a locked,
 * completed or open look. Assigning MapInfo redraws the tile right away, and button presses are
 * sent to the enclosing map selection screen.
 */
using UnityEngine;

public class NewMapItem : MonoBehaviour {

	public UITexture m_mapImage;
	public UILabel m_nameLabel;
	public GameObject m_lockedIcon;
	public GameObject m_completedIcon;
	public GameObject m_objectiveFlag;

	public GameObject m_selectedIcon;
	
	protected Scenario m_scenario;

	// Use this for initialization
	void Start () {
		UIButtonMessage msg = GetComponent<UIButtonMessage>();
		if(msg)
		{
			// Needs a SelectMap among the parents whenever a button message is present.
			msg.target = NGUITools.FindInParents<SelectMap>(gameObject).gameObject;
		}

		NGUITools.SetActive(m_selectedIcon,false);
	}
	
    public void UpdateDisplay()
    {
        // Nothing is drawn until a scenario has been assigned.
        if (m_scenario == null)
        { return; }

        m_nameLabel.text = m_scenario.m_sScenarioName;
        m_mapImage.mainTexture = Resources.Load("Map Images/" + m_scenario.m_sFirstScene) as Texture;
		NGUITools.SetActive(m_objectiveFlag,false);
		
		//Checks if it is a required map
		string[] fakeMaps = ObjectiveManager.GetRequiredMaps();
		// The flag is shown when the scenario's first scene is in the required map list.
		foreach(string map in fakeMaps)
		{
			if(map == m_scenario.m_sFirstScene)
			{
				NGUITools.SetActive(m_objectiveFlag,true);
				break;
			}
		}

        // Locked takes priority over completed; only locked tiles use the desaturating shader, and
        // the others switch back to the plain texture shader.
        if (!m_scenario.IsUnlocked())
        {
			NGUITools.SetActive(m_lockedIcon,true);
			NGUITools.SetActive(m_completedIcon,false);
            m_nameLabel.color = new Color(0, 130, 240);
			m_mapImage.material.shader = Shader.Find("MFV/desaturate");
		}
		else if(m_scenario.IsCompleted())
		{
			NGUITools.SetActive(m_lockedIcon,false);
			NGUITools.SetActive(m_completedIcon,true);
			m_mapImage.material.shader = Shader.Find("Unlit/Texture");
			m_nameLabel.color = new Color(0, 130, 240);
		}
        else
        {
			NGUITools.SetActive(m_lockedIcon,false);
			NGUITools.SetActive(m_completedIcon,false);
			m_mapImage.material.shader = Shader.Find("Unlit/Texture");
            m_nameLabel.color = Color.white;
        }

    }
	
	public Scenario MapInfo
	{
		get
		{
			return m_scenario;
		}
		set
		{
			m_scenario = value;
			UpdateDisplay();
		}
	}

	public bool Selected
	{
		set
		{
			if(value)
			{
				NGUITools.SetActive(m_selectedIcon,true);
			}
			else
			{
				NGUITools.SetActive(m_selectedIcon,false);
			}
		}
	}
	
	public bool IsMapPurchased()
	{
		return m_scenario.IsBought ();
	}
	
	public bool IsMapUnlocked()
	{
		return m_scenario.IsUnlocked ();
	}
	
	public StoreItemDetails GetStoreItem()
	{
		// A scenario with no store id has no store item, and null is returned.
		if(string.IsNullOrEmpty(m_scenario.m_sStoreItemId))
		{return null;}
		
		return StoreManager.Instance.GetStoreItem(m_scenario.m_sStoreItemId);
	}
}
