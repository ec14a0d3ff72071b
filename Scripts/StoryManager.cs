using UnityEngine;
using System.Collections.Generic;
using System.Xml;

/// <summary> Holds info for displaying story pieces </summary>
[System.Serializable]
public class StoryStep
{
    public StoryStep()
    {
        m_iStringIds = new int[0];
    }

    public int[] m_iStringIds;          // uids for lines of text
    public string m_sId;

    /// <summary> Adds a new string to m_iStringIds/// </summary>
    public int AddString()
    {
        // Grows by one and appends id 0; the returned value is always 0.
        int[] newArray = new int[m_iStringIds.Length + 1];
        m_iStringIds.CopyTo(newArray, 0);
        newArray[m_iStringIds.Length] = 0;
        m_iStringIds = newArray;
        return m_iStringIds[m_iStringIds.Length - 1];
    }

    /// <summary>
    /// Removes an index from m_iStringIds
    /// </summary>
    /// <param name="iIndex"> uId to remove </param>
    public void RemoveString(int iIndex)
    {
        // Needs at least one entry; an out-of-range index drops nothing and overflows the smaller
        // array.
        int[] newArray = new int[m_iStringIds.Length - 1];
        int iNextIndex = 0;
        for (int i = 0; i < m_iStringIds.Length; ++i)
        {
            if (i == iIndex)
            {
                continue;
            }
            newArray[iNextIndex] = m_iStringIds[i];
            iNextIndex++;
        }
        m_iStringIds = newArray;
    }
}

/// <summary> Manages which steps to display and in which order </summary>
public class StoryManager : MonoBehaviour
{
    public StoryStep[] m_storySteps;
    public string m_stringFile = "strings.xml";

    // on start, load strings
    Dictionary<int, LocalizedString> m_strings;
    void Start()
    {
        m_strings = LoadStrings(m_stringFile);
    }

    /// <summary> Loads Dictionary of strings from a file </summary>
    /// <param name="sFile"> which file to load </param>
    public static Dictionary<int, LocalizedString> LoadStrings(string sFile = "strings.xml")
    {
        Dictionary<int, LocalizedString> strings = new Dictionary<int, LocalizedString>();
        // The path is built under Application.dataPath, so the file must exist at that location
        // when the game runs.
        string sPath = Application.dataPath + "/LORDAVIAAssets/Strings/" + sFile;
        XmlReader xmlReader = XmlReader.Create(sPath);
        XmlDocument xmlDoc = new XmlDocument();
        try
        {
            xmlDoc.Load(xmlReader);
            XmlElement root = xmlDoc.DocumentElement;
            foreach (XmlNode node in root.ChildNodes)
            {
                LocalizedString sString = new LocalizedString(node);
                // A duplicate id throws from Add and is caught below, so the whole load returns
                // null rather than a partial dictionary.
                strings.Add(int.Parse(node.Attributes["id"].Value), sString);
            }
            return strings;
        }
        catch (System.Exception ex)
        {
            Debug.Log(ex.Message);
            // Callers get null on any failure and must check for it before lookups.
            return null;
        }
    }

    /// <summary> returns m_storySteps </summary>
    public StoryStep[] GetStepList()
    {
        return m_storySteps;
    }

    /// <summary> adds a new story to m_storySteps </summary>
    public StoryStep AddStory()
    {
        // Assumes m_storySteps is already an array; a null array throws here.
        StoryStep[] newArray = new StoryStep[m_storySteps.Length + 1];
        m_storySteps.CopyTo(newArray, 0);
        newArray[m_storySteps.Length] = new StoryStep();
        m_storySteps = newArray;
        return m_storySteps[m_storySteps.Length - 1];
    }

    /// <summary> Returns a step from a string id </summary>
    /// <param name="iUId"> string id </param>
    /// <returns> resulting string </returns>
    public string GetSrting(int iUId)
    {
        // Both branches return null, so callers never receive text from this method.
        if (m_strings.ContainsKey(iUId))
        {
            return null;
        }
        return null;
    }
}
