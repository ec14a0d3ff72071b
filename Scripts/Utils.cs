using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One step to a neighbouring tile, in tile indexes.
/// </summary>
public struct AdjacentTile
{
	public int iDiffX;
	public int iDiffZ;

	public AdjacentTile(int iX, int iZ)
	{
		iDiffX = iX;
		iDiffZ = iZ;
	}
}

/// <summary>
/// Shared helpers: the tile grid, scene look-ups, effects and the chosen universe.
/// Tiles are TILE_SIZE squares from the world origin: tile (x, z) covers [x, x + 1) * TILE_SIZE on
/// each axis and its centre is at (x + 0.5) * TILE_SIZE. Layer masks passed in name the layers to
/// ignore (Layers.PLAYER_QUERY is the usual one); the rays use the inverse.
/// </summary>
public static class Utils
{
	public const float TILE_SIZE = 2.5f;

	// The eight neighbours in turn around the tile, so i - 1 and i + 1 are the directions on either
	// side of direction i (0 = +z, 2 = +x, 4 = -z, 6 = -x).
	private static readonly AdjacentTile[] m_adjacentTiles = new AdjacentTile[]
	{
		new AdjacentTile(0, 1), new AdjacentTile(1, 1), new AdjacentTile(1, 0), new AdjacentTile(1, -1),
		new AdjacentTile(0, -1), new AdjacentTile(-1, -1), new AdjacentTile(-1, 0), new AdjacentTile(-1, 1)
	};

	private const int GROUND_IGNORE_MASK = (int)Layers.PLAYER_QUERY;

	// DC is the universe whose keys carry no prefix (currency.soft, store and item keys), the one the
	// game used before it had a choice of universe.
	private static FigureInfo.UniverseType m_currentProperty = FigureInfo.UniverseType.DC;
	private static string m_sGameVersion = null;

	public static AdjacentTile[] AdjacentTiles
	{
		get { return m_adjacentTiles; }
	}

	public static FigureInfo.UniverseType CurrentProperty
	{
		get { return m_currentProperty; }
		set { m_currentProperty = value; }
	}

	public static bool AllowSavedGames
	{
		get { return true; }
	}

	//**********
	// Tile grid
	//**********
	public static void GetTileIndexes(Vector3 vPos, out int iX, out int iZ)
	{
		iX = Mathf.FloorToInt(vPos.x / TILE_SIZE);
		iZ = Mathf.FloorToInt(vPos.z / TILE_SIZE);
	}

	/// <summary>
	/// One number per tile (x in the high 16 bits, z in the low 16), for telling tiles apart.
	/// </summary>
	public static int GetTileCenterIndex(Vector3 vPos)
	{
		int iX, iZ;
		GetTileIndexes(vPos, out iX, out iZ);
		return (iX << 16) | (iZ & 0xFFFF);
	}

	/// <summary>
	/// The centre of the tile holding vPos, at vPos's height.
	/// </summary>
	public static Vector3 GetTileCenterPosition(Vector3 vPos)
	{
		int iX, iZ;
		GetTileIndexes(vPos, out iX, out iZ);
		return new Vector3((iX + 0.5f) * TILE_SIZE, vPos.y, (iZ + 0.5f) * TILE_SIZE);
	}

	/// <summary>
	/// The centre of tile (iX, iZ); with bGround its height is the ground there, otherwise 0.
	/// </summary>
	public static Vector3 GetTilePosition(int iX, int iZ, bool bGround = true)
	{
		Vector3 vPos = new Vector3((iX + 0.5f) * TILE_SIZE, 0f, (iZ + 0.5f) * TILE_SIZE);
		if (bGround)
		{
			vPos.y = GetHeightAt(vPos, 100f, GROUND_IGNORE_MASK);
		}
		return vPos;
	}

	/// <summary>
	/// Tiles between two points, counting a diagonal step as one (0 = same tile, 1 = neighbours).
	/// </summary>
	public static int GridDistanceBetween(Vector3 vA, Vector3 vB)
	{
		int iAX, iAZ, iBX, iBZ;
		GetTileIndexes(vA, out iAX, out iAZ);
		GetTileIndexes(vB, out iBX, out iBZ);
		return Mathf.Max(Mathf.Abs(iAX - iBX), Mathf.Abs(iAZ - iBZ));
	}

	/// <summary>
	/// True for the same or a neighbouring tile less than a tile's height apart.
	/// </summary>
	public static bool ArePointsAdjacent(Vector3 vA, Vector3 vB)
	{
		return GridDistanceBetween(vA, vB) <= 1 && Mathf.Abs(vA.y - vB.y) < TILE_SIZE;
	}

