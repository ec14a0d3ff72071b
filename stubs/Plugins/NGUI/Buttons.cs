// Stand-in for the NGUI UI library's buttons, checkbox and slider (NGUI 2.x), written for this build.
using UnityEngine;

/// <summary>
/// This stub tints only on hover, whereas NGUI's UIButtonColor also has a pressed colour and tints
/// on OnPress.
/// </summary>
public class UIButtonColor : MonoBehaviour
{
	public GameObject tweenTarget;
	public Color hover = new Color(0.6f, 1f, 0.2f, 1f);
	public float duration = 0.2f;

	protected Color mColor = Color.white;
	protected bool mInitDone = false;
	protected bool mStarted = false;
	protected bool mHighlighted = false;

	public Color defaultColor { get { if (!mInitDone) Init(); return mColor; } set { if (!mInitDone) Init(); mColor = value; } }

	protected virtual void Start() { mStarted = true; if (!mInitDone) Init(); }

	protected virtual void OnEnable() { if (mStarted && mHighlighted) OnHover(UICamera.IsHighlighted(gameObject)); }

	protected virtual void OnDisable()
	{
		if (tweenTarget == null) return;
		TweenColor tc = tweenTarget.GetComponent<TweenColor>();
		if (tc != null) { tc.color = mColor; tc.enabled = false; }
	}

	protected void Init()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget widget = tweenTarget.GetComponent<UIWidget>();
		if (widget != null) mColor = widget.color;
	}

	public virtual void OnHover(bool isOver)
	{
		if (!enabled) return;
		if (!mInitDone) Init();
		if (tweenTarget != null) TweenColor.Begin(tweenTarget, duration, isOver ? hover : mColor);
		mHighlighted = isOver;
	}
}

public class UIButton : UIButtonColor
{
	public Color disabledColor = Color.grey;
	bool mEnabled = true;

	protected override void OnEnable() { if (isEnabled) base.OnEnable(); else UpdateColor(false, true); }
	public override void OnHover(bool isOver) { if (isEnabled) base.OnHover(isOver); }

	// Enabled = the collider is on (clicks reach it); without a collider the state is kept here.
	public bool isEnabled
	{
		get { Collider col = GetComponent<Collider>(); return (col != null) ? col.enabled : mEnabled; }
		set
		{
			if (isEnabled == value) return;
			Collider col = GetComponent<Collider>();
			if (col != null) col.enabled = value;
			mEnabled = value;
			UpdateColor(value, false);
		}
	}

	public void UpdateColor(bool shouldBeEnabled, bool immediate)
	{
		if (!mInitDone) Init();
		if (tweenTarget == null) return;
		Color c = shouldBeEnabled ? defaultColor : disabledColor;
		TweenColor tc = TweenColor.Begin(tweenTarget, 0.15f, c);
		if (immediate) { tc.color = c; tc.enabled = false; }
	}
}

/// <summary>
/// This stub sets the sprite only on enable, whereas NGUI's UIImageButton also swaps to hoverSprite
/// and pressedSprite on hover and press.
/// </summary>
public class UIImageButton : MonoBehaviour
{
	public UISprite target;
	public string normalSprite;
	public string hoverSprite;
	public string pressedSprite;

	void Awake() { if (target == null) target = GetComponentInChildren<UISprite>(); }

	void OnEnable()
	{
		if (target != null) target.spriteName = UICamera.IsHighlighted(gameObject) ? hoverSprite : normalSprite;
	}
}

// Sends functionName to target (default: this object) with this object as the argument.
public class UIButtonMessage : MonoBehaviour
{
	/// <summary>
	/// Only OnClick is defined here, whereas NGUI also offers triggers such as OnPress, OnRelease
	/// and OnDoubleClick.
	/// </summary>
	public enum Trigger { OnClick }

	public GameObject target;
	public string functionName;
	public Trigger trigger = Trigger.OnClick;
	public bool includeChildren = false;

