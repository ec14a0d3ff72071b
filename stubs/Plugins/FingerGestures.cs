// Stand-in for the FingerGestures input plug-in (static gesture events), written for this build: gestures read from Unity's touch input (Input.touches).
using System.Collections.Generic;
using UnityEngine;

public class FingerGestures : MonoBehaviour
{
	/// <summary>
	/// Only Right is defined in this stub, whereas the library's SwipeDirection also has Left, Up
	/// and Down.
	/// </summary>
	public enum SwipeDirection { Right }

	public delegate void FingerTapEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void FingerSwipeEventHandler(int fingerIndex, Vector2 startPos, SwipeDirection direction, float velocity);
	public delegate void FingerDragBeginEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 startPos);
	public delegate void FingerDragMoveEventHandler(int fingerIndex, Vector2 fingerPos, Vector2 delta);
	public delegate void FingerDragEndEventHandler(int fingerIndex, Vector2 fingerPos);
	public delegate void PinchEventHandler(Vector2 fingerPos1, Vector2 fingerPos2);
	public delegate void PinchMoveEventHandler(Vector2 fingerPos1, Vector2 fingerPos2, float delta);

	public static event FingerTapEventHandler OnFingerTap;
	public static event FingerTapEventHandler OnFingerDoubleTap;
	public static event FingerSwipeEventHandler OnFingerSwipe { add { } remove { } } // swipes are not detected here
	public static event FingerDragBeginEventHandler OnFingerDragBegin;
	public static event FingerDragMoveEventHandler OnFingerDragMove;
	public static event FingerDragEndEventHandler OnFingerDragEnd;
	public static event PinchEventHandler OnPinchBegin;
	public static event PinchMoveEventHandler OnPinchMove;
	public static event PinchEventHandler OnPinchEnd;

	private class Finger
	{
		public Vector2 m_v2Start;
		public Vector2 m_v2Last;
		public bool m_bDragging;
		public bool m_bPinched;
	}

	private const float DRAG_THRESHOLD = 5f;

	private readonly Dictionary<int, Finger> m_fingers = new Dictionary<int, Finger>();
	private bool m_bPinching;
	private Vector2 m_v2Pinch1;
	private Vector2 m_v2Pinch2;

	// Two touches = pinch; one finger moved past the threshold = drag (begin/move/end); lifted in place = tap.
	private void Update()
	{
		// This stub reads only touches, so a mouse on desktop raises no gesture, whereas the
		// library can also turn mouse input into gestures.
		int iCount = Input.touchCount;
		if (iCount == 2)
		{
			Vector2 p1 = Input.GetTouch(0).position;
			Vector2 p2 = Input.GetTouch(1).position;
			if (!m_bPinching)
			{
				m_bPinching = true;
				if (OnPinchBegin != null) OnPinchBegin(p1, p2);
			}
			else
			{
				float fDelta = Vector2.Distance(p1, p2) - Vector2.Distance(m_v2Pinch1, m_v2Pinch2);
				if (fDelta != 0f && OnPinchMove != null) OnPinchMove(p1, p2, fDelta);
			}
			m_v2Pinch1 = p1;
			m_v2Pinch2 = p2;
		}
		else if (m_bPinching)
		{
			m_bPinching = false;
			if (OnPinchEnd != null) OnPinchEnd(m_v2Pinch1, m_v2Pinch2);
		}

		for (int i = 0; i < iCount; i++)
		{
			Touch touch = Input.GetTouch(i);
			int id = touch.fingerId;
			Vector2 pos = touch.position;
			Finger f;
			if (touch.phase == TouchPhase.Began || !m_fingers.TryGetValue(id, out f))
			{
				f = new Finger();
				f.m_v2Start = f.m_v2Last = pos;
				m_fingers[id] = f;
			}
			if (m_bPinching) f.m_bPinched = true;

			if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
			{
				m_fingers.Remove(id);
				if (f.m_bDragging)
				{
					if (OnFingerDragEnd != null) OnFingerDragEnd(id, pos);
				}
				else if (!f.m_bPinched && touch.phase == TouchPhase.Ended)
				{
					if (OnFingerTap != null) OnFingerTap(id, pos);
					if (touch.tapCount >= 2 && OnFingerDoubleTap != null) OnFingerDoubleTap(id, pos);
				}
				continue;
			}
			if (f.m_bPinched)
			{
				continue;
			}
			if (!f.m_bDragging && Vector2.Distance(pos, f.m_v2Start) > DRAG_THRESHOLD)
			{
				f.m_bDragging = true;
				if (OnFingerDragBegin != null) OnFingerDragBegin(id, pos, f.m_v2Start);
			}
			else if (f.m_bDragging && pos != f.m_v2Last)
			{
				if (OnFingerDragMove != null) OnFingerDragMove(id, pos, pos - f.m_v2Last);
			}
			f.m_v2Last = pos;
		}
	}
}