	/// <summary>
	/// Ground height under vPos: a ray from fRayHeightOffset above it straight down. Without a hit
	/// the point's own height is returned.
	/// </summary>
	public static float GetHeightAt(Vector3 vPos, float fRayHeightOffset, int iIgnoreMask)
	{
		RaycastHit hit;
		Vector3 vStart = vPos;
		vStart.y += fRayHeightOffset;
		if (Physics.Raycast(vStart, Vector3.down, out hit, fRayHeightOffset + 100f, ~iIgnoreMask))
		{
			return hit.point.y;
		}
		return vPos.y;
	}

	public static float GetHeightAt(Vector3 vPos, int iIgnoreMask)
	{
		return GetHeightAt(vPos, 1.0f, iIgnoreMask);
	}

	/// <summary>
	/// True when ground lies within fDistance below vPos.
	/// </summary>
	public static bool IsTileAt(Vector3 vPos, float fDistance)
	{
		Vector3 vStart = vPos;
		vStart.y += 0.1f;
		return Physics.Raycast(vStart, Vector3.down, fDistance + 0.1f, ~GROUND_IGNORE_MASK);
	}

	/// <summary>
	/// Nothing within 20 units under vPos (the ray starts 10 above). With bWallIsNothing a wall top
	/// also counts as nothing.
	/// </summary>
	public static bool IsNothingAt(Vector3 vPos, bool bWallIsNothing)
	{
		RaycastHit hit;
		vPos.y += 10f;
		if (!Physics.Raycast(vPos, Vector3.down, out hit, 30f, ~GROUND_IGNORE_MASK))
		{
			return true;
		}
		return bWallIsNothing && hit.transform != null && hit.transform.name.StartsWith("wall", System.StringComparison.OrdinalIgnoreCase);
	}

	/// <summary>
	/// True when a collider on a layer not in iIgnoreMask stands on the tile of vPos.
	/// </summary>
	public static bool IsTileOccupied(Vector3 vPos, int iIgnoreMask)
	{
		Vector3 vCenter = GetTileCenterPosition(vPos);
		vCenter.y += 1f;
		Collider[] hits = Physics.OverlapSphere(vCenter, TILE_SIZE * 0.4f, ~iIgnoreMask);
		return hits != null && hits.Length > 0;
	}

	/// <summary>
	/// Figures within iTiles tiles of goCenter (itself included), or null when there are none.
	/// </summary>
	public static GameObject[] GetUnitsInTileRange(GameObject goCenter, int iTiles)
	{
		if (goCenter == null)
		{
			return null;
		}
		Vector3 vCenter = goCenter.transform.position;
		return FindFigures(fb => GridDistanceBetween(vCenter, fb.transform.position) <= iTiles);
	}

	//**************
	// Line of sight
	//**************
	/// <summary>
	/// True when nothing outside iIgnoreMask lies between the points; with bTargetIsClear a hit on
	/// goTarget (or its children) still counts as a clear line.
	/// </summary>
	public static bool LOSBetween(Vector3 vFrom, Vector3 vTo, GameObject goTarget, bool bTargetIsClear, int iIgnoreMask)
	{
		RaycastHit hit;
		Vector3 vDir = vTo - vFrom;
		if (vDir.sqrMagnitude <= 0f || !Physics.Raycast(vFrom, vDir, out hit, vDir.magnitude, ~iIgnoreMask))
		{
			return true;
		}
		return bTargetIsClear && goTarget != null && hit.collider != null && GetParent(hit.collider.gameObject) == GetParent(goTarget);
	}

	/// <summary>
	/// The object (its topmost parent) first hit between the points, or null.
	/// </summary>
	public static GameObject GetObjectLOSBetween(Vector3 vFrom, Vector3 vTo, GameObject goTarget, int iIgnoreMask)
	{
		RaycastHit hit;
		Vector3 vDir = vTo - vFrom;
		if (vDir.sqrMagnitude > 0f && Physics.Raycast(vFrom, vDir, out hit, vDir.magnitude, ~iIgnoreMask) && hit.collider != null)
		{
			return GetParent(hit.collider.gameObject);
		}
		return null;
	}

	//***************
	// Scene look-ups
	//***************
	public static GameState GetGameState()
	{
		return Object.FindObjectOfType(typeof(GameState)) as GameState;
	}

	public static bool GetGameState(out GameState gameState)
	{
		gameState = GetGameState();
		return gameState != null;
	}

	public static ArenaManager GetArenaManager()
	{
		return Object.FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
	}

	private delegate bool FigureTest(FigureBase fb);

