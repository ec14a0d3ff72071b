/*
 * Plays a one-shot revive animation at a target transform, then notifies a listener and destroys
 * itself. Update calls Display once, while m_bInit is set and the game is unpaused. Display clears
 * m_bInit, so later frames wait for the animation to end, then send "CallRevive" and destroy the
 * object.
 */
using UnityEngine;

public class DeadmanController : MonoBehaviour
{
	protected GameObject m_listener;
	
	private GameState	m_gameState;
	private Transform	m_tTarget;
	private bool		m_bInit	=	true;
	
	void Update()
	{
		// While paused, m_bInit stays true, so neither branch runs and Display is only delayed.
		if (
			m_bInit 			&&
			GetGameState()		&&
			!GetGameState().IsPaused()
		)
		{
			Display();
		}
		else if (!m_bInit && !animation.isPlaying)
		{
			if (m_listener != null)
			{
				m_listener.SendMessage( "CallRevive" );
			}
			
			Destroy(gameObject);
		}
	}
	
	public void SetInfo( Transform target, GameObject listener )
	{
		m_listener	=	listener;
		m_tTarget	=	target;
		// Setting m_bInit again makes Update replay Display at the new target.
		m_bInit		=	true;
		GetGameState();
	}
	
	public void Display()
	{
		string motion	=	"revive0" + Random.Range(1,2);
		
		this.transform.position			=	this.m_tTarget.position;
		if (motion == "revive02")
		{
    		// The revive02 motion faces the opposite way, so the target's rotation is turned 180
    		// degrees about the Y axis.
    		this.transform.rotation			=	Quaternion.Euler(this.m_tTarget.rotation.eulerAngles + new Vector3( 0, 180, 0 ));
		}
		else
		{
    		this.transform.rotation			=	this.m_tTarget.rotation;
		}
		
		this.animation.Play(motion);
		
		m_bInit			=	false;
	}
	
	public GameState GetGameState()
	{
		if (m_gameState == null)
		{
			// The scene's GameState is looked up once and cached; if none exists, the field stays
			// null and the search repeats on each call.
			m_gameState = (GameState) FindObjectOfType(typeof(GameState));
		}
		return m_gameState;
	}
}
