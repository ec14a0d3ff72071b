using System;
using UnityEngine;

public class IsometricController : MonoBehaviour
{
	private GameState m_gameState = null;
	private IsometricCamera m_isoCamera = null;
	public enum GestureType
	{
		/// <summary>
		/// Values come after TAP in order; only TAP and DRAG_DOWN are passed on here.
		/// </summary>
		TAP = 0,			// Movement
		DRAG_LEFT,
		DRAG_RIGHT,
		DRAG_UP,
		DRAG_DOWN,			// Attack
	}

	float m_fLastTappedTime = 0.0f;
	
	private bool m_bPinching = false;
	
	private RaycastHit m_hitDragTarget;
	private bool m_bHaveDragTarget = false;
	
	private Vector2 m_fv2DragStart;
	private int m_iDragFinger = -1;
	
	// Use this for initialization
	private void Awake()
	{
	}
	void Start()
	{
		GetGameState();
	}
	
	void Reset()
	{
		// Runs when the component is reset in the editor.
		this.gameObject.tag = "Player";
	}
	
	/// <summary>
	/// Determines whether the game is paused.
	/// </summary>
	/// <returns><c>true</c> if the game is paused; otherwise, <c>false</c>.</returns>
	private bool IsGamePaused() 
	{
		if( GetGameState() )
		{
			return GetGameState().IsPaused();
		}
		else
		{
			return false;	// failed to retrieve the GameState
		}
	}
	
	
	protected GameState GetGameState()
	{
		if ( !m_gameState)
		{
			m_gameState = (GameState)FindObjectOfType(typeof(GameState));
		}
		return m_gameState;
	}

	private void OnEnable()
	{
		if( m_gameState && m_gameState.m_debug)
		{
			Debug.Log("Registering finger gesture events from C# script");
		}
		// Each handler is unsubscribed in OnDisable to keep the static events from holding this
		// object.
		FingerGestures.OnFingerTap += new FingerGestures.FingerTapEventHandler(FingerGestures_OnFingerTap);
		FingerGestures.OnFingerDoubleTap += new FingerGestures.FingerTapEventHandler(FingerGestures_OnFingerDoubleTap);
		FingerGestures.OnFingerSwipe += new FingerGestures.FingerSwipeEventHandler(FingerGestures_OnFingerSwipe);
		FingerGestures.OnFingerDragBegin += new FingerGestures.FingerDragBeginEventHandler(FingerGestures_OnFingerDragBegin);
		FingerGestures.OnFingerDragMove += new FingerGestures.FingerDragMoveEventHandler(FingerGestures_OnFingerDragMove);
		FingerGestures.OnFingerDragEnd += new FingerGestures.FingerDragEndEventHandler(FingerGestures_OnFingerDragEnd);
		FingerGestures.OnPinchBegin += new FingerGestures.PinchEventHandler(FingerGestures_OnPinchBegin);
		FingerGestures.OnPinchMove += new FingerGestures.PinchMoveEventHandler(FingerGestures_OnPinchMove);
		FingerGestures.OnPinchEnd += new FingerGestures.PinchEventHandler(FingerGestures_OnPinchEnd);
	}
	
	private void OnDisable()
	{
		FingerGestures.OnFingerTap -= new FingerGestures.FingerTapEventHandler(FingerGestures_OnFingerTap);
		FingerGestures.OnFingerDoubleTap -= new FingerGestures.FingerTapEventHandler(FingerGestures_OnFingerDoubleTap);
		FingerGestures.OnFingerSwipe -= new FingerGestures.FingerSwipeEventHandler(FingerGestures_OnFingerSwipe);
		FingerGestures.OnFingerDragBegin -= new FingerGestures.FingerDragBeginEventHandler(FingerGestures_OnFingerDragBegin);
		FingerGestures.OnFingerDragMove -= new FingerGestures.FingerDragMoveEventHandler(FingerGestures_OnFingerDragMove);
		FingerGestures.OnFingerDragEnd -= new FingerGestures.FingerDragEndEventHandler(FingerGestures_OnFingerDragEnd);
		FingerGestures.OnPinchBegin -= new FingerGestures.PinchEventHandler(FingerGestures_OnPinchBegin);
		FingerGestures.OnPinchMove -= new FingerGestures.PinchMoveEventHandler(FingerGestures_OnPinchMove);
		FingerGestures.OnPinchEnd -= new FingerGestures.PinchEventHandler(FingerGestures_OnPinchEnd);
	}

	#region FingerGestureMethods

	/// <summary>
	/// Fingers the gestures on finger double tap.
	/// </summary>
	/// <param name="fingerIndex">Finger index.</param>
	/// <param name="fingerPos">Finger position.</param>
	private void FingerGestures_OnFingerDoubleTap(int fingerIndex, Vector2 fingerPos)
	{
		if( m_gameState && m_gameState.m_debug )
		{
			Debug.Log("Finger Gesture DoubleTap index: " + fingerIndex);
		}
	}
	
