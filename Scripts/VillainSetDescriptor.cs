/*
 * Describes one villain set that can be bought and unlocked, with its price, store id, difficulty,
 * icons and prerequisite sets. Ownership is kept in PlayerPrefs under "villainset.<object
 * name>.isbought", while progress and scores come from ScoreManager under "VillainPacks/<object
 * name>". A set counts as available when it is owned and its prerequisites are done.
 */
using System.Xml.Serialization;
using System;
using UnityEngine;

public class VillainSetDescriptor : MonoBehaviour
{
	private const string ISBOUGHT = ".isbought";
    public string Name;
    public enum Difficulty 
    { 
        EASY, 
        MEDIUM,
        HARD,
        EXTREME
    }
    ;
    public Difficulty m_difficulty;
    public float Price;
    public string StoreId;
    public FigureInfo.UniverseType Universe;
    public string[] VillanIcons;
    public bool m_bDontDisplay;
    public VillainSetDescriptor[] m_setPrereqs;
    public bool m_requireAllPrereqs = false;
    
    public string SavePath
    {
    	// Built from the GameObject name, so renaming the object changes the key and a saved
    	// purchase is no longer found.
    	get { return "villainset." + gameObject.name; }
    }
    public string NamePath
    {
    	get { return "VillainPacks/" + gameObject.name; }
    }
    
    protected string BoughtPath() { return SavePath + ISBOUGHT; }
    
    public bool IsBought()
    {
	    if (Price == 0)
	    {
	    	// Mark as bought so that price change doesn't hide it later.
	        if (!PlayerPrefs.HasKey(BoughtPath()))
	        {
	        	PlayerPrefs.SetInt(BoughtPath(), 1);
	        	PlayerPrefs.Save();
	        }
	        
	        return true;
	    }
	    // Only the key's existence matters; its stored value is never read.
	    return PlayerPrefs.HasKey(BoughtPath());
    }
    
    public void Buy()
    {
    	// Unlike IsBought, this does not call PlayerPrefs.Save, so the write stays in memory until
    	// PlayerPrefs is next saved.
    	PlayerPrefs.SetInt(BoughtPath(), 1);
    }
    
    public string GetCompletion(string sMap, ArenaManager.ArenaType mode)
    {
    	if(!IsBought())
    		return "BUY NOW";
    	
    	switch(mode)
    	{
    		case ArenaManager.ArenaType.Survival: {
    			int done = ScoreManager.GetBossesDefeated(sMap, mode, NamePath);
    			// Percentage of the set's bosses beaten, one boss per icon, e.g. 3 of 4 gives
    			// "75%".
    			return ((done / (float)VillanIcons.Length) * 100) + "%";
    		}
    		case ArenaManager.ArenaType.KingOfTheHill:
    			return ScoreManager.GetHighScore(sMap, mode, NamePath).ToString();
    		// Modes other than these two show an empty string.
    		default: return String.Empty;
    	}
    }
    
    public bool IsPrereqDone(string sMap, ArenaManager.ArenaType mode)
    {
		// Set when any prerequisite is still unfinished.
		bool prereqFound = false;
    	foreach(VillainSetDescriptor reqset in m_setPrereqs)
    	{
			// Looks up the prerequisite by its object name in the same "VillainPacks/" form as
			// NamePath; a prerequisite is done once its defeated bosses reach its icon count.
			if (ScoreManager.GetBossesDefeated(sMap, mode, "VillainPacks/" + reqset.name) >= reqset.VillanIcons.Length)
			{
				// With m_requireAllPrereqs off, one finished prerequisite is enough and the method
				// returns here.
				if (!m_requireAllPrereqs)
				{
					return true;
				}
			}
			else
			{
				prereqFound = true;
			}
		}
        // True only when no prerequisite was left unfinished, and an empty list gives true; e.g.
        // requiring all of two sets, one of them unfinished, gives false.
        return !prereqFound;
    }
    
    public int GetScore(string sMap, ArenaManager.ArenaType mode)
    {
    	return ScoreManager.GetHighScore(sMap, mode, NamePath);
    }
    
    public HighScoreEntry[] GetHighScores(string sMap, ArenaManager.ArenaType mode)
    {
    	return ScoreManager.GetHighScoreList(sMap, mode, NamePath);
    }
    
    public bool IsAvailable(ArenaManager.ArenaType mode)
    {
    	return IsBought() && IsPrereqDone(String.Empty, mode);
    }
    
    public StoreItemDetails GetStoreItem()
    {
    	return StoreManager.Instance.GetStoreItem(StoreId);
    }
}
