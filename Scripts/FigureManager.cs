/*
 * Keeps a static catalog of figure entries, filtered by the current property, and shows a main
 * figure and an optional ally figure on two platform containers. Every selection path (stepping
 * with ReadDockForMain or ReadDockForAlly, picking by index or by entry) ends in SelectFigure.
 * SelectFigure either reuses an instance preloaded and parked off screen, or loads a prefab from
 * Resources, then parents it to the slot's container, swaps the platform particle and notifies a
 * listener. The chosen indices and build types are static, so Start re-selects them after a scene
 * reload and RestoreBuilds reapplies the builds. While no main figure is chosen, Update steps a
 * hologram preview every 10 seconds, and m_editing routes the generic edit calls to the main or
 * ally slot.
 */
using System.Collections.Generic;
using UnityEngine;

public class FigureManager : MonoBehaviour
{
    /// <summary>
    /// Main-slot prefabs load from this folder plus the entry's Prefab. Ally-slot prefabs load from
    /// m_sAllyLocation plus Prefab plus "_ally".
    /// </summary>
    public string m_sFigureLocation = "Figures/Heroes/";
    public string m_sAllyLocation = "Figures/Allies/";

    /// <summary>
    /// Camera pose handed to MenuManager.OpenEditFigure by StartEditMain; the ally pair below is
    /// used by StartEditAlly.
    /// </summary>
    public Vector3 m_cameraEditMainFig;
    public float m_cameraEditMainRotation;
    public Vector3 m_cameraEditAllyFig;
    public float m_cameraEditAllyRotation;
    
    /// <summary>
    /// Assigned in Start, so Instance is null until a manager has started, and it points at
    /// whichever manager started last.
    /// </summary>
    private static FigureManager m_instance;

    /// <summary>
    /// A preloaded figure plus the shader of each of its materials at load time, in renderer order
    /// (skinned renderers first, then mesh renderers). GetFigureInstance uses this list to undo the
    /// hologram shader.
    /// </summary>
    protected class FigureInstance
    {
        public GameObject gameObject = null;
        public List<Shader> originalShaders = null;
    }

    /// <summary>
    /// When true, Start instantiates every figure once and SelectFigure reuses those objects. When
    /// false, each selection loads a new object and destroys the old one.
    /// </summary>
    protected static bool m_bAllowPreload = false;
    /// <summary>
    /// Preloaded figures that are not on a platform are parked here instead of being destroyed.
    /// </summary>
    private static Vector3 OffscreenPos = new Vector3(-4000f, 4000f, 4000f);

    /// <summary>
    /// Catalog indices into m_figures, not FigureInfo.Id values, where -1 means no figure. They are
    /// static so the selection and builds survive the manager being destroyed and recreated.
    /// </summary>
    protected static int m_iMainFigureId = -1;
    protected static DialSettings.BuildType m_mainFigureBuildType = DialSettings.BuildType.LEADER;
    protected static int m_iAllyFigureId = -1;
    protected static DialSettings.BuildType m_allyFigureBuildType = DialSettings.BuildType.LEADER;
	/// <summary>
	/// PopulateFigures always adds seven OTHERAPP entries first, at indices 0 to 6, so stepping
	/// starts at 7 and wraps back to 7 to skip them.
	/// </summary>
	private const int FIRST_FIGURE_INDEX = 7;
    private static int m_iSavedPlayerId;

    protected enum EditSlot
    {
        NONE,
        MAIN,
        ALLY
    }
    /// <summary>
    /// Decides which slot ReadDockForEditing, SelectEditById, SelectEditByInfo, EditFigure and
    /// EditBase act on.
    /// </summary>
    private EditSlot m_editing = EditSlot.NONE;

    public GameObject m_mainContainer;
    public GameObject m_allyContainer;

    public AudioClip m_figureAddedSound;
    /// <summary>
    /// Rebuilt by PopulateFigures whenever Utils.CurrentProperty differs from FigureProperty.
    /// </summary>
    protected static List<FigureInfo> m_figures = null;
    protected static Dictionary<FigureInfo.UniverseType, FigureInfo.UniverseType[]> m_universeCompatability = null;

    /// <summary>
    /// Both are keyed by FigureInfo.Prefab and are created only in PreloadFigures.
    /// </summary>
    private Dictionary<string, UnityEngine.Object> m_figuresLoaded = null;
    private Dictionary<string, FigureInstance> m_figuresInstanced = null;
    /// <summary>
    /// The objects currently standing in each container. The ally object is null when there is no
    /// ally.
    /// </summary>
    protected GameObject m_goMainFigure = null;
    protected GameObject m_goAllyFigure = null;

    public GameObject m_mainPlatform;
    public GameObject m_allyPlatform;
    public GameObject m_particleEmpty;
    public GameObject m_particleActivate;
    public GameObject m_hologramSwitchParticle;
    /// <summary>
    /// The live particle instance on each platform, replaced or removed by SetMainParticle and
    /// SetAllyParticle.
    /// </summary>
    private GameObject m_mainParticle = null;
    private GameObject m_allyParticle = null;
    public Texture m_hologramOverlay;

    /// <summary>
    /// Catalog index last shown by the hologram cycle. It is kept apart from the real selection so
    /// previews never change m_iMainFigureId or m_iAllyFigureId.
    /// </summary>
    private int m_iHoloIndex = -1;
    /// <summary>
    /// Time.time at which Update runs the next hologram step; -1 means no cycle is scheduled, which
    /// is also what IsHologram reports.
    /// </summary>
    private float m_fNextHolo = -1;
    /// <summary>
    /// Whether the hologram cycle fills the main slot (true) or the ally slot (false).
    /// </summary>
    private bool m_bHoloMain = true;
    /// <summary>
    /// Receives a "FigureSelected" message after each non-hologram selection.
    /// </summary>
    protected GameObject m_figureListener = null;

	protected bool m_bDisableHologramCycle = false;
	
	/// <summary>
	/// Static, and reset to false in OnDestroy. While it is true, particles are not spawned,
	/// StartEdit calls do nothing, and the Edit methods toggle figure visibility.
	/// </summary>
	protected static bool m_bIsInGame = false;
	