	/// <summary>
	/// Fingers the gestures on finger tap.
	/// </summary>
	/// <param name="fingerIndex">Finger index.</param>
	/// <param name="fingerPos">Finger position.</param>
	private void FingerGestures_OnFingerTap(int fingerIndex, Vector2 fingerPos)
	{
	
		float Tappedtime = Time.time;

		// Taps within 0.25 s of the last accepted one are dropped; a rejected tap does not reset
		// the timer.
		if(Tappedtime - m_fLastTappedTime < 0.25f)
		{
			return;
		}
		else
		{
			m_fLastTappedTime = Tappedtime;
		}



		if( m_gameState && m_gameState.m_debug )
		{
			Debug.Log("Finger Gesture Tap fingerIndex: " + fingerIndex + " screen pos: ("+fingerPos.x+","+fingerPos.y+") "+m_fLastTappedTime);
		}

		// Taps landing on the in-game UI are left to the UI.
		if( !GestureAllowed || ( IngameUI.Instance != null && IngameUI.Instance.TestUICollide( fingerPos )) )
		{
			if( m_gameState && m_gameState.m_debug )
				Debug.Log("GestureAllowed = " + GestureAllowed + ": " + IngameUI.Instance);
			return;
		}
	
		// Movement on or off
		if( !Pinching )
		{
			Ray screenray = Camera.main.ScreenPointToRay(fingerPos);
			RaycastHit hit;
			// Ignores layers 2, 13 and 14; the drag raycast still hits layer 14.
			if (Physics.Raycast(screenray,out hit,1000, ~(1 << 13 | 1 << 14 | 1 << 2)) && hit.transform != null) {
				if( m_gameState )
				{
					if( m_gameState.m_debug)
						Debug.Log("Hit: " + hit.transform.name + " Tag = " + hit.transform.gameObject.tag);
					
					m_gameState.HandleUserInput( hit, GestureType.TAP );
				}
			}
			else
			{
				if( m_gameState && m_gameState.m_debug)
					Debug.Log(" Tap hit nothing");
			}
		}
		else
		{
			if( m_gameState && m_gameState.m_debug )
			{
				Debug.Log("Pinching");
			}
		}
	}

	/// <summary>
	/// Fingers the gestures on finger swipe.
	/// </summary>
	/// <param name="fingerIndex">Finger index.</param>
	/// <param name="startPos">Start position.</param>
	/// <param name="direction">Direction.</param>
	/// <param name="velocity">Velocity.</param>
	private void FingerGestures_OnFingerSwipe(int fingerIndex, Vector2 startPos, FingerGestures.SwipeDirection direction, float velocity)
	{
		if( !GestureAllowed )
		{
			return;
		}
		if( m_gameState && m_gameState.m_debug )
		{
			Debug.Log("Swiped " + direction + " with finger " + fingerIndex + " and velocity " + velocity);
		}
	}
	
	/// <summary>
	/// Fingers the gestures on finger drag begin.
	/// </summary>
	/// <param name="iFingerIndex">I finger index.</param>
	/// <param name="v2FingerPos">V2 finger position.</param>
	/// <param name="v2StartPos">V2 start position.</param>
	private void FingerGestures_OnFingerDragBegin(int iFingerIndex, Vector2 v2FingerPos, Vector2 v2StartPos)
	{
		if( !GestureAllowed )
		{
			return;
		}
		
		if( Pinching )
		{
			return;
		}
		
		m_iDragFinger 	= iFingerIndex;
		m_fv2DragStart 	= v2StartPos;
		Ray screenray = Camera.main.ScreenPointToRay(m_fv2DragStart);
		m_bHaveDragTarget = false;
		
		RaycastHit hit;
		if (Physics.Raycast(screenray,out hit,1000, ~(1 << 13 | 1 << 2))) {
			if(hit.transform != null)
			{
				if( m_gameState && m_gameState.m_debug )
				{
					Debug.Log("Startdrag hit: " + hit.transform.name + " Tag = " + hit.transform.gameObject.tag);
				}
				// Only set the target if it's a unit or attackable scenery (tiles are not)
				if( hit.transform.name.StartsWith("tile") || hit.transform.gameObject.CompareTag ("MoveableObject"))
				{
					m_bHaveDragTarget = false;
				}
				else
				{
					m_hitDragTarget		= hit;
					m_bHaveDragTarget 	= true;
				}
			}
		}

		if( m_gameState && m_gameState.m_debug )
		{
			Debug.Log("Drag start (" + m_fv2DragStart.x + ", " + m_fv2DragStart.y + ")");
		}
	}
	
	/// <summary>
	/// Fingers the gestures on finger drag move.
	/// </summary>
	/// <param name="iFingerIndex">I finger index.</param>
	/// <param name="v2FingerPos">V2 finger position.</param>
	/// <param name="v2Delta">V2 delta.</param>
	private void FingerGestures_OnFingerDragMove(int iFingerIndex, Vector2 v2FingerPos, Vector2 v2Delta)
	{
		if( !GestureAllowed )
		{
			return;
		}

		if( iFingerIndex == m_iDragFinger )
		{

			if( m_gameState && m_gameState.m_debug )
			{
				Debug.Log("Drag move");
			}
		}
	}
	
