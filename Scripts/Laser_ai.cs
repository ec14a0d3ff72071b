/*
 * Draws a projectile as a jittered beam between a start point and an end point, using a
 * LineRenderer laid out again every frame. The start stays at the weapon while the attacker is
 * firing. The end is the moving projectile transform until arrival, and after that the target
 * raised by m_fTargetHeight, or a stored end point. The base Update in Projectile_ai moves the
 * transform and polls CanSpawnEffect and CanDestroySelf, which this class answers with timers
 * derived from m_TargetEffectDelay and m_DestroyMeDelay. Once firing stops, the start point creeps
 * toward the end until the beam is marked for destruction.
 */
using UnityEngine;
using System;

public sealed class Laser_ai : Projectile_ai  
{
    public float m_StartDelay = 0f;	
	public float m_TargetEffectDelay = .5f;
	public float m_DestroyMeDelay = .5f;
	public int m_NumberBeamNodes = 5;
	public float m_laserWidth = 0.2f;
	public float m_laserWidthEnd = -1f;
	public float m_noise = 0.05f;
	public float m_maxBeamLength = 1f;

	private LineRenderer m_lineRenderer;
	
	private float m_fPrevUpdateTime=0;
	private float m_fSpawnEffectTime=0;
	private float m_fDestroyTime = 0;
	private float m_fOrigSpeed = 0;
	private Vector3 m_vecStartPos = Vector3.zero;
	private Vector3 m_vecEndPos = Vector3.zero;
	private Transform m_endEffectTransform = null;
	public ParticleSystem m_endEffect = null;
	private FigureBase m_AttackerFigureBase;
	private bool m_bStillFiring = true;
	private bool m_bAtDestination = false;
	private bool m_bShortenBeam =false;
	private float m_fStartTime = 0;
	
	/// <summary>
	/// -99 is a sentinel meaning the inspector value has not been captured yet.
	/// </summary>
	private float m_maxBeamLengthReset = -99f;
	private int m_NumberBeamNodesReset = -99;

	//*****************
	// Unity Functions
	//*****************
	public override void Reset()
	{
		base.Reset();
		// The first Reset captures the inspector values and later Resets restore them, so changes
		// made during one shot do not carry into the next pooled use.
		if(m_maxBeamLengthReset == -99f)
		{
			m_maxBeamLengthReset = m_maxBeamLength;
		}
		m_maxBeamLength = m_maxBeamLengthReset;
		
		if(m_NumberBeamNodesReset == -99f)
		{
			m_NumberBeamNodesReset = m_NumberBeamNodes;
		}
		m_NumberBeamNodes = m_NumberBeamNodesReset;
		m_fSpawnEffectTime=0;
        m_fDestroyTime = 0;
		m_fOrigSpeed = 0;
		m_bStillFiring = true;
		m_bAtDestination = false;
		m_bShortenBeam = false;
		m_fStartTime = 0;
		// A non-zero delay sets a future start time that Update waits for. Zero leaves
		// m_fStartTime at 0, which Update treats as no gate.
		if(m_StartDelay !=0.0f)
		{
			m_fStartTime = Time.time + m_StartDelay;
		}
		
		// All vertices collapse onto the current position, so a reused beam does not show its
		// previous path.
		if(m_lineRenderer)
		{
			Vector3 vTmp = base.transform.position;
			for(int i=0; i < m_NumberBeamNodes; ++i)
			{
				m_lineRenderer.SetPosition(i, vTmp);
			}
		}
		
		// RenderLaser treats a zero start as unset and stops firing, until Initialize sets the
		// start again through SetStartPosition.
		m_vecStartPos = Vector3.zero;
	}