	/// <summary>
	/// The property m_figures was last built for; PopulateFigures compares it to
	/// Utils.CurrentProperty.
	/// </summary>
	public static FigureInfo.UniverseType FigureProperty;

	/// <summary>
	/// The order matters: the catalog must exist before anything indexes it, and preloading must
	/// finish before SelectFigure reads the preload dictionaries. RestoreBuilds runs last because
	/// it needs the figure objects that SelectFigure creates.
	/// </summary>
	private void Start()
    {
        m_instance = this;

        PopulateFigures();
        if (m_bAllowPreload)
        {
            PreloadFigures();
        }

		// Out of game, a remembered ally brings its platform back even before the figures are
		// re-selected.
		if (!m_bIsInGame && FigureManager.m_iAllyFigureId > -1)
		{
			m_allyPlatform.SetActive(true);
		}
		if (m_iMainFigureId != -1)
		{
			// Re-selection plays the pop-in sound, because bSkipSound is false.
			SelectFigure(m_figures[m_iMainFigureId], m_mainContainer, false);
			SetMainParticle(m_particleActivate);
			if (m_iAllyFigureId > -1)
			{
				SelectFigure(m_figures[m_iAllyFigureId], m_allyContainer, false);
				SetAllyParticle(m_particleActivate);
			}
		}
		else
		{
			// With no main figure, the platform shows the empty particle and the hologram preview
			// starts. m_iHoloIndex is -1 at this point, so the first preview is index 7.
			SetMainParticle(m_particleEmpty);
			CycleHologram();
		}

		RestoreBuilds();
    }
    
	void OnDestroy()
	{
		// Cleared here so the next manager spawns particles again unless IsInGame is set before it
		// starts.
		m_bIsInGame = false;
	}
	
	/// <summary>
	/// Copies the build type of each live figure into the statics so RestoreBuilds can reapply them
	/// after a reload. MainBase needs m_goMainFigure, so the main case is guarded by the index.
	/// </summary>
	public void SaveBuilds()
    {
        if (m_iMainFigureId >= 0)
        {
            m_mainFigureBuildType = MainBase.CurrentBuild.m_buildType;
        }
        if (m_iAllyFigureId >= 0 && AllyBase != null)
        {
            m_allyFigureBuildType = AllyBase.CurrentBuild.m_buildType;
        }
    }

    /// <summary>
    /// Reverse of SaveBuilds. It pushes the remembered build types back into the figures'
    /// FigureBase components.
    /// </summary>
    public void RestoreBuilds()
    {
        if (m_iMainFigureId >= 0)
        {
            MainBase.SetDefaultBuild(m_mainFigureBuildType);
        }
        if (m_iAllyFigureId >= 0 && AllyBase != null)
        {
            AllyBase.SetDefaultBuild(m_allyFigureBuildType);
        }
    }

    /// <summary>
    /// Returns a store link for one known name and an empty string for every other name, including
    /// the other case shown.
    /// </summary>
    protected static string GetStoreURL(string strAppName)
	{
		switch (strAppName)
		{
			case "HeroClix TordeRio":
				return "https://play.google.com/store/apps/details?id=air.com.quanezo.torderio";
			case "HeroClix TordeRio ASM":
				return string.Empty;
			default:
				break;
		}
		return string.Empty;
	}

