/*
 * Drives one in-game item button. The InvItem setter binds an item and shows its icon and count,
 * and Activate uses the item on the first player's figure. Update runs each frame: it shows the
 * returned power's remaining life on the slider, and it greys out the button while the item is
 * passive, spent or unavailable. Activate stores the power that Update later reads, so the slider
 * only appears after a successful use.
 */
using UnityEngine;

public class InventoryItemButton : MonoBehaviour 
{
	public UIButton m_button;
	public UISprite m_buttonSprite;
	public UILabel m_buttonLabel;
	public UISlider m_slider;
	
	protected InventoryItem m_item;
	protected SpecialPowerBase m_power;
	protected bool m_bUsed;
	protected float m_fLastPress;


	// Use this for initialization
	void Start()
	{
		// Falls back to the first UISprite under m_button when none is assigned in the inspector.
		if (m_buttonSprite == null)
		{	
			m_buttonSprite = m_button.GetComponentInChildren<UISprite>();
		}
		
		// Starting the throttle clock here also drops presses during the first second after Start.
		m_fLastPress = Time.time;
	}

	// Update is called once per frame
	void Update() 
	{ 
		if (m_item == null)
		{
			return;
		}

		// LifeRatio above zero shows the slider; zero, or no power yet, hides it and resets it to
		// 0.
		if (m_power != null && m_power.LifeRatio > 0.0f)
		{
			m_slider.enabled = true;
			m_slider.gameObject.SetActive(true);
			m_slider.sliderValue = m_power.LifeRatio;
		}
		else
		{
			m_slider.enabled = false;
			m_slider.gameObject.SetActive(false);
			m_slider.sliderValue = 0.0f;
		}

		if (m_item.Activation == SpecialPowerBase.Type.PASSIVE ||
			(m_item.SingleUse && m_bUsed) ||
			!m_item.IsAvailable())
		{
			// Acts only on a state change, so the label is cleared once rather than every frame.
			if (m_button.isEnabled)
			{
				m_button.isEnabled = false;
				m_buttonSprite.color = Color.gray;
				m_buttonLabel.text = string.Empty;
			}
		}
		else
		{
			if (!m_button.isEnabled)
			{
				m_button.isEnabled = true;
				m_buttonSprite.color = Color.white;
			}
		}
	}
	
	public InventoryItem InvItem
	{
		set
		{
			m_item = value;
			
			m_buttonSprite.spriteName = m_item.Icon;
			if (m_item.SingleUse)
			{
				m_buttonLabel.text = "1";
			}
			else
			{
				m_buttonLabel.text = m_item.Charges.ToString();
			}
		}
	}
	
	public void Activate(GameObject button)
	{
		// For example, a press at 10.4s after a use at 10.0s is dropped; m_fLastPress only moves
		// when Use returns a power.
		if (Time.time - m_fLastPress < 1.0f ||
			(m_item.SingleUse && m_bUsed))
		{
			// throttle button pushes
			return;
		}

		m_power = m_item.Use(Utils.GetPlayers()[0].GetComponent<FigureBase>(), null);
		if (m_power == null)
		{
			return;
		}
		
		m_bUsed = true;
		// An item is removed from inventory once it is single-use or its charge count reaches zero
		// after this use.
		if (m_item.SingleUse || m_item.Charges == 0)
		{
			GameState state = (GameState)FindObjectOfType(typeof(GameState));
			state.RemoveInventory(m_item, true);
		}
		else
		{
			m_buttonLabel.text = m_item.Charges.ToString();
		}

		m_fLastPress = Time.time;
	}
}