	public override void Start()
	{
		m_lineRenderer = GetComponent<LineRenderer>();
		if(m_lineRenderer==null)
		{
			gameObject.AddComponent<LineRenderer>();				
			m_lineRenderer = GetComponent<LineRenderer>();
			if(m_lineRenderer==null)
			{
				Debug.LogError("Laser_ai cannot find line renderer");
				base.Start();
				return;
			}
		}
		// A negative end width means the end matches the start width, so the default of -1 gives a
		// uniform beam.
		if(m_laserWidthEnd < 0f)
		{
			m_laserWidthEnd = m_laserWidth;
		}
		m_lineRenderer.SetWidth(m_laserWidth, m_laserWidthEnd);
		m_endEffect = GetComponentInChildren<ParticleSystem>();
		if(m_endEffect)
		{
			m_endEffectTransform = m_endEffect.transform;
		}
		base.Start();
		// At least two vertices are needed, because vertex 0 is the start and the last vertex is
		// the end. With 5 nodes, vertices 1 to 3 are the noisy midpoints.
		if(m_NumberBeamNodes <= 1)
		{
			m_NumberBeamNodes = 2;
		}
		m_lineRenderer.SetVertexCount(m_NumberBeamNodes);
		
		if(m_StartDelay !=0.0f)
		{
			m_fStartTime = Time.time + m_StartDelay;
		}
	}
	
	public override void Update()
	{
		if(m_lineRenderer ==null)
		{
			return;
		}
		if(m_bInitialized == false)
		{
			return;
		}
		if( m_fStartTime != 0 && m_fStartTime > Time.time )
		{
			return;
		}
		
		RenderLaser();
		base.Update();
		
		// Once arrival has been flagged, MoveProjectile drives the transform alongside the base
		// movement.
		if(m_bAtDestination)
			MoveProjectile();
	}

	//********
	// Public
	//********
	public override void AdjustSpeed()
	{
		// Speed scales with distance in tiles. For example, an original speed of 30 over 4 units
		// with a tile size of 2 gives 60, which is clamped to 50. m_fOrigSpeed is captured only
		// while it is 0, and Reset zeroes it.
		Vector3 targetDirection = (m_transformTarget.position - m_MyTransform.position);
		if(m_fOrigSpeed==0)
		{
			m_fOrigSpeed = m_fSpeed;
		}
		m_fSpeed = m_fOrigSpeed * targetDirection.magnitude / m_fTileSize;
		if(m_fSpeed > 50)
		{
			if(m_debug)
				Debug.Log("AdjustSpeed to 50 was "+ m_fSpeed);
			m_fSpeed = 50;
		}	
		if(m_debug)
			Debug.Log("AdjustSpeed: "+m_fSpeed);
		if(m_AttackerFigureBase == null)
		{
			m_AttackerFigureBase = m_goAttacker.GetComponent<FigureBase>();
		}	
		
		// The end point starts at the spawn position. MoveProjectile or IsStillInFiringAnimation
		// replace it later.
		m_vecEndPos = m_MyTransform.position;
		
		if(m_debug)
		if(m_vecEndPos.y > 5f)
		{
			Debug.Log("m_targetPosition: "+m_MyTransform.position.y+ " , "+ m_vecEndPos.y);
		}
	}
	
	/// <summary>
	/// The first call flags arrival, moves the particle effect to the target and starts a timer.
	/// With a delay of 0.5 and a first call at t=10, the spawn time becomes 10.5 and the call
	/// returns false. At t=10.3 it returns true, because 10.5 &lt; 10.3+0.25. Past 10.5 it sets the
	/// destroy time to now plus m_DestroyMeDelay and returns true. Once m_bSpawningEffect is set,
	/// it returns false.
	/// </summary>
	public override bool CanSpawnEffect()
	{
		if(m_bSpawningEffect)
			return false;
		if(!m_bAtDestination)
		{
			if(m_endEffect)
			{
				m_endEffectTransform.position = m_transformTarget.position;
				if(!m_endEffect.isPlaying)
				{
					m_endEffect.Play();
				}
			}
			m_bAtDestination = true;
		}
		if(m_fSpawnEffectTime == 0)
		{
			m_fSpawnEffectTime = Time.time + m_TargetEffectDelay;
			if(m_debug)
			{
				Debug.Log("Setting DespawnTime");
			}
		}
		else
		if(m_fDestroyTime == 0)
		{
			if(m_fSpawnEffectTime < Time.time)
			{
				if(m_debug)
				{
					Debug.Log("CanSpawnEffect return true");
				}
				m_fDestroyTime = Time.time + m_DestroyMeDelay;
				return true;
			}
			else
			if(m_fSpawnEffectTime < Time.time + m_TargetEffectDelay*0.5f)
			{
				return true;
			}
		}
		return (m_fDestroyTime != 0);
	}
	
