/*
 * Drives a survival-mode progress bar with a row of boss icons. Every 0.25 seconds Update reads
 * the arena's completion percentage and rescales and recolours each icon. It then eases the slider
 * toward that value and, once there, fades all four panels out after two seconds. OnBossDefeat,
 * reached through the static BossDefeated on the last-started instance, advances a defeat counter,
 * writes a defeat label and spawns a pooled particle at that boss's icon. Update keeps that
 * particle running while time is slowed and destroys it four real seconds later. Start must run
 * first, since it finds the arena, slider, label and panels that the other methods use.
 */
using UnityEngine;

public class SurvivalProgress : MonoBehaviour
{
	public UISprite[] m_bossIcons;	
	private string[] m_villainIcons;
	public UISprite[] m_bossBGs;
	
	private UISlider m_progress;
	private UILabel m_label;
	private UIPanel m_panel;
	private UIPanel m_bossPanel;
	private UIPanel m_titlePanel;
	private UIPanel m_backgroundPanel;
	
	private float m_fLastUpdate;
	private float m_fTargetPct;
	private ArenaManager m_arena;
	private bool m_bInit;
	private bool m_bOnBossDefeat;
	private bool m_bWantBossPopup;
	/// <summary>
	/// Starts at -1 so the first OnBossDefeat raises it to 0, the index of the first boss icon and
	/// boss description.
	/// </summary>
	private int m_iLastBossDefeated = -1;
	
	public string m_sParticlePath;
	public Transform m_particleParent;
	private GameObject m_bossParticle;
	/// <summary>
	/// A value of -1 means not yet captured. The first icon's and first background's y scale then
	/// become the base size for scaling every icon.
	/// </summary>
	private float m_fBaseIconSize = -1f;
	private float m_fBaseBGSize = -1f;
	
	/// <summary>
	/// Real-time deadline for destroying the boss particle; -1 means no deadline is pending.
	/// </summary>
	private float m_fDestroyParticleBy = -1f;
	/// <summary>
	/// Real time when slowed time was first seen while a particle was showing.
	/// </summary>
	private float m_fPauseStartTime = -1f;
	
	/// <summary>
	/// The last instance whose Start ran; BossDefeated forwards to it.
	/// </summary>
	private static SurvivalProgress m_instance;
	
	/// <summary>
	/// Armed by Show. The fade-out is scheduled only if this is set when the slider reaches its
	/// target.
	/// </summary>
	private bool m_bReadyForFade;
	
	// Use this for initialization
	void Start ()
	{
		m_instance = this;
		m_arena = FindObjectOfType( typeof( ArenaManager ) ) as ArenaManager;
		
		m_label = this.GetComponentInChildren<UILabel>();		
		m_label.text = "Progress";
		m_titlePanel = NGUITools.FindInParents<UIPanel>( m_label.gameObject );
		
		m_progress = this.GetComponentInChildren< UISlider >();
		m_progress.sliderValue = 0.0f;
		
		m_backgroundPanel = NGUITools.FindInParents<UIPanel>( m_progress.gameObject );
		
		m_panel = this.GetComponent<UIPanel>();
		
		m_bossPanel = NGUITools.FindInParents<UIPanel>( m_bossIcons[ 0 ].gameObject );
		
		m_fTargetPct = 0.0f;
		m_fLastUpdate = Time.time;
	}
	