	private static GameObject[] FindFigures(FigureTest test)
	{
		List<GameObject> found = new List<GameObject>();
		foreach (FigureBase fb in Object.FindObjectsOfType(typeof(FigureBase)))
		{
			if (fb != null && test(fb))
			{
				found.Add(fb.gameObject);
			}
		}
		return found.Count > 0 ? found.ToArray() : null;
	}

	// Each returns null when the scene has none.
	public static GameObject[] GetPlayers()
	{
		return FindFigures(fb => fb.IsPlayer());
	}

	public static GameObject[] GetAllies()
	{
		return FindFigures(fb => fb.IsAlly());
	}

	public static GameObject[] GetHeroes()
	{
		return FindFigures(fb => fb.IsPlayer() || fb.IsAlly());
	}

	public static GameObject[] GetEnemies()
	{
		return FindFigures(fb => fb.IsVillain());
	}

	public static bool IsHero(GameObject go)
	{
		FigureBase fb = go != null ? go.GetComponent<FigureBase>() : null;
		return fb != null && (fb.IsPlayer() || fb.IsAlly());
	}

	/// <summary>
	/// The topmost object of go's hierarchy (colliders often sit on children).
	/// </summary>
	public static GameObject GetParent(GameObject go)
	{
		if (go == null)
		{
			return null;
		}
		return go.transform.root.gameObject;
	}

	public static Vector3 GetRendererLocalPosition(GameObject go)
	{
		Renderer r = go != null ? go.GetComponentInChildren<Renderer>() : null;
		return r != null ? r.transform.localPosition : Vector3.zero;
	}

	public static Material GetRendererMaterial(GameObject go)
	{
		Renderer r = go != null ? go.GetComponentInChildren<Renderer>() : null;
		return r != null ? r.material : null;
	}

	//********
	// Effects
	//********
	/// <summary>
	/// Plays a pooled effect or sound by resource path; unpooled paths are instantiated. Empty names
	/// and "none" play nothing.
	/// </summary>
	public static void PlayEffect(string sName, Vector3 vPos, bool bAttach = false, Transform tParent = null)
	{
		if (string.IsNullOrEmpty(sName) || sName == "none")
		{
			return;
		}
		if (ResourceManager.RequestPooledResource(sName, vPos, true, bAttach, tParent) != null)
		{
			return;
		}
		GameObject go = ResourceManager.RequestResource(sName);
		if (go == null)
		{
			return;
		}
		go.transform.position = vPos;
		if (bAttach && tParent != null)
		{
			go.transform.parent = tParent;
		}
	}

	//****
	// App
	//****
	public static float ScreenRatio()
	{
		return (float)Screen.width / (float)Screen.height;
	}

	/// <summary>
	/// GameVersion.m_sVersion of the scene's GameVersion, remembered across scenes; null before one
	/// was found.
	/// </summary>
	public static string GetGameVersion()
	{
		GameVersion version = Object.FindObjectOfType(typeof(GameVersion)) as GameVersion;
		if (version != null)
		{
			m_sGameVersion = version.m_sVersion;
		}
		return m_sGameVersion;
	}

	public static string GetOtherAppPhysicFigureErrorMsg()
	{
		return "This figure is only usable with\nanother HeroClix TordeRio app";
	}

	/// <summary>
	/// Whether a pack or figure of sUniverse belongs to the chosen property. ALL on either side
	/// matches; DC holds Man of Steel and The Dark Knight.
	/// </summary>
	public static bool UniverseInProperty(FigureInfo.UniverseType property, FigureInfo.UniverseType universe)
	{
		if (property == universe || property == FigureInfo.UniverseType.ALL || universe == FigureInfo.UniverseType.ALL)
		{
			return true;
		}
		if (property == FigureInfo.UniverseType.DC)
		{
			return universe == FigureInfo.UniverseType.MANOFSTEEL || universe == FigureInfo.UniverseType.MANOFSTEEL_VILLAIN
				|| universe == FigureInfo.UniverseType.TDK || universe == FigureInfo.UniverseType.TDK_VILLAIN;
		}
		return false;
	}

	public static Color UniverseColor(FigureInfo.UniverseType universe)
	{
		switch (universe)
		{
		case FigureInfo.UniverseType.MARVEL:
			return new Color(0.75f, 0.1f, 0.1f);
		case FigureInfo.UniverseType.DC:
		case FigureInfo.UniverseType.MANOFSTEEL:
		case FigureInfo.UniverseType.MANOFSTEEL_VILLAIN:
		case FigureInfo.UniverseType.TDK:
		case FigureInfo.UniverseType.TDK_VILLAIN:
			return new Color(0.1f, 0.3f, 0.75f);
		default:
			return Color.gray;
		}
	}
}
