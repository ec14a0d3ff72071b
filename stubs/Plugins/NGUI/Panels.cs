// Stand-in for the NGUI UI library's panels, scrolling, layout and camera (NGUI 2.x), written for this build.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	[SerializeField] float mAlpha = 1f;
	// Clip centre x, y and size z (width), w (height), in panel space; a zero size means no clipping.
	[SerializeField] Vector4 mClipRange = Vector4.zero;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
	public Vector4 clipRange { get { return mClipRange; } set { mClipRange = value; } }
	/// <summary>
	/// Clipping here depends only on a non-zero size, and nothing is hidden or faded. NGUI's
	/// UIPanel instead sets clipping by its clipping mode, clips the widgets to this range and
	/// applies alpha to them.
	/// </summary>
	public bool isClipped { get { return mClipRange.z > 0f && mClipRange.w > 0f; } }

	public Vector3 CalculateConstrainOffset(Vector2 min, Vector2 max)
	{
		float ox = mClipRange.z * 0.5f, oy = mClipRange.w * 0.5f;
		return NGUIMath.ConstrainRect(min, max, new Vector2(mClipRange.x - ox, mClipRange.y - oy), new Vector2(mClipRange.x + ox, mClipRange.y + oy));
	}
}

/// <summary>
/// This stub only stores the values and calls onChange. NGUI's scroll bar also resizes its
/// foreground sprite and can be pressed and dragged.
/// </summary>
public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);

	[SerializeField] float mScroll = 0f;
	[SerializeField] float mSize = 1f;
	public OnScrollBarChange onChange;

	public float scrollValue
	{
		get { return mScroll; }
		set { float v = Mathf.Clamp01(value); if (mScroll != v) { mScroll = v; if (onChange != null) onChange(this); } }
	}

	public float barSize
	{
		get { return mSize; }
		set { float v = Mathf.Clamp01(value); if (mSize != v) { mSize = v; if (onChange != null) onChange(this); } }
	}
}

// Moves a clipped UIPanel's contents by dragging; the panel's transform and clipRange move together.
public class UIDraggablePanel : IgnoreTimeScale
{
	public enum DragEffect { None, MomentumAndSpring }
	public delegate void OnDragFinished();

	public bool restrictWithinPanel = true;
	public DragEffect dragEffect = DragEffect.MomentumAndSpring;
	public Vector3 scale = Vector3.one;
	public float momentumAmount = 35f;
	public Vector2 relativePositionOnReset = Vector2.zero;
	public UIScrollBar horizontalScrollBar;
	public UIScrollBar verticalScrollBar;
	public OnDragFinished onDragFinished;

	/// <summary>
	/// Drag builds momentum and UICenterOnChild reads and clears it, but no update step in this
	/// stub moves the panel by it. NGUI's draggable panel keeps coasting with its momentum after
	/// release and also moves when its scroll bars are dragged.
	/// </summary>
	protected Vector3 mMomentum = Vector3.zero;
	Bounds mBounds;
	bool mCalculatedBounds = false;

	public UIPanel panel { get { return GetComponent<UIPanel>(); } }
	public Vector3 currentMomentum { get { return mMomentum; } set { mMomentum = value; } }

	public Bounds bounds
	{
		get
		{
			if (!mCalculatedBounds) { mCalculatedBounds = true; mBounds = NGUIMath.CalculateRelativeWidgetBounds(transform, transform); }
			return mBounds;
		}
	}

	protected virtual void Start() { UpdateScrollbars(true); }

	public bool RestrictWithinBounds(bool instant)
	{
		UIPanel p = panel;
		if (p == null || !p.isClipped) return false;
		Bounds b = bounds;
		Vector3 constraint = p.CalculateConstrainOffset(b.min, b.max);
		if (constraint.magnitude <= 0.001f) return false;
		if (!instant && dragEffect == DragEffect.MomentumAndSpring) SpringPanel.Begin(gameObject, transform.localPosition + constraint, 13f);
		else { MoveRelative(constraint); mMomentum = Vector3.zero; }
		return true;
	}