	/// <summary>
	/// Static, so GetFigureList can build the catalog before any manager starts. The compatibility
	/// table is built only once, while the figure list is rebuilt on each property change.
	/// </summary>
	protected static void PopulateFigures()
    {
        // Populate the universe compatibility.
        if (m_universeCompatability == null)
        {
            m_universeCompatability = new Dictionary<FigureInfo.UniverseType, FigureInfo.UniverseType[]>();
            m_universeCompatability.Add(FigureInfo.UniverseType.DC, new FigureInfo.UniverseType[] { FigureInfo.UniverseType.ALL, FigureInfo.UniverseType.DC, FigureInfo.UniverseType.MANOFSTEEL});
            m_universeCompatability.Add(FigureInfo.UniverseType.MANOFSTEEL, new FigureInfo.UniverseType[] { FigureInfo.UniverseType.ALL, FigureInfo.UniverseType.DC, FigureInfo.UniverseType.MANOFSTEEL});
            m_universeCompatability.Add (FigureInfo.UniverseType.MANOFSTEEL_VILLAIN, new FigureInfo.UniverseType[] { FigureInfo.UniverseType.ALL, FigureInfo.UniverseType.DC, FigureInfo.UniverseType.MANOFSTEEL_VILLAIN});
            m_universeCompatability.Add(FigureInfo.UniverseType.MARVEL, new FigureInfo.UniverseType[] { FigureInfo.UniverseType.ALL, FigureInfo.UniverseType.MARVEL});
        }

        // Set up the actual figure info.
        if(FigureProperty != Utils.CurrentProperty) {
            // The old indices would point into a different list, so both selections are dropped
            // together with it.
            m_figures = null;
            m_iAllyFigureId = -1;
            m_iMainFigureId = -1;
        }

        if (m_figures == null)
        {
            FigureProperty = Utils.CurrentProperty;
            m_figures = new List<FigureInfo>();

			// These seven OTHERAPP entries are added whatever the property is. Preloading skips
			// them, and stepping starts past them at FIRST_FIGURE_INDEX.
			m_figures.Add(new FigureInfo(1048577, "HeroClix TordeRio", string.Empty, false, FigureInfo.UniverseType.OTHERAPP, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
			m_figures.Add(new FigureInfo(1048578, "HeroClix TordeRio ASM", GetStoreURL("HeroClix TordeRio ASM"), false, FigureInfo.UniverseType.OTHERAPP, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
			m_figures.Add(new FigureInfo(1048579, "HeroClix TordeRio Elite DC", string.Empty, false, FigureInfo.UniverseType.OTHERAPP, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
			m_figures.Add(new FigureInfo(1048580, "HeroClix TordeRio Elite Marvel", string.Empty, false, FigureInfo.UniverseType.OTHERAPP, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
			m_figures.Add(new FigureInfo(1048581, "HeroClix TordeRio Elite MoS", string.Empty, false, FigureInfo.UniverseType.OTHERAPP, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
            m_figures.Add(new FigureInfo(1048582, "HeroClix TordeRio Elite PR", string.Empty, false, FigureInfo.UniverseType.OTHERAPP, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
            m_figures.Add(new FigureInfo(1048583, "HeroClix TordeRio Elite ST", string.Empty, false, FigureInfo.UniverseType.OTHERAPP, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));

            // Each group is added only for certain properties, with NONE taking every group.
            // Counting the entries, MARVEL gives 7 + 9 = 16 entries (indices 7 to 15 for its
            // figures), DC gives 7 + 3 + 6 + 4 + 9 = 29, and NONE gives 38. The order of adding is
            // the order in which stepping visits figures.
            if (Utils.CurrentProperty == FigureInfo.UniverseType.DC || Utils.CurrentProperty == FigureInfo.UniverseType.NONE) {
                m_figures.Add(new FigureInfo(2, "Batman", "Batman", false, FigureInfo.UniverseType.DC, null, DialSettings.BuildType.LEADER, DialSettings.BuildType.MELEE_BRUTE, DialSettings.BuildType.RANGED_SINGLE));
                m_figures.Add(new FigureInfo(1, "Superman", "Superman", false, FigureInfo.UniverseType.DC, null, DialSettings.BuildType.HIGH_SPEED, DialSettings.BuildType.LEADER, DialSettings.BuildType.HEAVY_ARMOR));
                m_figures.Add(new FigureInfo(131076, "Wonder Woman", "WonderWoman", false, FigureInfo.UniverseType.DC, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
            }
            //batch 1
            if (Utils.CurrentProperty == FigureInfo.UniverseType.DC || Utils.CurrentProperty == FigureInfo.UniverseType.NONE)
            {
                m_figures.Add(new FigureInfo(0, "Green Lantern", "GreenLantern", false, FigureInfo.UniverseType.DC, "com.quanezo.torderio.elite.02r_greenlantern", DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(2031621, "Aquaman", "Aquaman", false, FigureInfo.UniverseType.DC, "com.quanezo.torderio.elite.02r_aquaman", DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(2031622, "Shazam!", "CaptainMarvel", false, FigureInfo.UniverseType.DC, "com.quanezo.torderio.elite.02r_shazam", DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(2031623, "Cyborg", "Cyborg", false, FigureInfo.UniverseType.DC, "com.quanezo.torderio.elite.02r_cyborg", DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(2031624, "Flash", "Flash", false, FigureInfo.UniverseType.DC, "com.quanezo.torderio.elite.02r_flash", DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(2031625, "Robin", "Robin", false, FigureInfo.UniverseType.DC, "com.quanezo.torderio.elite.02r_robin", DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
            }

            //start Marvel
            if (Utils.CurrentProperty == FigureInfo.UniverseType.MARVEL || Utils.CurrentProperty == FigureInfo.UniverseType.NONE)
            {
                m_figures.Add(new FigureInfo(65537, "Iron Man", "Ironman", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.RANGED_SINGLE, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(65539, "Iron Patriot", "IronPatriot", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.LEADER, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.RANGED_AREA));
                m_figures.Add(new FigureInfo(65538, "War Machine", "WarMachine", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(65540, "Cyclops", "Cyclops", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(65541, "Iceman", "Iceman", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(65542, "Wolverine", "Wolverine", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(65543, "Captain America", "CaptainAmerica", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(65544, "Thor TordeRio", "Thor_TA1", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(65545, "Iron Man TordeRio", "Ironman_TA1", false, FigureInfo.UniverseType.MARVEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
            }
            // DC also pulls in this group and the next one. Their entries carry their own universe
            // values, which matters because AreUniversesCompatable compares universes for
            // equality.
            if (Utils.CurrentProperty == FigureInfo.UniverseType.DC || Utils.CurrentProperty == FigureInfo.UniverseType.MANOFSTEEL || Utils.CurrentProperty == FigureInfo.UniverseType.NONE) {
                m_figures.Add(new FigureInfo(131073, "Superman", "SupermanMoS", false, FigureInfo.UniverseType.MANOFSTEEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(131074, "General Zod", "GeneralZod", false, FigureInfo.UniverseType.MANOFSTEEL_VILLAIN, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(1179654, "Kryptonian Rebel", "KryptonianRebel", true, FigureInfo.UniverseType.MANOFSTEEL_VILLAIN, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(1179653, "Army Soldier", "Army_Soldier", true, FigureInfo.UniverseType.MANOFSTEEL, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
            }

            // The Dark Knight figures.
            if (Utils.CurrentProperty == FigureInfo.UniverseType.DC || Utils.CurrentProperty == FigureInfo.UniverseType.TDK || Utils.CurrentProperty == FigureInfo.UniverseType.NONE)
            {
                m_figures.Add(new FigureInfo(135169, "Batman", "TDK_Batman", false, FigureInfo.UniverseType.TDK, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(135170, "Catwoman", "TDK_Catwoman", false, FigureInfo.UniverseType.TDK, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(135174, "Commissioner Gordon", "TDK_CommissionerGordon", false, FigureInfo.UniverseType.TDK, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(135177, "John Blake", "TDK_JohnBlake", false, FigureInfo.UniverseType.TDK, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(135175, "Bane", "TDK_Bane", false, FigureInfo.UniverseType.TDK_VILLAIN, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(1183754, "Joker", "TDK_Joker", false, FigureInfo.UniverseType.TDK_VILLAIN, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(1183755, "Ras Al Ghul", "TDK_RasAlGhul", false, FigureInfo.UniverseType.TDK_VILLAIN, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(1183756, "Scarecrow", "TDK_Scarecrow", false, FigureInfo.UniverseType.TDK_VILLAIN, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
                m_figures.Add(new FigureInfo(135176, "Mercenary", "Mercenary", true, FigureInfo.UniverseType.TDK_VILLAIN, null, DialSettings.BuildType.HEAVY_ARMOR, DialSettings.BuildType.LEADER, DialSettings.BuildType.HIGH_SPEED));
            }
        }
    }

    /// <summary>
    /// Halves the "_Outline" float on every material of every skinned and mesh renderer under go.
    /// Renderer.materials hands back per-renderer material instances, so only this object changes.
    /// Each instance must pass through here only once, since a second pass would quarter the
    /// outline.
    /// </summary>
    private void FixOutlineThickness(GameObject go, List<Shader> shaderList = null)
	{
		SkinnedMeshRenderer[] skins = go.GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach (SkinnedMeshRenderer skin in skins)
		{
			foreach (Material material in skin.materials)
			{
			    // The shader list is filled in the same renderer and material order that
			    // GetFigureInstance later walks. This is why the skinned loop must stay ahead of
			    // the mesh loop.
			    if (shaderList != null)
			    {
			        shaderList.Add(material.shader);
			    }

                if (material.HasProperty("_Outline"))
				{
					material.SetFloat("_Outline", material.GetFloat("_Outline") * 0.5f);
				}
			}
		}
		
		
		MeshRenderer[] meshes = go.GetComponentsInChildren<MeshRenderer>();
		foreach (MeshRenderer mesh in meshes)
		{
			foreach (Material material in mesh.materials)
			{
                if (shaderList != null)
                {
                    shaderList.Add(material.shader);
                }

                if (material.HasProperty("_Outline"))
				{
					material.SetFloat("_Outline", material.GetFloat("_Outline") * 0.5f);
				}
			}
		}
	}

    /// <summary>
    /// For every non-OTHERAPP entry, it loads the main prefab, falling back to the ally prefab, and
    /// skips the entry if neither exists. It then instantiates the figure once, turns off the click
    /// ring, pointer and NavMeshAgent, parks it off screen, records its shaders and poses its
    /// animations.
    /// </summary>
    private void PreloadFigures()
    {
        m_figuresLoaded = new Dictionary<string, UnityEngine.Object>();
        m_figuresInstanced = new Dictionary<string, FigureInstance>();

        foreach (FigureInfo info in m_figures)
        {
            if (info.Universe == FigureInfo.UniverseType.OTHERAPP)
            {
                continue;
            }

            UnityEngine.Object pPrefab = Resources.Load(m_sFigureLocation + info.Prefab);
            // If the figure prefab doesn't exist, try to find an ally prefab.
            if (pPrefab == null)
            {
                pPrefab = Resources.Load(m_sAllyLocation + info.Prefab + "_ally");
                
                if (pPrefab == null)
                {
                    Debug.Log("Failed to find " + m_sFigureLocation + " + " + info.Prefab);
                    continue;
                }
            }

            // Entries that share a Prefab string overwrite each other here and below, so they
            // share one instance.
            m_figuresLoaded[info.Prefab] = pPrefab;

            //preload this one
            GameObject pFigure = Instantiate(pPrefab) as GameObject;

            if (pFigure == null)
            {
                Debug.Log("Failed to instantiate " + m_sFigureLocation + " + " + info.Prefab);
                continue;
            }

            // Disable certain properties.
            FigureBase pFigureBase = pFigure.GetComponent<FigureBase>();
            if (pFigureBase)
            {
                // Don't spawn a click ring at all.
                pFigureBase.DontSpawnClickRing = true;
                // No offscreen pointer.
                pFigureBase.m_bNoOffscreenPointer = true;
                pFigureBase.m_bInMainMenu = true;
            }
            NavMeshAgent pNavMesh = pFigure.GetComponent<NavMeshAgent>();
            if (pNavMesh)
            {
                // Disable prediction.
                pNavMesh.enabled = false;
            }

            FigureInstance pFigInstance = new FigureInstance();
            pFigInstance.gameObject = pFigure;
            m_figuresInstanced[info.Prefab] = pFigInstance;

            //we need to move these off screen
            pFigure.transform.position = OffscreenPos;
            pFigInstance.originalShaders = new List<Shader>();
            FixOutlineThickness(pFigure, pFigInstance.originalShaders);

            // BasedOnRenderers stops animating the parked figures while they are not rendered.
            // Sample applies the current pose once so they are not shown unposed when moved on
            // screen.
            Animation[] animComponents = pFigure.transform.GetComponentsInChildren<Animation>();
            if (animComponents.Length > 0)
            {
                foreach (Animation a in animComponents)
                {
                    a.cullingType = AnimationCullingType.BasedOnRenderers;
                    a.Sample();
                }
            }
        }
    }

    /// <summary>
    /// Builds the catalog lazily. An existing list is returned as it is, without checking for a
    /// property change.
    /// </summary>
    public static List <FigureInfo> GetFigureList()
    {
        if ( m_figures == null )
            PopulateFigures();
        return m_figures;
    }

    /// <summary>
    /// Runs one hologram step whenever a step is scheduled, its time has passed, and cycling is
    /// enabled. SelectFigure sets m_fNextHolo to -1, which halts the cycle until CycleHologram
    /// schedules the next step.
    /// </summary>
    private void Update()
    {
        if (m_bDisableHologramCycle == false)
        {
            if (m_fNextHolo > -1 && Time.time >= m_fNextHolo)
            {
                CycleHologram();
            }
        }
    }

    /// <summary>
    /// Steps the main index forward one entry and wraps past the end back to 7; for example, with
    /// 16 entries, index 15 goes to 16, which is out of range, so it becomes 7. A -1 index starts
    /// at 7. Universes are not checked when stepping, so the ally is dropped afterwards if it no
    /// longer matches. Returns the new index.
    /// </summary>
    public int ReadDockForMain(bool bHolo=false)
    {
        if (m_iMainFigureId == -1)
        {
            // Handles first load AND no ally set.
			m_iMainFigureId = FIRST_FIGURE_INDEX;

        }
        else
        {
            m_iMainFigureId++;
            if (m_iMainFigureId >= m_figures.Count)
            {
                m_iMainFigureId = FIRST_FIGURE_INDEX;
            }
        }

        SelectFigure(m_figures[m_iMainFigureId], m_mainContainer, false, bHolo);

        // Fix for invalid ally selected in normal mode, but not 2p.
        if (m_iAllyFigureId != -1 && !AreUniversesCompatable(m_figures[m_iMainFigureId].Universe, m_figures[m_iAllyFigureId].Universe))
        {
            ClearAlly();
        }

        return m_iMainFigureId;
    }

    /// <summary>
    /// Steps the ally index forward, wrapping to 7, until it is not the main index and has the main
    /// figure's universe. It reads m_figures[m_iMainFigureId], so a main index must be set.
    /// iOriginal marks where the lap began, so the search stops after one full pass.
    /// </summary>
    public int ReadDockForAlly(bool bHolo = false)
    {

        int iOriginal = m_iAllyFigureId;

        // set the next valid, compatible ally or none
        do
        {
            // Starting from no ally also moves the lap marker to 7. Example: with main at 8 in a
            // 16-entry list, the first call lands on 7. The next call skips 8 (the main figure)
            // and lands on 9 if its universe matches.
            if (m_iAllyFigureId == -1)
            {
				m_iAllyFigureId = FIRST_FIGURE_INDEX;
                iOriginal = FIRST_FIGURE_INDEX;
            }
            else
            {
                m_iAllyFigureId++;
                if (m_iAllyFigureId >= m_figures.Count)
                {
					m_iAllyFigureId = FIRST_FIGURE_INDEX;
                }

                // A full lap without a match. An ally already on the platform is kept as it is;
                // otherwise the loop exits and the index it stopped on is selected.
                if (m_iAllyFigureId == iOriginal)
                {
                    if (m_goAllyFigure == null)// then we tried to find a valid ally and came up empty-handed.
                        break; // we will be returning -1 here.
                    else
                        return m_iAllyFigureId; //we tried to find a valid ally and came up empty-handed but we already have an ally.
                }
            }

        } while (m_iAllyFigureId == m_iMainFigureId || !AreUniversesCompatable(m_figures[m_iMainFigureId].Universe, m_figures[m_iAllyFigureId].Universe));

        SelectFigure(m_figures[m_iAllyFigureId], m_allyContainer, false, bHolo);
        m_allyPlatform.SetActive(true);

        return m_iAllyFigureId;
    }
    
    /// <summary>
    /// Borrows the real index field: it saves the real index, loads the preview index into it,
    /// steps with ReadDock, stores the stepped index back as the preview index and restores the
    /// real one. Example: main -1 and preview -1 show index 7 and keep main at -1; the next step
    /// shows 8. The ReadDock call passes bHolo, so the listener is not told, but the pop-in sound
    /// still plays.
    /// </summary>
    private void CycleHologram()
    {
        int iOld;

        if (m_bHoloMain)
        {
            iOld = m_iMainFigureId;
            m_iMainFigureId = m_iHoloIndex;
            ReadDockForMain(true);
            SetHologramTexture(m_goMainFigure);
            m_iHoloIndex = m_iMainFigureId;
            m_iMainFigureId = iOld;

            SetMainParticle(m_hologramSwitchParticle);
        }
        else
        {
            iOld = m_iAllyFigureId;
            m_iAllyFigureId = m_iHoloIndex;
            ReadDockForAlly(true);
            // No ally object means the ally slot found nothing to show, so the ally is cleared.
            // That also hands the cycle back to the main slot.
            if (m_goAllyFigure != null)
            {
                SetHologramTexture(m_goAllyFigure);
                m_iHoloIndex = m_iAllyFigureId;
                m_iAllyFigureId = iOld;

                SetAllyParticle(m_hologramSwitchParticle);
            }
            else
            {
                ClearAlly();
            }
        }

        // Rescheduled after the step, because the SelectFigure call inside the step has just set
        // m_fNextHolo to -1.
        m_fNextHolo = 10 + Time.time;
    }

    /// <summary>
    /// Swaps every material's shader for the "MFV/hologram" shader, found by name, and applies the
    /// overlay texture if one is assigned. Preloaded figures get their shaders back from
    /// GetFigureInstance; non-preloaded figures are destroyed when replaced.
    /// </summary>
    private void SetHologramTexture(GameObject target)
    {
        SkinnedMeshRenderer[] skins = target.GetComponentsInChildren<SkinnedMeshRenderer>();
        foreach (SkinnedMeshRenderer skin in skins)
        {
            foreach (Material material in skin.materials)
            {
                material.shader = Shader.Find("MFV/hologram");
                if (m_hologramOverlay != null)
                {
                    material.SetTexture("_Overlay", m_hologramOverlay);
                }
            }
        }

        MeshRenderer[] meshes = target.GetComponentsInChildren<MeshRenderer>();
        foreach (MeshRenderer mesh in meshes)
        {
            foreach (Material material in mesh.materials)
            {
                material.shader = Shader.Find("MFV/hologram");
                if (m_hologramOverlay != null)
                {
                    material.SetTexture("_Overlay", m_hologramOverlay);
                }
            }
        }
    }

    /// <summary>
    /// Returns the preloaded object for a Prefab after putting back each material's recorded
    /// shader. This undoes any hologram shader from an earlier preview.
    /// </summary>
    private GameObject GetFigureInstance(string prefab)
    {
        FigureInstance pFigure = m_figuresInstanced[prefab];

        //we just need to load this instance
        if (pFigure == null)
        {
            UnityEngine.Object pPrefab = m_figuresLoaded[prefab];

            return (pPrefab) ? Instantiate(pPrefab) as GameObject : null;
        }

        //restore settings
        int index = 0;
        {
            SkinnedMeshRenderer[] meshes = pFigure.gameObject.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (SkinnedMeshRenderer mesh in meshes)
            {
                foreach (Material material in mesh.materials)
                {
                    material.shader = pFigure.originalShaders[index++];
                }
            }
        }

        {
            MeshRenderer[] allMeshes = pFigure.gameObject.GetComponentsInChildren<MeshRenderer>();
            foreach (MeshRenderer allMesh in allMeshes)
            {
                foreach (Material material in allMesh.materials)
                {
                    material.shader = pFigure.originalShaders[index++];
                }
            }
        }

        //spawn this one
        return pFigure.gameObject;
    }

    /// <summary>
    /// Places the figure for info in container, which must be m_mainContainer or m_allyContainer,
    /// and makes it that slot's current object. The caller sets the matching index before calling.
    /// Any load failure logs and returns before the slot is touched. It also stops the hologram
    /// cycle, tells the listener unless bHolo, and plays the pop-in sound unless bSkipSound.
    /// </summary>
    protected void SelectFigure(FigureInfo info, GameObject container, bool bSkipSound, bool bHolo=false)
    {
        // Spawn or Instance the figure.
        GameObject pFigure;

		if (m_bAllowPreload)
		{
			pFigure = GetFigureInstance(info.Prefab);
		    if (pFigure == null)
		    {
		        Debug.Log("Failed to instantiate " + m_sFigureLocation + " + " + info.Prefab);
		        return;
		    }
		}
		else
		{
			string path = null;
			// The container alone decides which prefab folder and suffix are used.
			if (container == m_allyContainer)
			{
				path = m_sAllyLocation + info.Prefab + "_ally";
			}
			else
			{
				path = m_sFigureLocation + info.Prefab;
			}
			Object pPrefab = Resources.Load(path);
			if (pPrefab == null)
			{
				Debug.Log("Failed to find " + path);
		        return;
			}

			pFigure = Instantiate(pPrefab) as GameObject;
			if (pFigure == null)
			{
				Debug.Log("Failed to instantiate " + path);
		        return;
			}
			
			// No shader list is recorded here, because non-preloaded figures are destroyed rather
			// than restored.
			FixOutlineThickness(pFigure);
			
			// Disable certain properties.
			FigureBase pFigureBase = pFigure.GetComponent<FigureBase>();
			if (pFigureBase)
			{
				// Don't spawn a click ring at all.
				pFigureBase.DontSpawnClickRing = true;
				// No offscreen pointer.
				pFigureBase.m_bNoOffscreenPointer = true;
			}
			NavMeshAgent pNavMesh = pFigure.GetComponent<NavMeshAgent>();
			if (pNavMesh)
			{
				// Disable prediction.
				pNavMesh.enabled = false;
			}
		}

        // Select the figure based on the current editing mode.
        if (container == m_mainContainer)
        {
            // Destroy the existing object.
            if (m_goMainFigure != null)
            {
				if (m_bAllowPreload)
				{
					// When the same preloaded object is re-selected it is not parked, so it stays
					// in the container.
					if (m_goMainFigure != pFigure)
					{
						m_goMainFigure.transform.parent = null;
						m_goMainFigure.transform.position = OffscreenPos;
					}
				}
				else
				{
					// DestroyImmediate removes the old figure before the new one is parented in
					// the same frame.
					DestroyImmediate(m_goMainFigure);
				}
            }

            // Set it.
            m_goMainFigure = pFigure;
            if (AllyFigure != null)
            {
                // Compares catalog entries: the ally is dropped if it is the very same entry as
                // the main figure or has a different universe.
                if (MainFigure == AllyFigure || !AreUniversesCompatable(MainFigure.Universe, AllyFigure.Universe))
                {
                    ClearAlly();
                }
            }


            SetMainParticle(m_particleActivate);
            m_fNextHolo = -1;

            // Set it as a child of the display.
            Transform figureTransform = m_goMainFigure.transform;
            // eliminate any scaling/movement originally assigned to the figure prefab
            figureTransform.parent = container.transform;
            // Places the figure at the container's origin and gives it the container's world
            // rotation, whatever pose it had when parked or instantiated.
            figureTransform.localPosition = Vector3.zero;
            // Match the rotation of the figure we just clobbered.
            figureTransform.rotation = container.transform.rotation;
        }
        else if (container == m_allyContainer)
        {
            // Destroy the existing object.
            if (m_goAllyFigure != null)
            {
				if (m_bAllowPreload)
				{
					if (m_goAllyFigure != pFigure)
					{
						m_goAllyFigure.transform.parent = null;
						m_goAllyFigure.transform.position = OffscreenPos;
					}
				}
				else
				{
					DestroyImmediate(m_goAllyFigure);
				}
            }

            // Set it.
            m_goAllyFigure = pFigure;

            SetAllyParticle(m_particleActivate);
            m_fNextHolo = -1;

            // Set it as a child of the display.
            Transform figureTransform = m_goAllyFigure.transform;
            // eliminate any scaling/movement originally assigned to the figure prefab
            figureTransform.parent = container.transform;
            figureTransform.localPosition = Vector3.zero;
            // Match the rotation of the figure we just clobbered.
            figureTransform.rotation = container.transform.rotation;
        }

        if (!bHolo && m_figureListener != null)
        {
            // DontRequireReceiver means a listener without a FigureSelected method raises no
            // error.
            m_figureListener.SendMessage("FigureSelected", SendMessageOptions.DontRequireReceiver);
        }

        if (bSkipSound == false)
        {
            // play a holographic pop-in sound
            audio.volume = SoundManager.Instance.FxVolume;
            audio.PlayOneShot(m_figureAddedSound);
        }
    }

    /// <summary>
    /// Acts only when there is no ally yet and the cycle is on the main slot. It shows the ally
    /// platform with the empty particle and, when bHolo, switches the cycle to the ally slot and
    /// runs a step at once.
    /// </summary>
    public void AddAlly(bool bHolo=true)
    {
        if (m_iAllyFigureId == -1 && m_bHoloMain)
        {
            m_allyPlatform.SetActive(true);
            SetAllyParticle(m_particleEmpty);
            if (bHolo)
            {
                m_bHoloMain = false;
                CycleHologram();
            }
        }
    }

    /// <summary>
    /// Parks or destroys the ally object, optionally hides its platform and removes its particle.
    /// It returns the cycle to the main slot with nothing scheduled and sets the ally index to -1.
    /// </summary>
    public void ClearAlly(bool bHidePlatform=true)
    {
        if (m_goAllyFigure != null)
        {
			if (m_bAllowPreload)
			{
				m_goAllyFigure.transform.parent = null;
				m_goAllyFigure.transform.position = OffscreenPos;
			}
			else
			{
				DestroyImmediate(m_goAllyFigure);
			}
            m_goAllyFigure = null;
        }
        
        if (bHidePlatform)
        {
            m_allyPlatform.SetActive(false);
        }

        SetAllyParticle(null);
        m_bHoloMain = true;
        m_fNextHolo = -1;
        m_iAllyFigureId = -1;
    }

    /// <summary>
    /// Does nothing in game. Otherwise it destroys the current main particle and, for a non-null
    /// prefab, spawns a new one parented to the platform at its renderer's local position. The new
    /// particle takes the platform's layer so the same cameras draw it. Passing null just removes
    /// the particle.
    /// </summary>
    private void SetMainParticle(GameObject particle)
	{
		if (m_bIsInGame)
		{
			return;
		}
		
        if (m_mainParticle != null)
        {
            Destroy(m_mainParticle);
            m_mainParticle = null;
        }

        if (particle != null)
        {
            m_mainParticle = Instantiate(particle) as GameObject;
            if (m_mainParticle != null)
            {
                Transform particleTransform = m_mainParticle.transform;
                particleTransform.parent = m_mainPlatform.transform;
                particleTransform.localPosition = Utils.GetRendererLocalPosition(m_mainPlatform);

                m_mainParticle.layer = m_mainPlatform.layer;
            }
        }
    }

    /// <summary>
    /// Same steps as SetMainParticle, applied to the ally platform and m_allyParticle.
    /// </summary>
    private void SetAllyParticle(GameObject particle)
	{
		if (m_bIsInGame)
		{
			return;
		}
		
        if (m_allyParticle != null)
        {
            Destroy(m_allyParticle);
            m_allyParticle = null;
        }

        if (particle != null)
        {
            m_allyParticle = Instantiate(particle) as GameObject;
            if (m_allyParticle != null)
            {
                Transform particleTransform = m_allyParticle.transform;
                particleTransform.parent = m_allyPlatform.transform;
                particleTransform.localPosition = Utils.GetRendererLocalPosition(m_allyPlatform);

                m_allyParticle.layer = m_allyPlatform.layer;
            }
        }
    }

    /// <summary>
    /// Out of game only: targets the main slot and has the menu move to the main edit camera pose.
    /// </summary>
    public void StartEditMain(MenuManager menu, object data = null, bool bReverse = false)
    {
		if (m_bIsInGame)
		{
			return;
		}
		
        EditMain();
        menu.OpenEditFigure(m_cameraEditMainFig, m_cameraEditMainRotation, data, bReverse);
    }

    /// <summary>
    /// In game it shows the main figure and hides the ally and its platform; m_goMainFigure must
    /// exist there.
    /// </summary>
    public void EditMain()
    {
        m_editing = EditSlot.MAIN;
		if (m_bIsInGame)
		{
			m_goMainFigure.SetActive(true);
			if (m_goAllyFigure != null)
			{
				m_goAllyFigure.SetActive(false);
			}
			m_allyPlatform.SetActive(false);
		}
    }

    public void StartEditAlly(MenuManager menu, object data = null, bool bReverse = false)
    {
		if (m_bIsInGame)
		{
			return;
		}
		
        EditAlly();
        menu.OpenEditFigure(m_cameraEditAllyFig, m_cameraEditAllyRotation, data, bReverse);
    }

    /// <summary>
    /// In game it hides the main figure and its platform and shows the ally with its platform if
    /// there is an ally.
    /// </summary>
    public void EditAlly()
    {
        m_editing = EditSlot.ALLY;
		if (m_bIsInGame)
		{
			m_goMainFigure.SetActive(false);
			m_mainPlatform.SetActive(false);
			if (m_goAllyFigure != null)
			{
				m_goAllyFigure.SetActive(true);
				m_allyPlatform.SetActive(true);
			}
		}
    }

    /// <summary>
    /// Clears the edit slot, shows everything again in game, then saves the builds so choices made
    /// while editing survive a reload.
    /// </summary>
    public void EndEditing()
    {
        m_editing = EditSlot.NONE;
		if (m_bIsInGame)
		{
			m_goMainFigure.SetActive(true);
			m_mainPlatform.SetActive(true);
			if (m_goAllyFigure != null)
			{
				m_goAllyFigure.SetActive(true);
				m_allyPlatform.SetActive(true);
			}
		}
		SaveBuilds();
    }

    /// <summary>
    /// Requires a main figure object; the ally is hidden only if one exists.
    /// </summary>
    public void HideAll()
    {
        m_goMainFigure.SetActive(false);
        if (m_goAllyFigure != null)
        {
            m_goAllyFigure.SetActive(false);
        }
    }

    /// <summary>
    /// Steps whichever slot is being edited; with no slot, nothing happens.
    /// </summary>
    public void ReadDockForEditing()
    {
        switch (m_editing)
        {
            case EditSlot.MAIN:
                ReadDockForMain();
                break;
            case EditSlot.ALLY:
                ReadDockForAlly();
                break;
            default:
                break;
        }
    }

    public bool IsEditingMain()
    {
        return (m_editing == EditSlot.MAIN);
    }

    public bool IsEditingAlly()
    {
        return (m_editing == EditSlot.ALLY);
    }

    /// <summary>
    /// iId is a catalog index, and anything out of range is ignored. Picking for the main slot can
    /// still drop an incompatible ally inside SelectFigure.
    /// </summary>
    public void SelectEditById(int iId)
    {
        if (iId < 0 || iId >= m_figures.Count)
        {
            return;
        }

        switch (m_editing)
        {
            case EditSlot.MAIN:
                m_iMainFigureId = iId;
                SelectFigure(m_figures[iId], m_mainContainer, false);
                break;
            case EditSlot.ALLY:
                m_iAllyFigureId = iId;
                SelectFigure(m_figures[iId], m_allyContainer, false);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Returns early if info is already the edited figure, which avoids a reload and a repeated
    /// sound. Otherwise it finds the catalog index of info with ==, and an entry not in the list is
    /// ignored.
    /// </summary>
    public void SelectEditByInfo(FigureInfo info, bool bSkipSound)
    {
        if (info == EditFigure)
        {
            return;
        }

        int iId = -1;
        for (int i = 0; i < m_figures.Count; i++)
        {
            if (info == m_figures[i])
            {
                iId = i;
                break;
            }
        }

        if (iId == -1)
        {
            return;
        }

        switch (m_editing)
        {
            case EditSlot.MAIN:
                m_iMainFigureId = iId;
                SelectFigure(info, m_mainContainer, bSkipSound);
                break;
            case EditSlot.ALLY:
                m_iAllyFigureId = iId;
                SelectFigure(info, m_allyContainer, bSkipSound);
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Looks up the entry by FigureInfo.Id, not by index, then forwards to SelectMain(FigureInfo),
    /// which only logs an error.
    /// </summary>
    public void SelectMain(int iId)
    {
        FigureInfo info = FindFigureById(iId);
        if (info == null)
        {
            return;
        }

        SelectMain(info);
    }

    public void SelectMain(FigureInfo info)
    {
		Debug.LogError("FigureManager::SelectMain: this call is out of date!");
    }

    public void SelectMainByIndex(int iIndex)
    {
        SelectMain(m_figures[iIndex]);
    }

    /// <summary>
    /// Sets the main index and shows it, then drops the ally if its universe differs. iIndex is
    /// used without a range check.
    /// </summary>
    public void SelectMainByIndexNew(int iIndex, bool bSkipSound)
    {
        m_iMainFigureId = iIndex;
        SelectFigure(m_figures[m_iMainFigureId], m_mainContainer, bSkipSound);

        if (m_iAllyFigureId != -1 && !AreUniversesCompatable(m_figures[m_iMainFigureId].Universe, m_figures[m_iAllyFigureId].Universe))
        {
			ClearAlly();
        }
    }

    /// <summary>
    /// Linear search by Id that returns the first match, or null if no entry has that Id.
    /// </summary>
    private FigureInfo FindFigureById(int iId)
    {
        foreach (FigureInfo info in m_figures)
        {
            if (info.Id == iId)
            {
                return info;
            }
        }

        return null;
    }

    public static FigureManager Instance
    {
        get
        {
            return m_instance;
        }
    }

    /// <summary>
    /// The catalog entry of the slot being edited, or null when not editing.
    /// </summary>
    public FigureInfo EditFigure
    {
        get
        {
            switch (m_editing)
            {
                case EditSlot.MAIN:
                    return MainFigure;
                case EditSlot.ALLY:
                    return AllyFigure;
                default:
                    return null;
            }
        }
    }

    public FigureBase EditBase
    {
        get
        {
            switch (m_editing)
            {
                case EditSlot.MAIN:
                    return MainBase;
                case EditSlot.ALLY:
                    return AllyBase;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// Null while no main is chosen or the index is outside the current list.
    /// </summary>
    public FigureInfo MainFigure
    {
        get
        {
            if (m_iMainFigureId < 0 || m_iMainFigureId >= m_figures.Count)
            {
                return null;
            }

            return m_figures[m_iMainFigureId];
        }
    }

    /// <summary>
    /// The setter writes only the index and displays nothing; call a Select method to show the
    /// figure.
    /// </summary>
    public int MainFigIndex
    {
        get
        {
            return m_iMainFigureId;
        }
        set
        {
            m_iMainFigureId = value;
        }
    }

    public int AllyFigIndex
    {
        get
        {
            return m_iAllyFigureId;
        }
        set
        {
            m_iAllyFigureId = value;
        }
    }

    /// <summary>
    /// Requires a main figure object, whereas AllyBase returns null when there is no ally object.
    /// </summary>
    public FigureBase MainBase
    {
        get
        {
            return m_goMainFigure.GetComponent<FigureBase>();
        }
    }

    public FigureInfo AllyFigure
    {
        get
        {
            if (m_iAllyFigureId < 0 || m_iAllyFigureId >= m_figures.Count)
            {
                return null;
            }

            return m_figures[m_iAllyFigureId];
        }
    }

    public FigureBase AllyBase
    {
        get
        {
            if (m_goAllyFigure == null)
            {
                return null;
            }

            return m_goAllyFigure.GetComponent<FigureBase>();
        }
    }

    /// <summary>
    /// Requires the catalog to be populated.
    /// </summary>
    public static int FigureCount
    {
        get
        {
            return m_figures.Count;
        }
    }

    /// <summary>
    /// True only for identical universe values; for example, DC and TDK count as incompatible here.
    /// </summary>
    public static bool AreUniversesCompatable(FigureInfo.UniverseType a, FigureInfo.UniverseType b)
    {
        if (a == b)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// With no main figure chosen, every universe is accepted.
    /// </summary>
    public static bool AreUniversesCompatable(FigureInfo.UniverseType a)
    {
        if (m_iMainFigureId == -1)
        {
            return true;
        }

        return AreUniversesCompatable(a, m_figures[m_iMainFigureId].Universe);
    }

    /// <summary>
    /// True while a hologram step is scheduled, which SelectFigure and ClearAlly end by setting -1.
    /// </summary>
    public bool IsHologram
    {
        get { return (m_fNextHolo > -1); }
    }

    public void SetListener(GameObject go)
    {
        m_figureListener = go;
    }
	
	public void EnableHologramCycle(bool bEnable)
	{
		m_bDisableHologramCycle = !bEnable;
	}
	
	/// <summary>
	/// Activates the manager's object and the hologram cycle together, then sorts out the ally
	/// platform. It stays shown for a chosen ally. When editing the ally slot with none chosen, a
	/// new ally preview starts, and m_bHoloMain is set first because AddAlly requires it. Otherwise
	/// the platform is hidden and a leftover ally object is parked or destroyed.
	/// </summary>
	public void SetShowUnits(bool bShow)
	{
		gameObject.SetActive(bShow);
		EnableHologramCycle(bShow);
		
		if (m_iAllyFigureId > -1)
		{
			m_allyPlatform.SetActive(true);
		}
		else if (IsEditingAlly())
		{
			m_bHoloMain = true;
			AddAlly();
		}
		else
		{
			m_allyPlatform.SetActive(false);
			if (m_goAllyFigure)
			{
				if (m_bAllowPreload)
				{
					m_goAllyFigure.transform.parent = null;
					m_goAllyFigure.transform.position = OffscreenPos;
				}
				else
				{
					Destroy(m_goAllyFigure);
				}
			}
		}
	}

	/// <summary>
	/// Must be set before a manager starts for Start and the particle methods to see it; OnDestroy
	/// clears it.
	/// </summary>
	public static bool IsInGame
	{
		set {m_bIsInGame = value;}
	}

	// This is a way to change preload while loaded.
	public static bool AllowPreload
	{
		set {m_bAllowPreload = value;}
	}

    /// <summary>
    /// Static version of FindFigureById, usable without an instance; the catalog must already be
    /// populated.
    /// </summary>
    public static FigureInfo GetFigureInfo(int iId)
	{
		foreach (FigureInfo info in m_figures)
		{
			if (info.Id == iId)
			{
				return info;
			}
		}
		
		return null;
	}
}
