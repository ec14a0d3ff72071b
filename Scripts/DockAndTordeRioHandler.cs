/*
 * Turns figure readings from two sources into an index in FigureManager's figure list: a code
 * string polled from a DockInterface, and an integer id polled from a FigureID component. Each
 * frame, Update passes the dock string to InterpretFigCode and the id to InterpretFigID. A match
 * stores the list index, sticker and source in shared fields and raises m_bNewFigure, which
 * HaveNewFigure clears when read. Ids that match no listed figure are retried once through
 * m_idMap, so Start must run before that fallback.
 */
using UnityEngine;
using System.Collections.Generic;

public class DockAndTordeRioHandler : MonoBehaviour
{
    /// <summary>
    /// Fallback table from an id with no entry in the figure list to another id that is searched
    /// instead; filled once in Start.
    /// </summary>
    private Dictionary<int, int> m_idMap;

    // Listener objects
    private DockInterface m_dockListener;
    private FigureID m_figureID;

    // Result variables
    private int m_iFigure;
    /// <summary>
    /// The figure index above and this sticker stay -1 until a match; the sticker is also -1 for id
    /// detections, mapped fallbacks and dial values whose table entry is -1.
    /// </summary>
    private int m_iSticker;
    private bool m_bNewFigure;
    /// <summary>
    /// Set by dock-code matches, cleared by id matches and ResetFigure.
    /// </summary>
    private bool m_bFromDock;
    
    // Testing variables
    private string teststr;
    
    /// <summary>
    /// Indexed by the first hex digit of a dock code; fromHex yields 0 to 15, so every dial value
    /// lands inside the 16 entries.
    /// </summary>
    int[] m_dialToSticker = new int[16] { 3, -1, -1, 8, -1, 2, 9, -1, 5, 4, 7, 6, 1, 12, 11, 10 };

    private void Start()
    {
        Debug.Log("DockAndTordeRioHandler >> Start");

        //  Initialize map
        m_idMap = new Dictionary<int, int>();

        // Add data into map

        m_idMap.Add(2, 1048579);
        // Add throws on a repeated key, so each source id may appear only once; several keys may
        // share one target.
        m_idMap.Add(1, 1048579);
        m_idMap.Add(131076, 1048579);

        m_idMap.Add(65537, 1048580);
        m_idMap.Add(65538, 1048580);
        m_idMap.Add(65539, 1048580);
        m_idMap.Add(65540, 1048580);
        m_idMap.Add(65541, 1048580);
        m_idMap.Add(65542, 1048580);
        m_idMap.Add(65543, 1048580);
        m_idMap.Add(65544, 1048580);
        
        m_idMap.Add(65545, 1048577);

        m_idMap.Add(131073, 1048581);
        m_idMap.Add(131074, 1048581);
        m_idMap.Add(131075, 1048581);

        m_idMap.Add(135169, 1048579);
        m_idMap.Add(135170, 1048579);
        m_idMap.Add(135175, 1048579);

        m_idMap.Add(196612, 1048582);
        m_idMap.Add(196613, 1048582);
        m_idMap.Add(196614, 1048582);

        m_idMap.Add(196615, 1048583);
        m_idMap.Add(196616, 1048583);
        m_idMap.Add(196617, 1048583);

        // Initialize necessary variables
		m_iFigure = -1;
		m_iSticker = -1;
		m_bNewFigure = false;
        m_bFromDock = false;
		
        // Find dock interface listener
		m_dockListener = (DockInterface)FindObjectOfType(typeof(DockInterface));
		// Reuses a DockInterface already in the scene; otherwise it adds one to a new object and
		// finds it again by type.
		if (!m_dockListener)
		{
			GameObject goListener = new GameObject("Dock Listener");
			goListener.AddComponent("DockInterface");
			m_dockListener = (DockInterface)FindObjectOfType(typeof(DockInterface));
		}

        // Find figure ID listener
        m_figureID = (FigureID)FindObjectOfType(typeof(FigureID));
        if (!m_figureID)
        {
            GameObject goListener = new GameObject("Figure Listener");
            goListener.AddComponent("FigureID");
            m_figureID = (FigureID)FindObjectOfType(typeof(FigureID));
        }

		// Startt listening to dock
		m_dockListener.StartListen();
        m_figureID.Init();

        // Set DPI
        m_figureID.SetDPI(DeviceUtils.GetDPI());
    }