	public void DisableSpring()
	{
		SpringPanel sp = GetComponent<SpringPanel>();
		if (sp != null) sp.enabled = false;
	}

	public void UpdateScrollbars(bool recalculateBounds)
	{
		if (recalculateBounds) mCalculatedBounds = false;
		UIPanel p = panel;
		if (p == null || (horizontalScrollBar == null && verticalScrollBar == null)) return;
		Bounds b = bounds;
		Vector4 clip = p.clipRange;
		if (horizontalScrollBar != null && b.max.x > b.min.x)
		{
			float ext = clip.z * 0.5f, width = b.max.x - b.min.x;
			float min = Mathf.Clamp01((clip.x - ext - b.min.x) / width), max = Mathf.Clamp01((b.max.x - ext - clip.x) / width);
			float sum = min + max;
			horizontalScrollBar.barSize = 1f - sum;
			horizontalScrollBar.scrollValue = (sum > 0.001f) ? min / sum : 0f;
		}
		if (verticalScrollBar != null && b.max.y > b.min.y)
		{
			float ext = clip.w * 0.5f, height = b.max.y - b.min.y;
			float min = Mathf.Clamp01((clip.y - ext - b.min.y) / height), max = Mathf.Clamp01((b.max.y - ext - clip.y) / height);
			float sum = min + max;
			verticalScrollBar.barSize = 1f - sum;
			verticalScrollBar.scrollValue = (sum > 0.001f) ? 1f - min / sum : 0f;
		}
	}

	// x, y in 0..1: 0,0 shows the top-left of the contents.
	public void SetDragAmount(float x, float y, bool updateScrollbars)
	{
		DisableSpring();
		UIPanel p = panel;
		if (p == null) return;
		Bounds b = bounds;
		if (b.min.x == b.max.x || b.min.y == b.max.y) return;
		Vector4 cr = p.clipRange;
		float hx = cr.z * 0.5f, hy = cr.w * 0.5f;
		float ox = Mathf.Lerp(b.min.x + hx, b.max.x - hx, x);
		float oy = Mathf.Lerp(b.max.y - hy, b.min.y + hy, y);
		if (!updateScrollbars)
		{
			Vector3 pos = transform.localPosition;
			if (scale.x != 0f) pos.x += cr.x - ox;
			if (scale.y != 0f) pos.y += cr.y - oy;
			transform.localPosition = pos;
		}
		cr.x = ox;
		cr.y = oy;
		p.clipRange = cr;
		if (updateScrollbars) UpdateScrollbars(false);
	}

	public void ResetPosition()
	{
		mCalculatedBounds = false;
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, false);
		SetDragAmount(relativePositionOnReset.x, relativePositionOnReset.y, true);
	}

	public void MoveRelative(Vector3 relative)
	{
		transform.localPosition += relative;
		UIPanel p = panel;
		if (p != null) { Vector4 cr = p.clipRange; cr.x -= relative.x; cr.y -= relative.y; p.clipRange = cr; }
		UpdateScrollbars(false);
	}

	public virtual void Press(bool pressed)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		mCalculatedBounds = false;
		if (pressed) { mMomentum = Vector3.zero; DisableSpring(); return; }
		if (restrictWithinPanel && dragEffect == DragEffect.MomentumAndSpring) RestrictWithinBounds(false);
		if (onDragFinished != null) onDragFinished();
	}

	// delta is in screen pixels, taken 1:1 as panel units.
	public virtual void Drag(Vector2 delta)
	{
		if (!enabled || !NGUITools.GetActive(gameObject)) return;
		Vector3 offset = Vector3.Scale(new Vector3(delta.x, delta.y, 0f), scale);
		mMomentum = Vector3.Lerp(mMomentum, mMomentum + offset * (0.01f * momentumAmount), 0.67f);
		MoveRelative(offset);
		if (restrictWithinPanel && dragEffect != DragEffect.MomentumAndSpring) RestrictWithinBounds(true);
	}
}

