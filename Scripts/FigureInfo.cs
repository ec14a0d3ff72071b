using UnityEngine;

public class FigureInfo
{
	public enum UniverseType
	{
		ALL,
		MARVEL,
		DC,
		MANOFSTEEL,
		MANOFSTEEL_VILLAIN,
		PACIFICRIM,
		STARTREK,
		OTHERAPP,
		TDK,
		TDK_VILLAIN,
		NONE,
		GALLENIA
	};

	/// <summary>
	/// The three sticker slots default to HEAVY_ARMOR, LEADER and HIGH_SPEED when not given.
	/// </summary>
	public FigureInfo( int iId,
	                   string sName,
	                   string sPrefab,
	                   bool bAlly,
	                   UniverseType universe,
					   string sStoreId,
					   DialSettings.BuildType tSticker9 = DialSettings.BuildType.HEAVY_ARMOR,
					   DialSettings.BuildType tSticker10 = DialSettings.BuildType.LEADER,
					   DialSettings.BuildType tSticker11 = DialSettings.BuildType.HIGH_SPEED )
	{
		m_iId				= iId;
		m_sPrefabName 		= sPrefab;
		m_sDisplayName 		= sName;
		m_bIsAlly			= bAlly;
		m_universe			= universe;
        m_sStoreId          = sStoreId;
        m_sticker9          = tSticker9;
        m_sticker10         = tSticker10;
        m_sticker11         = tSticker11;
	}

	/// <summary>
	/// Gets the Figure ID.
	/// </summary>
	/// <value>Figure Game ID</value>
	public int Id
	{
		get { return m_iId; }
	}

	/// <summary>
	/// Gets the Figure Prefab Name
	/// </summary>
	/// <value>The Prefab name for this Figure</value>
	public string Prefab
	{
		get { return m_sPrefabName; }
	}

	/// <summary>
	/// Gets the Name of the Figure
	/// </summary>
	/// <value>The Name of the Figure</value>
	public string Name
	{
		get { return m_sDisplayName; }
	}


	/// <summary>
	/// Gets if this figure a Friendly Ally
	/// </summary>
	/// <value>True if Ally</value>
	public bool IsAlly
	{
		get { return m_bIsAlly; }
	}


	/// <summary>
	/// Gets or Sets the Targeted Build for this Figure
	/// </summary>
	/// <value>The Targeted Build</value>
	public DialSettings.BuildType TargetBuild
	{
		get { return m_targetBuild; }
		set { m_targetBuild = value;}
	}

    public DialSettings.BuildType Sticker9
    {
        get { return m_sticker9; }
        set { m_sticker9 = value; }
    }
    public DialSettings.BuildType Sticker10
    {
        get { return m_sticker10; }
        set { m_sticker10 = value; }
    }
    public DialSettings.BuildType Sticker11
    {
        get { return m_sticker11; }
        set { m_sticker11 = value; }
    }

	/// <summary>
	/// Gets the Universe that this Figure belongs to
	/// </summary>
	/// <value>The Universe</value>
	public UniverseType Universe
	{
		get { return m_universe; }
	}


    /// <summary>
    /// Gets the Store Id of this Figure
    /// </summary>
    /// <value>The Store Identifier</value>
    public string StoreId
    {
        get { return m_sStoreId; }
    }


    /// <summary>
    /// Looks in the hero folder first, then in the ally folder with an "_ally" suffix. Returns an
    /// empty string when neither prefab exists. A found prefab without a FigureBase component
    /// throws. Each read loads from Resources, so cache the result in hot paths.
    /// </summary>
    public string IconName
    {
        get
        {
            GameObject obj = Resources.Load<GameObject>("Figures/Heroes/" + m_sPrefabName);
            if (obj == null)
            {
                obj = Resources.Load<GameObject>("Figures/Allies/" + m_sPrefabName + "_ally");
            }

            if (obj == null)
            {
                return string.Empty;
            }

            return obj.GetComponent<FigureBase>().m_portraitName;
        }
    }
	
	private int						m_iId;
	private string 					m_sDisplayName;
	private string 					m_sPrefabName;
	private bool 					m_bIsAlly;
	/// <summary>
	/// This is not set by the constructor, so it holds the enum default until TargetBuild is
	/// assigned.
	/// </summary>
	private DialSettings.BuildType 	m_targetBuild;
    private string                  m_sStoreId;
    private UniverseType            m_universe;
    private DialSettings.BuildType  m_sticker9;
    private DialSettings.BuildType  m_sticker10;
    private DialSettings.BuildType  m_sticker11;
}