    public void SetTest(string str)
    {
        teststr = str;
    }

    private void Update()
    {
		if (!m_dockListener)
			return;
		
		// The dock reading is checked before the figure id, so if both match different figures in
		// one frame, the id's figure is what stays stored.
		string sFigCode = m_dockListener.GetDockResult();

        // Testing
        if (teststr != null)
        {
            // A SetTest string replaces the dock reading for exactly one frame.
            sFigCode = teststr;
            teststr = null;
        }
		
		// Check figure code for new result
		int result = InterpretFigCode(sFigCode);
		if (result >= 0)
		{
		}

        int iFigID = m_figureID.GetFigureID();
        result = InterpretFigID(iFigID);
        if (result >= 0)
        {
        }
    }

	public void ResetFigure()
	{
		m_bNewFigure = false;
		m_bFromDock = false;
		m_iFigure = -1;
		m_iSticker = -1;
	}

    public bool HaveNewFigure()
    {
        // Consumes the flag: true once per new detection, then false until another detection.
        if (m_bNewFigure)
        {
            m_bNewFigure = false;
            return true;
        }

        return false;
    }
		
    public bool DetectFromDock()
    {
        return m_bFromDock;
    }

	public int GetFigureIndex()
	{
		return m_iFigure;
	}

	public int GetFigureSticker()
	{
		return m_iSticker;
	}

    public int InterpretFigID(int iFigID)
    {
        // Only ids 1 to 20 are translated; lower ids stop here and unlisted ones stop after the
        // switch.
        if (iFigID < 1)
        {
            return -1;
        }

        // Translate main number if needed
        int mainNumber = -1;
        // E.g. id 18 becomes 2; if no listed figure has Id 2, m_idMap turns it into 1048579 and
        // the list is searched again.
        switch (iFigID)
        {
            case 1: mainNumber = 65543; break;
            case 2: mainNumber = 65544; break;
            case 3: mainNumber = 65545; break;
            case 4: mainNumber = 135169; break;
            case 5: mainNumber = 65542; break;
            case 6: mainNumber = 1048578; break;
            case 7: mainNumber = 1048578; break;
            case 8: mainNumber = 65538; break;
            case 9: mainNumber = 65540; break;
            case 10: mainNumber = 1048578; break;
            case 11: mainNumber = 131076; break;
            case 12: mainNumber = 131074; break;
            case 13: mainNumber = 135170; break;
            case 14: mainNumber = 65541; break;
            case 15: mainNumber = 196612; break;
            case 16: mainNumber = 1048583; break;
            case 17: mainNumber = 135175; break;
            case 18: mainNumber = 2; break;
            case 19: mainNumber = 1; break;
            case 20: mainNumber = 131076; break;
        }
        if (mainNumber == -1)
        {
            return -1;
        }

        // Find figure id index
        List<FigureInfo> list = FigureManager.GetFigureList();
        int count = list.Count;
        for (int i = 0; i < count; ++i)
        {
            if (list[i].Id == mainNumber)
            {
                Debug.Log("DockAndTabHandler: [TordeRio] " + list[i].Name);

                // Only a change of figure raises m_bNewFigure; this source carries no sticker, so
                // the sticker resets to -1 and the detection is marked as not from the dock.
                if (m_iFigure != i)
                {
                    m_iFigure = i;
                    m_iSticker = -1;
                    m_bNewFigure = true;
                    m_bFromDock = false;
                }

                return -1;
            }
        }
        
        // Try to convert the figure code into one available, if not return fail
        int convertResult;
        // With no map entry, or with a mapped id that is also missing from the list, the stored
        // figure is left unchanged.
        if (m_idMap.TryGetValue(mainNumber, out convertResult))
        {
            mainNumber = convertResult;

            // Find figure id again
            for (int i = 0; i < count; ++i)
            {
                if (list[i].Id == mainNumber)
                {
                    Debug.Log("DockAndTabHandler: [TordeRio] " + list[i].Name);

                    if (m_iFigure != i)
                    {
                        m_iFigure = i;
                        m_iSticker = -1;
                        m_bNewFigure = true;
                        m_bFromDock = false;
                    }

                    return -1;
                }
            }
        }
        
        return -1;
    }