// Forwards presses and drags on an item to the draggable panel that scrolls it.
public class UIDragPanelContents : MonoBehaviour
{
	/// <summary>
	/// This stub only finds the panel and has no OnPress or OnDrag, so nothing here calls Press or
	/// Drag. NGUI's UIDragPanelContents forwards both to the panel.
	/// </summary>
	public UIDraggablePanel draggablePanel;

	protected virtual void Start()
	{
		if (draggablePanel == null) draggablePanel = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
	}
}

// Lays the children out in cells, by name if sorted; before Start it waits for Start.
public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public int maxPerLine = 0;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool repositionNow = false;
	public bool sorted = false;
	public bool hideInactive = true;

	bool mStarted = false;

	void Start() { mStarted = true; Reposition(); }

	void Update() { if (repositionNow) { repositionNow = false; Reposition(); } }

	public static int SortByName(Transform a, Transform b) { return string.Compare(a.name, b.name); }

	public void Reposition()
	{
		if (!mStarted) { repositionNow = true; return; }
		Transform myTrans = transform;
		List<Transform> list = new List<Transform>();
		for (int i = 0; i < myTrans.childCount; ++i)
		{
			Transform t = myTrans.GetChild(i);
			if (t != null && (!hideInactive || NGUITools.GetActive(t.gameObject))) list.Add(t);
		}
		if (sorted) list.Sort(SortByName);
		int x = 0, y = 0;
		foreach (Transform t in list)
		{
			float depth = t.localPosition.z;
			t.localPosition = (arrangement == Arrangement.Horizontal) ?
				new Vector3(cellWidth * x, -cellHeight * y, depth) :
				new Vector3(cellWidth * y, -cellHeight * x, depth);
			if (++x >= maxPerLine && maxPerLine > 0) { x = 0; ++y; }
		}
		UIDraggablePanel drag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (drag != null) drag.UpdateScrollbars(true);
	}
}

// Springs the draggable panel above so that the child nearest its centre is centred.
public class UICenterOnChild : MonoBehaviour
{
	public float springStrength = 8f;
	public SpringPanel.OnFinished onFinished;

	protected UIDraggablePanel mDrag;
	protected GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	protected virtual void OnEnable() { Recenter(); }

	protected virtual void OnDragFinished() { if (enabled) Recenter(); }

	// Finds the draggable panel (once) and hooks its drag-finished callback; false if there is none.
	protected bool FindPanel()
	{
		if (mDrag != null) return true;
		mDrag = NGUITools.FindInParents<UIDraggablePanel>(gameObject);
		if (mDrag == null) { Debug.LogWarning(GetType() + " requires " + typeof(UIDraggablePanel) + " on a parent object"); enabled = false; return false; }
		mDrag.onDragFinished = OnDragFinished;
		return true;
	}

	public virtual void Recenter()
	{
		if (!FindPanel()) return;
		UIPanel p = mDrag.panel;
		if (p == null) return;
		Transform closest = null;
		float min = float.MaxValue;
		Vector3 center = PanelCenter();
		Vector3 offsetCenter = center - mDrag.currentMomentum * (mDrag.momentumAmount * 0.1f);
		mDrag.currentMomentum = Vector3.zero;
		Transform trans = transform;
		for (int i = 0; i < trans.childCount; ++i)
		{
			Transform t = trans.GetChild(i);
			if (!NGUITools.GetActive(t.gameObject)) continue;
			float sqrDist = (t.position - offsetCenter).sqrMagnitude;
			if (sqrDist < min) { min = sqrDist; closest = t; }
		}
		if (closest != null) CenterOn(closest, center);
		else mCenteredObject = null;
	}