	void Update()
	{
		float fFadeDelay = 2.0f;
		//if showing boss reward
		if( m_bossParticle != null )
		{
			// While timeScale is below 1, the particle is driven with Simulate using real seconds
			// elapsed since the slow-down was first seen, because realtimeSinceStartup keeps
			// running regardless of timeScale.
			if( Time.timeScale < 1.0f )
			{
				if( m_fPauseStartTime < 0.0f )
				{
					m_fPauseStartTime = Time.realtimeSinceStartup;
				}
				
				m_bossParticle.particleSystem.Simulate( m_bossParticle.particleSystem.time + (Time.realtimeSinceStartup - m_fPauseStartTime) );
			}				
			
			// The deadline is in real time, so the particle is removed four seconds after spawning
			// even while paused. Clearing m_bOnBossDefeat lets the next refresh put the label back
			// to "Progress".
			if( m_fDestroyParticleBy > -1.0f && Time.realtimeSinceStartup >= m_fDestroyParticleBy )
			{
				m_fDestroyParticleBy = -1.0f;
				GameObject.Destroy( m_bossParticle );
				m_bOnBossDefeat = false;
			}
		}
		else if( m_bWantBossPopup && !InventoryPopup.IsOpen )
		{
			OnBossDefeat( 0 );
		}
		
		// Periodic refresh, at most every 0.25 seconds of scaled time. SetVictory pushes
		// m_fLastUpdate far ahead so this never runs again.
		if( Time.time - m_fLastUpdate >= 0.25f )
		{			
			m_fTargetPct = m_arena.GetCompletionPct();
			// A completion of 0 after the slider has already moved is read as 100%, so the bar
			// fills instead of dropping back.
			if( m_fTargetPct == 0.0f && m_progress.sliderValue > 0.0f )
			{
				m_fTargetPct = 1.0f;
			}
			
			// Any change re-enables and reshows the bar, which also re-arms the fade.
			if( m_fTargetPct != m_progress.sliderValue )
			{
				this.Enable();
				this.Show();
			}
					
			m_fLastUpdate = Time.time;
			
			// Current boss index. For example, 0.45 with 5 icons gives (int)2.25 = 2. A completion
			// of 1.0 gives 5, past the last icon, so every icon shows as beaten and none is
			// highlighted.
			int iCurBoss = (int)(m_fTargetPct * m_bossIcons.Length );
			if( m_villainIcons == null )
			{
				m_villainIcons = m_arena.GetSetDescriptor().VillanIcons;
			}
			
			if( !m_bOnBossDefeat )
			{
				m_label.text = "Progress";
				m_bOnBossDefeat = false;
			}
			
			// Stops at the shorter of the icon array and the set's villain icon names.
			for( int i = 0; i < m_bossIcons.Length && i < m_villainIcons.Length; i++ )
			{
				//sprite scale
				if( m_fBaseIconSize == -1.0f )
				{
					m_fBaseIconSize = m_bossIcons[ i ].transform.localScale.y;
					m_fBaseBGSize = m_bossBGs[ i ].transform.localScale.y;
				}
				
				// Icons shrink by 10% per step away from the current boss. With the current boss
				// at 2, icons 0 and 4 scale to 0.8 while icon 2 stays full size.
				float fMult = 1.0f - 0.1f * Mathf.Abs( iCurBoss - i );
				
				m_bossIcons[ i ].transform.localScale = new Vector3( m_fBaseIconSize, m_fBaseIconSize, 1.0f ) * fMult;
				m_bossBGs[ i ].transform.localScale = new Vector3( m_fBaseBGSize, m_fBaseBGSize, 1.0f ) * fMult;
				
				// Bosses not yet reached get the _BW sprite and a hidden background. Reached ones
				// get normal art, with a white circle for the current boss and green for earlier
				// ones.
				if( i > iCurBoss )
				{
					m_bossIcons[ i ].spriteName = m_villainIcons[ i ] + "_BW";
					m_bossBGs[ i ].alpha = 0.0f;
				}
				else
				{
					m_bossIcons[ i ].spriteName = m_villainIcons[ i ];
					m_bossBGs[ i ].alpha = 1.0f;
					
					if( i == iCurBoss )
					{
						m_bossBGs[ i ].spriteName = "Circle-White";
					}
					else
					{
						m_bossBGs[ i ].spriteName = "Circle-Green";
					}
				}
			}
		}
		
		// The slider only moves up; a target below it leaves the slider where it is.
		if( m_fTargetPct > 0.0f && m_progress.sliderValue < m_fTargetPct )
		{
			// Gaps larger than 0.2/0.9 (about 0.222) jump straight to the target. Smaller ones
			// creep at 0.05 per second, so a gap of 0.1 takes two seconds.
			if( m_fTargetPct - m_progress.sliderValue > 0.2f / 0.9f )
			{
				m_progress.sliderValue = m_fTargetPct;
			}
			else
			{
				m_progress.sliderValue += 0.05f * Time.deltaTime;
			}
			
			// Snaps to the target on arrival, and the fade is scheduled only if Show armed it.
			if( m_progress.sliderValue >= m_fTargetPct )
			{
				m_progress.sliderValue = m_fTargetPct;
				
				if( !m_bReadyForFade )
				{
					return;
				}
				
				// Each of four objects (this one and the boss, title and background panels) has
				// any existing tween's delay updated. Each then gets a 0.25-second fade from 1 to
				// 0 that waits fFadeDelay seconds.
				TweenAlpha tween = GetComponent< TweenAlpha >();
				if( tween != null )
				{
					tween.delay = fFadeDelay;
				}
				
				tween = TweenAlpha.Begin( base.gameObject, 0.25f, 0.0f );
				tween.from = 1.0f;
				tween.delay = fFadeDelay;
				
				tween = m_bossPanel.GetComponent< TweenAlpha >();
				if( tween != null )
				{
					tween.delay = fFadeDelay;
				}
				
				tween = TweenAlpha.Begin( m_bossPanel.gameObject, 0.25f, 0.0f );
				tween.from = 1.0f;
				tween.delay = fFadeDelay;
				
				tween = m_titlePanel.GetComponent< TweenAlpha >();
				if( tween != null )
				{
					tween.delay = fFadeDelay;
				}
				
				tween = TweenAlpha.Begin( m_titlePanel.gameObject, 0.25f, 0.0f );
				tween.from = 1.0f;
				tween.delay = fFadeDelay;
				
				tween = m_backgroundPanel.GetComponent< TweenAlpha >();
				if( tween != null )
				{
					tween.delay = fFadeDelay;
				}
				
				tween = TweenAlpha.Begin( m_backgroundPanel.gameObject, 0.25f, 0.0f );
				tween.from = 1.0f;
				tween.delay = fFadeDelay;
				
				// Stays disarmed until the next Show.
				m_bReadyForFade = false;
			}
		}
	}
	