    private int fromHex(char cValue)
    {
        // Reads a hex digit in either case; any other character counts as 0 instead of failing.
        if (cValue >= '0' && cValue <= '9')
        {
            return (int)cValue - '0';
        }
        if (cValue >= 'A' && cValue <= 'F')
        {
            return (int)cValue - 'A' + 10;
        }
        if (cValue >= 'a' && cValue <= 'f')
        {
            return (int)cValue - 'a' + 10;
        }

        return 0;
    }

    public int InterpretFigCode(string sFigCode)
    {
        if (sFigCode == null || sFigCode.Length < 1)
        {
            return -1;
        }

        // Check ID header
        int idLoc = sFigCode.IndexOf('[');
        if (idLoc == -1)
        {
            return -1;
        }

        // Make sure last check is correct
        int endLoc = idLoc + 6 + 1;
        if (sFigCode.Length <= endLoc)
        {
            return -1;
        }
        if (sFigCode[endLoc] != ']')
        {
            return -1;
        }

        // Convert figure code into decimal 
        int dial = fromHex(sFigCode[idLoc + 1]);
        int msb = fromHex(sFigCode[idLoc + 2]);
        int lsb = fromHex(sFigCode[idLoc + 3]) << 12 | fromHex(sFigCode[idLoc + 4]) << 8;
        lsb += fromHex(sFigCode[idLoc + 5]) << 4 | fromHex(sFigCode[idLoc + 6]);

        // Check to make sure junk pattern wasn't sent
        if (dial == 0 && msb == 0 && lsb == 0)
        {
            return -1;
        }

        if (dial == 0 && msb == 0 && lsb == 0xffff)
        {
            return -1;
        }

        // Determine sticker placement
        int sticker = m_dialToSticker[dial];
	
        // Figure out which figure it is
        int iCode = (msb << 16) + lsb;
        List<FigureInfo> list = FigureManager.GetFigureList();
		int count = list.Count;
        for (int i = 0; i < count; ++i)
        {
            if (list[i].Id == iCode)
            {
				Debug.Log("DockAndTabHandler: [Dock] " + list[i].Name);
				
				// A direct match counts as new when either the figure or the sticker changes, so
				// the same figure read with another dial raises m_bNewFigure again.
				if (m_iFigure != i || m_iSticker != sticker)
				{					
					Debug.Log("DockAndTabHandler: Sticker is " + sticker);

					m_iFigure = i;
					m_iSticker = sticker;
					m_bNewFigure = true;
					m_bFromDock = true;
				}

				return -1;
            }
        }

		// Try to convert the figure code into one available, if not return fail
		int convertResult;
		// The mapped fallback drops the dial's sticker to -1 and raises the flag only when the
		// figure changes.
		if (m_idMap.TryGetValue(iCode, out convertResult))
		{
			iCode = convertResult;
			
			// Find figure id again
			for (int i = 0; i < count; ++i)
	        {
	            if (list[i].Id == iCode)
	            {
					Debug.Log("DockAndTabHandler: [Dock] " + list[i].Name);
					
					if (m_iFigure != i)
					{
						m_iFigure = i;
						m_iSticker = -1;
						m_bNewFigure = true;
						m_bFromDock = true;
					}
					
					return -1;
	            }
	        }
		}
		
        return -1;
    }

    public void Remove()
    {
        // Stops the dock listener before removing it, then removes the figure listener and
        // destroys this handler's own GameObject.
        if (m_dockListener)
        {
            m_dockListener.StopListen();
            m_dockListener.Remove();
        }

        if (m_figureID)
        {
            m_figureID.Remove();
        }

		Destroy(this.gameObject);
    }

}
