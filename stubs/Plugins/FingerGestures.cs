// Stand-in for the FingerGestures input plug-in (static gesture events), written for this build: one finger, read from Unity's mouse input.
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	public enum SwipeDirection { Right, Left, Up, Down }

	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerSwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void PinchEventHandler(Vector2 fingerPos1, Vector2 fingerPos2);
	public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerTapEventHandler OnFingerDoubleTap;
	public static event FingerSwipeEventHandler OnFingerSwipe;
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;
	// Two-finger gestures; a mouse gives one finger, so these are not raised here.
	public static event PinchEventHandler OnPinchBegin;
	public static event PinchMoveEventHandler OnPinchMove;
	public static event PinchEventHandler OnPinchEnd;

	private const float DRAG_THRESHOLD = 5f;
	private const float DOUBLE_TAP_TIME = 0.3f;

	private bool m_bDown;
	private bool m_bDragging;
	private Vector2 m_v2Start;
	private Vector2 m_v2Last;
	private float m_fLastTapTime = -1f;

	// Press, move past the threshold = drag (begin/move/end); press and release in place = tap.
	private void Update()
	{
		Vector2 pos = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
		if (Input.GetMouseButtonDown(0))
		{
			m_bDown = true;
			m_bDragging = false;
			m_v2Start = m_v2Last = pos;
			return;
		}
		if (!m_bDown)
		{
			return;
		}
		if (Input.GetMouseButton(0))
		{
			if (!m_bDragging && Vector2.Distance(pos, m_v2Start) > DRAG_THRESHOLD)
			{
				m_bDragging = true;
				if (OnFingerDragBegin != null) OnFingerDragBegin(0, pos, m_v2Start);
			}
			if (m_bDragging && pos != m_v2Last)
			{
				if (OnFingerDragMove != null) OnFingerDragMove(0, pos, pos - m_v2Last);
			}
			m_v2Last = pos;
			return;
		}
		m_bDown = false;
		if (m_bDragging)
		{
			if (OnFingerDragEnd != null) OnFingerDragEnd(0, pos);
			return;
		}
		if (OnFingerTap != null) OnFingerTap(0, pos);
		if (m_fLastTapTime >= 0f && Time.time - m_fLastTapTime < DOUBLE_TAP_TIME)
		{
			if (OnFingerDoubleTap != null) OnFingerDoubleTap(0, pos);
			m_fLastTapTime = -1f;
		}
		else
		{
			m_fLastTapTime = Time.time;
		}
	}
}