		/// <summary>
		/// While a destroy time is set and still in the future, the beam lives only as long as it
		/// is still firing. An unset or past destroy time allows destruction.
		/// </summary>
		public override bool CanDestroySelf() 
	{
		if(m_fDestroyTime !=0 && m_fDestroyTime > Time.time)
			return m_bStillFiring;
		return true;
	}		

	//*********
	// Private
	//*********
	private void RenderLaser()
	{
	    UpdateStartPosition();
 		Vector3 vecEndPosition;
		if(m_bAtDestination)
		{
			if(m_bFollowTarget && m_transformTarget && !IsMiss())
			{
				vecEndPosition = m_transformTarget.position;
				vecEndPosition.y += m_fTargetHeight;
			}
			else
			{
				vecEndPosition = m_vecEndPos;
			}
		}	
		else
		{
			vecEndPosition = m_MyTransform.position;
		}
		
		// A zero vector at either end counts as unset, so the beam stops firing and nothing is
		// drawn this frame.
		if(vecEndPosition.sqrMagnitude == 0 || m_vecStartPos.sqrMagnitude == 0)
		{
			m_bStillFiring = false;
			return;
		}
		Vector3 noiseVector = Vector3.zero;
		Vector3 segmentVector = (vecEndPosition - m_vecStartPos);
		Vector3 segmentInc = segmentVector/(float)m_NumberBeamNodes;
		
		// This flag latches: once the beam has exceeded m_maxBeamLength, it stays set until Reset.
		if(!m_bShortenBeam && segmentVector.sqrMagnitude > m_maxBeamLength*m_maxBeamLength)
		{
			m_bShortenBeam = true;
		}
		
		if(m_bShortenBeam || !m_bStillFiring)
		{
			if(!m_bAtDestination && m_bStillFiring)
			{
				if(m_bShortenBeam && m_bAtDestination)
				{
					segmentVector.Normalize();
					m_maxBeamLength -= Time.deltaTime * 20f;
					if(m_maxBeamLength < 0.001f)
					{
						m_maxBeamLength = 0.001f;
						m_fDestroyTime = Time.time-1;
						Debug.Log("Set to be destroyed");
					}
					m_vecStartPos = vecEndPosition - segmentVector * m_maxBeamLength;
					segmentVector = (vecEndPosition - m_vecStartPos);
					segmentInc = segmentVector/(float)m_NumberBeamNodes;
				}
			}
			else
			{
				// Each frame the start moves a tenth of the remaining gap toward the end. A gap of
				// 30 gives a step of 3, then 2.7, and so on. When the step falls below 1 unit (a
				// gap under 10), the destroy time is set in the past so CanDestroySelf returns
				// true.
				Vector3 normalMovement = (vecEndPosition - m_vecStartPos);
				Vector3 vecBurn = normalMovement;
				vecBurn /= 10.0f;
				if(vecBurn.sqrMagnitude < 1.0f)
				{
					m_fDestroyTime = Time.time - 1;
				}
				m_vecStartPos +=  vecBurn;
				segmentVector = (vecEndPosition - m_vecStartPos);
				segmentInc = segmentVector/(float)m_NumberBeamNodes;
			}
		}
		
		m_lineRenderer.SetPosition(0, m_vecStartPos);
 
		int i;
		// Noise offsets only x and z on the interior vertices. The loop leaves i at N-1, so the
		// final SetPosition writes the last vertex exactly at the end.
		for(i = 1; i <m_NumberBeamNodes-1; ++i)
		{
			if(m_noise != 0f)
			{
				noiseVector.x =  UnityEngine.Random.Range(-m_noise,m_noise);
				noiseVector.z =  UnityEngine.Random.Range(-m_noise,m_noise);
			}
			m_lineRenderer.SetPosition(i, m_vecStartPos+ (segmentInc*(float) i) + noiseVector); 
		}
		m_lineRenderer.SetPosition(i, vecEndPosition); 
	}
	