	// World-space centre of the panel's clip area.
	protected Vector3 PanelCenter()
	{
		Transform dt = mDrag.transform;
		Vector4 clip = mDrag.panel.clipRange;
		Vector3 center = dt.localPosition;
		center.x += clip.x;
		center.y += clip.y;
		return (dt.parent != null) ? dt.parent.TransformPoint(center) : center;
	}

	protected void CenterOn(Transform target, Vector3 center)
	{
		mCenteredObject = target.gameObject;
		Transform dt = mDrag.transform;
		Vector3 offset = dt.InverseTransformPoint(target.position) - dt.InverseTransformPoint(center);
		if (mDrag.scale.x == 0f) offset.x = 0f;
		if (mDrag.scale.y == 0f) offset.y = 0f;
		if (mDrag.scale.z == 0f) offset.z = 0f;
		SpringPanel.Begin(mDrag.gameObject, dt.localPosition - offset, springStrength).onFinished = onFinished;
	}
}

// Springs a clipped panel's position to target, moving its clipRange the other way.
public class SpringPanel : IgnoreTimeScale
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	float mThreshold = 0f;

	void Update()
	{
		float delta = UpdateRealTimeDelta();
		Transform t = transform;
		if (mThreshold == 0f) mThreshold = (target - t.localPosition).magnitude * 0.005f;
		bool trigger = false;
		Vector3 before = t.localPosition;
		Vector3 after = NGUIMath.SpringLerp(before, target, strength, delta);
		if (mThreshold >= (after - target).magnitude) { after = target; enabled = false; trigger = true; }
		t.localPosition = after;
		Vector3 offset = after - before;
		UIPanel p = GetComponent<UIPanel>();
		if (p != null) { Vector4 cr = p.clipRange; cr.x -= offset.x; cr.y -= offset.y; p.clipRange = cr; }
		UIDraggablePanel drag = GetComponent<UIDraggablePanel>();
		if (drag != null) drag.UpdateScrollbars(false);
		if (trigger && onFinished != null) onFinished();
	}

	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		if (!sp.enabled) { sp.mThreshold = 0f; sp.enabled = true; }
		return sp;
	}
}

// Used by the game only as a container object.
public class UIAnchor : MonoBehaviour
{
}

// Scales the object to the UI camera's pixel rect times relativeSize (a field, written per axis by the game).
public class UIStretch : MonoBehaviour
{
	public enum Style { None, Horizontal, Vertical, Both, BasedOnHeight }

	public Camera uiCamera;
	public Style style = Style.None;
	public Vector2 relativeSize = Vector2.one;

	void Start() { if (uiCamera == null) uiCamera = NGUITools.FindCameraForLayer(gameObject.layer); }

	void Update()
	{
		if (uiCamera == null || style == Style.None) return;
		Rect rect = uiCamera.pixelRect;
		Vector3 s = transform.localScale;
		if (style == Style.BasedOnHeight) { s.x = relativeSize.x * rect.height; s.y = relativeSize.y * rect.height; }
		else
		{
			if (style == Style.Both || style == Style.Horizontal) s.x = relativeSize.x * rect.width;
			if (style == Style.Both || style == Style.Vertical) s.y = relativeSize.y * rect.height;
		}
		if (transform.localScale != s) transform.localScale = s;
	}
}

// Event routing state: the hovered object, and genericEventHandler the game sets.
public class UICamera : MonoBehaviour
{
	public static GameObject genericEventHandler;
	/// <summary>
	/// Nothing in this stub sets hoveredObject or sends any event, so IsHighlighted is false unless
	/// other code assigns it. NGUI's UICamera casts rays from input each frame, updates
	/// hoveredObject and sends OnHover, OnPress, OnClick and OnDrag, with copies to
	/// genericEventHandler.
	/// </summary>
	public static GameObject hoveredObject;

	public static bool IsHighlighted(GameObject go) { return go != null && hoveredObject == go; }
}