	/// <summary>
	/// Fingers the gestures on finger drag end.
	/// </summary>
	/// <param name="iFingerIndex">I finger index.</param>
	/// <param name="v2FingerPos">V2 finger position.</param>
	private void FingerGestures_OnFingerDragEnd(int iFingerIndex, Vector2 v2FingerPos)
	{
		if( !GestureAllowed )
		{
			return;
		}

		if( iFingerIndex == m_iDragFinger && m_gameState )
		{
			if( m_gameState.m_debug )
			{
				Debug.Log("Drag end (" + v2FingerPos.x + ", " + v2FingerPos.y + ") Distance: " + Vector2.Distance(m_fv2DragStart, v2FingerPos) );
			}
			// A drag shorter than 200 pixels counts as a tap. That tap passes through the 0.25 s
			// filter and leaves the drag state set.
			if( Vector2.Distance(m_fv2DragStart, v2FingerPos) < 200)
			{
				FingerGestures_OnFingerTap(iFingerIndex, v2FingerPos);
				return;
			}
			else if( m_bHaveDragTarget && m_gameState )
			{
				// Every attack drag is passed as DRAG_DOWN, whatever the direction.
				m_gameState.AttackTargetAt( m_hitDragTarget, GestureType.DRAG_DOWN );
			}
			
			m_iDragFinger = -1;
			m_fv2DragStart.Set(0,0);
		}
	}
	

	#region old pinch stuff
	private bool Pinching
	{
		get { return m_bPinching; }
		set 
		{ 
			if( m_bPinching != value )
			{
				m_bPinching = value;
			}
		}
	}
	
	public bool PinchAllowed
	{
		get
		{
			return true;
		}
	}
	#endregion

	public bool GestureAllowed
	{
		get
		{
			bool bAllowed = true;
			
			
			if( GetGameState() )
			{
				// Not allowed
				if( !GetGameState().IsGestureAllowed() )
					bAllowed = false;
				
				// A click on the menu consumes this gesture
				if( GetGameState().MenuClick )
				{
					// Reading this property clears MenuClick, so it is not a pure query; each call
					// can change the outcome of the next.
					GetGameState().MenuClick = false;
					bAllowed = false;
				}
				// If the game is supposed to be paused then no gesture movement is allowed
				else if( IsGamePaused()  && (!GetGameState().MovementWhilePaused) )
				{
					bAllowed = false;
				}
				
				
			}
			return bAllowed;
		}
	}

	/// <summary>
	/// Fingers the gestures on pinch begin.
	/// </summary>
	/// <param name="fingerPos1">Finger position1.</param>
	/// <param name="fingerPos2">Finger position2.</param>
	private void FingerGestures_OnPinchBegin(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if( !GestureAllowed )
		{
			return;
		}
		
		if( !PinchAllowed )
		{
			return;
		}
		
		// A pinch cancels any drag in progress so its end is ignored.
		m_iDragFinger 	= -1;
		m_fv2DragStart.Set(0,0);
		Pinching = true;
	}
	
	/// <summary>
	/// Fingers the gestures on pinch move.
	/// </summary>
	/// <param name="fingerPos1">Finger position1.</param>
	/// <param name="fingerPos2">Finger position2.</param>
	/// <param name="delta">Delta.</param>
	private void FingerGestures_OnPinchMove(Vector2 fingerPos1, Vector2 fingerPos2, float delta)
	{
		if( !GestureAllowed )
		{
			return;
		}
		
		if( !Pinching )
		{
			return;
		}
		if( GetCamera() )
		{			
			// calculate zooming
			float fChange = 4.0f;
			if( delta < 0 )
			{
				// Steps of 4 between 14 and 34 keep the camera's blend fraction in 0..1 when
				// starting from 34.
				if (GetCamera().CameraHeight > 14)
					GetCamera().CameraHeight =  GetCamera().CameraHeight - fChange;
			}
			else
			{
				if (GetCamera().CameraHeight < 34)
					GetCamera().CameraHeight =  GetCamera().CameraHeight + fChange;
			}
		}
	}
	
	/// <summary>
	/// Fingers the gestures on pinch end.
	/// </summary>
	/// <param name="fingerPos1">Finger position1.</param>
	/// <param name="fingerPos2">Finger position2.</param>
	private void FingerGestures_OnPinchEnd(Vector2 fingerPos1, Vector2 fingerPos2)
	{
		if( !GestureAllowed )
		{
			Pinching = false;
			return;
		}
		if( Pinching )
		{
			Pinching = false;
		}
	}
	
	/// <summary>
	/// Gets the camera.
	/// Makes the camera active and returns it
	/// </summary>
	/// <returns>The camera.</returns>
	private IsometricCamera GetCamera()
	{
		// Looks the camera up again when it is missing or inactive; may still return null.
		if (m_isoCamera == null || !m_isoCamera.IsActive)
		{
			if (GetGameState() && GetGameState().WhoseCamera)
			{
				m_isoCamera = GetGameState().WhoseCamera.GetComponent<IsometricCamera>();
			}
		}
		return m_isoCamera;
	}
	#endregion
}
