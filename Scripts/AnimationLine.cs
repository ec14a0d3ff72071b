/*
 * Draws a two-point line between a figure's spawn start and end dummies while its spawn animation
 * plays, then removes itself. Initialize must run first: it resolves the animation, both dummy
 * transforms and a LineRenderer, and sets m_bValid only when all of them exist. Update checks that
 * flag each frame and moves both line ends to follow the dummies.
 */
using UnityEngine;

public class AnimationLine : MonoBehaviour
{
	public float m_StartWidth = 1;
	public float m_EndWidth = 1;
	
	Transform		m_tLineStart;
	Transform		m_tLineEnd;
	LineRenderer	m_lineRenderer;
	bool			m_bValid;
	
	Animation		m_myAnimation;
	string			m_SpawnAnimName;
	bool			m_bPlayingSpawnAnim;
	
	public void Initialize( AI_Base aiBase, Animation animationArray )
	{
		if ( aiBase == null || animationArray == null )
		{
			return;
		}
		
		m_myAnimation = animationArray;
		m_SpawnAnimName = aiBase.GetSpawnAnimationName();
		if ( string.IsNullOrEmpty( m_SpawnAnimName ) )
		{
			return;
		}
		
		// Records whether the spawn animation was already running at setup; Update removes the
		// line after the animation stops only when this was true, otherwise the line stays.
		m_bPlayingSpawnAnim = m_myAnimation.IsPlaying(m_SpawnAnimName);
		
		m_tLineStart 	= aiBase.GetFigureComponent("Spawndummy_start");
		m_tLineEnd		= aiBase.GetFigureComponent("Spawndummy_end");
		
		m_bValid = (m_tLineStart != null) && (m_tLineEnd != null);
		if ( !m_bValid )
		{
			return;
		}
		
		m_lineRenderer = GetComponent<LineRenderer>();
		if ( m_lineRenderer == null )
		{
			Debug.LogWarning( "AnimationLine really should have a LineRenderer as a component" );
			// If the object has no renderer, one is added and fetched again; if it still cannot be
			// found, m_bValid is cleared so Update does nothing.
			gameObject.AddComponent(typeof(LineRenderer));
			
			m_lineRenderer = GetComponent<LineRenderer>();
			
			if ( m_lineRenderer == null )
			{
				Debug.LogError( "AnimationLine cannot find line renderer" );
				m_bValid = false;
				return;
			}
		}
		
		m_lineRenderer.SetWidth(m_StartWidth, m_EndWidth);
		// Two vertices: index 0 follows the start dummy and index 1 the end dummy.
		m_lineRenderer.SetVertexCount( 2 );
	}
	
	public bool Valid()
	{
		return m_bValid;
	}
	
	void Update()
	{
		if ( m_bValid )
		{
			if ( m_myAnimation != null && m_myAnimation.IsPlaying( m_SpawnAnimName ) )
			{
				m_lineRenderer.SetPosition(0, m_tLineStart.position);
				m_lineRenderer.SetPosition(1, m_tLineEnd.position);
			}
			else if (m_bPlayingSpawnAnim)
			{
				// Clears the line, then removes the renderer and this component so the teardown
				// runs only once.
				m_lineRenderer.SetVertexCount( 0 );
				Destroy( m_lineRenderer );
				DestroyObject( this );
			}
		}
	}
}