	/// <summary>
	/// Caches the villain icon names, assigns the unfaded sprites and captures base sizes. Enable
	/// runs it once, before the first activation.
	/// </summary>
	protected void Init()
	{
		if( m_villainIcons == null )
		{
			m_villainIcons = m_arena.GetSetDescriptor().VillanIcons;
		}
		
		for( int i = 0; i < m_bossIcons.Length && i < m_villainIcons.Length; i++ )
		{
			m_bossIcons[ i ].spriteName = m_villainIcons[ i ];
			
			//sprite scale
			if( m_fBaseIconSize == -1.0f )
			{
				m_fBaseIconSize = m_bossIcons[ i ].transform.localScale.y;
				m_fBaseBGSize = m_bossBGs[ i ].transform.localScale.y;
			}
		}
		
		m_bInit = true;
	}
	
	/// <summary>
	/// Fills the slider at once and targets 100%. Because the slider already equals the target, the
	/// easing branch in Update never runs, so no fade is scheduled.
	/// </summary>
	public void SetVictory()
	{
		m_fLastUpdate = 1.0E12f; //keeps the periodic progress refresh from running again
		m_fTargetPct = 1.0f;
		
		if( m_progress != null )
		{
			m_progress.sliderValue = 1.0f;
		}
	}
	