	void OnClick() { if (enabled && trigger == Trigger.OnClick) Send(); }

	public void Send()
	{
		if (string.IsNullOrEmpty(functionName)) return;
		if (target == null) target = gameObject;
		if (includeChildren)
		{
			foreach (Transform t in target.GetComponentsInChildren<Transform>())
				t.gameObject.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
		}
		else target.SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

/// <summary>
/// No check mark changes in this stub, whereas NGUI's UICheckbox also fades its checkSprite with
/// the state.
/// </summary>
public class UICheckbox : MonoBehaviour
{
	public delegate void OnStateChange(bool state);

	// The checkbox whose state is changing, while its receivers run.
	public static UICheckbox current;

	public bool startsChecked = true;
	public Transform radioButtonRoot;
	public bool optionCanBeNone = false;
	public GameObject eventReceiver;
	public string functionName = "OnActivate";
	public OnStateChange onStateChange;

	bool mChecked = true;
	bool mStarted = false;

	public bool isChecked
	{
		get { return mChecked; }
		set { if (radioButtonRoot == null || value || optionCanBeNone || !mStarted) Set(value); }
	}

	void Start()
	{
		if (eventReceiver == null) eventReceiver = gameObject;
		mChecked = !startsChecked;
		mStarted = true;
		Set(startsChecked);
	}

	// A disabled checkbox ignores clicks.
	void OnClick() { if (enabled) isChecked = !isChecked; }

	void Set(bool state)
	{
		if (!mStarted) { mChecked = state; startsChecked = state; return; }
		if (mChecked == state) return;
		if (radioButtonRoot != null && state)
		{
			foreach (UICheckbox cb in radioButtonRoot.GetComponentsInChildren<UICheckbox>(true))
				if (cb != this && cb.radioButtonRoot == radioButtonRoot) cb.Set(false);
		}
		mChecked = state;
		current = this;
		if (onStateChange != null) onStateChange(mChecked);
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, mChecked, SendMessageOptions.DontRequireReceiver);
		current = null;
	}
}

/// <summary>
/// This stub has no press, drag or key handlers, so only code can change the value, whereas NGUI's
/// slider follows the pointer.
/// </summary>
public class UISlider : IgnoreTimeScale
{
	public enum Direction { Horizontal }
	public delegate void OnValueChange(float val);

	public Transform foreground;
	public Direction direction = Direction.Horizontal;
	public GameObject eventReceiver;
	public string functionName = "OnSliderChange";
	public OnValueChange onValueChange;
	public int numberOfSteps = 0;
	[SerializeField] float rawValue = 1f;

	Vector3 mSize = Vector3.zero;
	bool mInitDone = false;

	public float sliderValue
	{
		get
		{
			float val = rawValue;
			if (numberOfSteps > 1) val = Mathf.Round(val * (numberOfSteps - 1)) / (numberOfSteps - 1);
			return val;
		}
		set { Set(value, false); }
	}

	void Init()
	{
		mInitDone = true;
		if (foreground != null) mSize = foreground.localScale;
	}

	void Start() { Set(rawValue, true); }

	// Scales the foreground to the value and tells eventReceiver (functionName, value) when it changes.
	void Set(float input, bool force)
	{
		if (!mInitDone) Init();
		float val = Mathf.Clamp01(input);
		if (val < 0.001f) val = 0f;
		float prevStep = sliderValue;
		rawValue = val;
		float nextStep = sliderValue;
		if (!force && prevStep == nextStep) return;
		if (foreground != null)
		{
			Vector3 scale = mSize;
			if (direction == Direction.Horizontal) scale.x *= nextStep; else scale.y *= nextStep;
			foreground.localScale = scale;
		}
		if (eventReceiver != null && !string.IsNullOrEmpty(functionName))
			eventReceiver.SendMessage(functionName, nextStep, SendMessageOptions.DontRequireReceiver);
		if (onValueChange != null) onValueChange(nextStep);
	}
}
