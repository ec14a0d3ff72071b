/*
 * A king-of-the-hill zone on a tile that scores while activated. Awake hides it and builds an
 * instance id from its tile indexes. Wake shows it and spawns a crate at the tile centre, tags the
 * crate's AI with that id, and activates at once if the player stands inside this object's box
 * collider. While active, Update adds a score to the ArenaManager and sends it every
 * m_fScoreInterval, and blinks the renderer every m_fBlinkInterval.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KingOfTheHillEvent : Activatable
{
    public bool m_debug = false;
    protected float m_fScoreInterval = 1.0f;
    protected float m_fBlinkInterval = 0.25f;
    public int m_iKingOfTheHillValue = 1;
    public string m_sCrateName = "Items/Arena/KOTHCrate";
    public bool m_bSnapToGround = true;
    
    /// <summary>
    /// This horizontal texture offset is applied to the crate material while active. m_fUV_X_Offset
    /// holds the inactive value, 0 by default, which is restored on deactivate.
    /// </summary>
    private float m_fUV_X_OffsetActive = 0.5f;
    public float m_fDrawSize = 1.5f;
    public string m_sIconName = "mfv_logo.jpg";

    protected ArenaManager m_arenaMan = null;
    protected float m_fScoreCountdown;
    protected float m_fBlinkCountdown;
    protected Renderer m_myRenderer = null;
    protected bool m_bIsAwake = false;

    float m_fUV_X_Offset;
    Material m_material = null;
    private Queue<GameObject> m_targets;
    protected string m_sInstanceId;

    protected override void Awake()
    {
        // The zone stays hidden until Wake. Hide goes through MyRenderer, which uses the first
        // MeshRenderer found in the children.
        Hide();

        base.Awake();

        //find instance id
        int x, z;
        Utils.GetTileIndexes(transform.position, out x, out z);
        // Tile indexes 3 and 7 give "3_7". This id ties the crate's AI and the score messages to
        // this zone.
        m_sInstanceId = x + "_" + z;
    }

    public void Sleep()
    {
        IsAwake = false;
        Hide();
        // Deactivate only shows the renderer while awake, so clearing IsAwake first keeps it
        // hidden.
        Deactivate();
    }

    //need access from ai
    public void Wake()
    {
        IsAwake = true;
        Show();
        SpawnMyKOTHCrate();
    }

    public void Hide()
    {
        if (MyRenderer())
        {
            MyRenderer().enabled = false;
        }
    }

    public void Show()
    {
        if (MyRenderer())
        {
            MyRenderer().enabled = true;
        }
    }

    public Renderer MyRenderer()
    {
        if (m_myRenderer == null)
        {
            m_myRenderer = GetComponentInChildren<MeshRenderer>();
        }

        return m_myRenderer;
    }

    public bool IsAwake { get { return m_bIsAwake; } set { m_bIsAwake = value; } }

    public override bool Activate()
    {
        // A zone that is asleep refuses activation.
        if (!IsAwake)
        {
            return false;
        }

        // A repeated activation returns early, so the countdowns are not restarted.
        if (Activated)
        {
            return true;
        }

        m_fScoreCountdown = m_fScoreInterval;
        m_fBlinkCountdown = m_fBlinkInterval;

        IngameUI.Instance.DisplayKOTHScore(-1, true);

        PlayActivationEffects();

        // m_material is set only once a crate has been spawned.
        if (m_material)
        {
            Vector2 UVOffset = m_material.mainTextureOffset;
            UVOffset.x = m_fUV_X_OffsetActive;
            m_material.mainTextureOffset = UVOffset;
        }

        return base.Activate();
    }

    protected void SpawnMyKOTHCrate()
    {
        Vector3 pos = Utils.GetTileCenterPosition(base.gameObject.transform.position);
        Quaternion orient = Quaternion.identity;

        //spawn
        if (m_bSnapToGround)
        {
            float maxDistanceToGround = 2.0f;
            // The height is looked up within 2 units, using a fixed mask argument.
            pos.y = Utils.GetHeightAt(pos, maxDistanceToGround, 62982);
        }
        GameObject obj = Instantiate(Resources.Load(m_sCrateName), pos, orient) as GameObject;
        if (obj)
        {
            //Set material
            m_material = Utils.GetRendererMaterial(obj);
				  
            //Activate crates within loaded zone.    
            if (Utils.GetGameState())
            {
			    GameObject player = Utils.GetGameState().PlayerChar;
			    if (player != null)
			    {
			    	BoxCollider boxCollider = base.gameObject.GetComponent<BoxCollider>();
			    	if (boxCollider != null)
			    	{
			    		Vector3 playerPos = player.transform.position;
			    		// The player's height is replaced with the box centre's height, so only
			    		// the horizontal position decides containment.
			    		playerPos.y = ((boxCollider.bounds.min.y + boxCollider.bounds.max.y)/2.0f);
			    		if (boxCollider.bounds.Contains(playerPos))
			    		{
			    			// This activates straight away when the player is already inside the
			    			// zone at wake time.
			    			Activate();
			    		}
			    	}
			    }
		    }

		    object_ai ai = obj.GetComponent<object_ai>();
		    // The crate prefab must carry an object_ai component.
		    ai.SetKOTHParentId(m_sInstanceId);
        }
    }
    
    public override bool Deactivate()
    {
        if (IsAwake)
        {
            // This restores visibility in case deactivation happens mid-blink while the renderer
            // is off.
            Show();
        }

        IngameUI.Instance.DisplayKOTHScore(-1, false);

        if (m_material)
        {
            Vector2 UVOffset = m_material.mainTextureOffset;
            UVOffset.x = m_fUV_X_Offset;
            m_material.mainTextureOffset = UVOffset;
        }

        return base.Deactivate();
    }

    public void Update()
    {
        if (!Activated)
        {
            return;
        }

        m_fScoreCountdown -= Time.deltaTime;
        if (m_fScoreCountdown <= 0)
        {
            if (GetArenaManager())
            {
                // With an interval of 1 and a value of 1, ScoreManager turns these into the score
                // that is added and sent.
                int iScore = ScoreManager.CalculateArenaKOTHScore(m_fScoreInterval, m_iKingOfTheHillValue);
                GetArenaManager().IncrementKingOfTheHillScore(iScore);
                KOTHObj.SendData(m_sInstanceId, iScore, false);//Send everyone at same time
            }
            // The countdown resets to the full interval instead of adding to it, so any overshoot
            // below zero is dropped.
            m_fScoreCountdown = m_fScoreInterval;
        }

        m_fBlinkCountdown -= Time.deltaTime;
        if (m_fBlinkCountdown <= 0)
        {
            //blink KOTH crate
            if (MyRenderer() != null)
            {
                // Visibility toggles every 0.25 s by default, which makes one full on-off blink
                // every 0.5 s.
                MyRenderer().enabled = !MyRenderer().enabled;
            }
            m_fBlinkCountdown = m_fBlinkInterval;
        }
    }

    protected ArenaManager GetArenaManager()
    {
        if (m_arenaMan == null)
        {
            m_arenaMan = FindObjectOfType(typeof(ArenaManager)) as ArenaManager;
        }
        return m_arenaMan;
    }

    private void OnDrawGizmos()
    {
		Gizmos.color = Color.yellow;
		Gizmos.DrawCube(transform.position, new Vector3(m_fDrawSize*.8f, m_fDrawSize*1.8f, m_fDrawSize*.8f));
		Gizmos.color = new Color(1, 0.0f, 0.0f, 0.5F); //red transparent
		Gizmos.DrawWireCube(transform.position, new Vector3(m_fDrawSize, m_fDrawSize*2, m_fDrawSize));

        if(m_sIconName.Length > 0)
        {
            Gizmos.DrawIcon(transform.position, m_sIconName, true);
        }
    }
}