	/// <summary>
	/// Sets the target without moving the slider, so Update eases toward it until the next periodic
	/// refresh replaces the target with the arena's value.
	/// </summary>
	public void SetFull()
	{
		Enable();
		Show();
		m_fTargetPct = 1.0f;
		Debug.LogWarning( "Force full progress" );
	}
	
	public void Enable()
	{
		if( !m_bInit )
		{
			Init();
		}
		
		NGUITools.SetActive( base.gameObject, true );
	}
	
	public void Disable()
	{
		NGUITools.SetActive( base.gameObject, false );
	}
	
	/// <summary>
	/// Sets all four alphas back to 1, undoing Hide or a finished fade, and arms the next fade.
	/// </summary>
	public void Show()
	{
		Enable();
		
		m_bReadyForFade = true;
		
		m_panel.alpha = 1.0f;
		m_bossPanel.alpha = 1.0f;
		m_titlePanel.alpha = 1.0f;
		m_backgroundPanel.alpha = 1.0f;
	}
	
	/// <summary>
	/// Each panel is checked for null, so Hide can run before Start has found the panels.
	/// </summary>
	public void Hide()
	{
		if( m_panel != null )
		{
			m_panel.alpha = 0.0f;
		}
		
		if( m_bossPanel != null )
		{
			m_bossPanel.alpha = 0.0f;
		}
		
		if( m_titlePanel != null )
		{
			m_titlePanel.alpha = 0.0f;
		}
		
		if( m_backgroundPanel != null )
		{
			m_backgroundPanel.alpha = 0.0f;
		}
		
		if( m_bossParticle != null )
		{
			GameObject.Destroy( m_bossParticle );
		}
	}
	
	/// <summary>
	/// Does nothing if no instance has started.
	/// </summary>
	public static void BossDefeated()
	{
		if( m_instance == null )
		{
			return;
		}
		
		m_instance.OnBossDefeat( 0 );
	}
	
	protected void OnBossDefeat( int iIndex )
	{
		// If the inventory popup is open, the defeat is only flagged, and Update replays it once
		// the popup closes. A call made while the flag is already set goes ahead.
		if( !m_bWantBossPopup && InventoryPopup.IsOpen )
		{
			m_bWantBossPopup = true;
			return;
		}
		
		
		Debug.Log( "SurvivalProgress >> OnBossDefeat" );
		
		m_iLastBossDefeated++;
	
		ArenaEnemy boss = m_arena.GetBossDescription( m_iLastBossDefeated );
		if( boss != null )
		{
			m_label.text = m_arena.GetBossDescription( m_iLastBossDefeated ).DisplayName + " Defeated!";
		}
		else
		{
			m_label.text = "Defeated!";
		}
	
		// Indexes m_bossIcons with the defeat counter, so defeats must not outnumber the icons.
		Vector3 particlePos = m_bossIcons[ m_iLastBossDefeated ].transform.localPosition;
		particlePos.z = 5.0f;
		
		ResourceManager.RegisterPool( m_sParticlePath, 1 );
		
		//do a few times because a few particle types are pooled together so might get some similar but different ones from the pool
		for( int i = 0; i <= 5; i++ )
		{
			// Up to six attempts, stopping at the first non-null resource.
			m_bossParticle = ResourceManager.RequestPooledResource( m_sParticlePath, Vector3.zero, false, true, m_particleParent );
			if( m_bossParticle != null )
			{
				m_bossParticle.transform.localPosition = particlePos;
				m_bossParticle.layer = this.gameObject.layer;
				Debug.LogWarning( "OnBossDefeat >> " + m_bossParticle + " (" + m_bossParticle.transform.localPosition + ")" );
			}
			else
			{
				Debug.LogWarning( "OnBossDefeat >> Particle is null!" );
			}
			
			if( m_bossParticle != null )
			{
				break;
			}
		}
		
		m_bOnBossDefeat = true;
		m_bWantBossPopup = false;
		m_fDestroyParticleBy = Time.realtimeSinceStartup + 4.0f;
	}
}