	/// <summary>
	/// Initialize calls this last, after setting m_transformWeapon.
	/// </summary>
	protected override void SetStartPosition()
	{
		m_vecStartPos = m_transformWeapon.position;
	}

	private void UpdateStartPosition()
	{
		// This re-anchors the start to the weapon each frame while firing. After firing stops, the
		// start stays where it was, so the burn-in step can move it.
		bool bAmFiring = IsStillInFiringAnimation();

		//
		// While the firing animation is still running,
		// keep the beam's start at the weapon.
		if(m_transformWeapon && bAmFiring)
		{
			m_vecStartPos = m_transformWeapon.position;
			if( m_debug)
				Debug.Log("m_vecStartPos: "+m_vecStartPos.x+", "+ m_vecStartPos.y);
			
		}

	}
	
	private bool IsStillInFiringAnimation()
	{
		if(m_bStillFiring == false)
		{
			return false;
		}
		
		// When the attacker reports that it is not actually firing, the beam switches to release.
		// It stops firing, freezes the end at the transform and doubles the original speed. With
		// no FigureBase cached from AdjustSpeed, the check is skipped.
		if(m_AttackerFigureBase && m_AttackerFigureBase.ActuallyFiring == false)
		{
			m_bStillFiring = false;
			m_vecEndPos = m_MyTransform.position;
			m_fSpeed = m_fOrigSpeed* 2.0f;
            if (m_debug)
                Debug.Log("IsInEndFiringAnimation returns true");
			return false;
		}
		
		return true;
	}

	private void MoveProjectile()
	{
		if(m_bFollowTarget && m_transformTarget && !IsMiss())
		{
			float temp = m_vecEndPos.y;
			m_vecEndPos = m_transformTarget.position;
			m_vecEndPos.y += m_fTargetHeight;
			if(m_debug)
			if(temp != m_vecEndPos.y)
			{
				Debug.Log("m_vecEndPos: "+m_vecEndPos.x+", "+ m_vecEndPos.y+ ": "+temp);
			}
		}

		// This runs only inside the delay window after arrival. Before the spawn time is set, it
		// is 0 and the method returns.
		if(m_fSpawnEffectTime < Time.time)
		{
			return;
		}
		// The new position mirrors the start through the current position, which doubles its
		// offset from the start.
		Vector3 vecNewPos = m_MyTransform.position + (m_MyTransform.position-m_vecStartPos);
		Vector3 vecOldPos = m_MyTransform.position;
		// A zero position is treated as invalid, so the effect window is closed and firing stops.
		if(vecOldPos == Vector3.zero)
		{
			m_fSpawnEffectTime = Time.time - m_TargetEffectDelay - 1;
			m_bStillFiring=false;
			Debug.Log("vOldPos == Vector3.zero");
			return;
		}
		Vector3 vecOldDir  = m_vecEndPos - m_vecStartPos;
		MoveToPosition(vecNewPos);
		Vector3 vecNewDir = m_vecEndPos - m_vecStartPos;
		Vector3 vecOldDirSave = vecOldDir;
		vecOldDir.Normalize();
		vecNewDir.Normalize();
		// A negative dot product means the start-to-end direction flipped across MoveToPosition.
		// The window is then closed, the start is put back at the old offset behind the end, and
		// firing ends.
		float fDot = Vector3.Dot(vecOldDir, vecNewDir);
		if(fDot < 0)
		{
			m_fSpawnEffectTime = Time.time - m_TargetEffectDelay - 1;
			m_vecStartPos = m_vecEndPos - vecOldDirSave;
			if(m_debug)
			Debug.Log("m_vecStartPos 2: "+m_vecStartPos.x+", "+ m_vecStartPos.y + ", "+ m_vecStartPos.z);
			m_bStillFiring = false;
		}
	}
}
