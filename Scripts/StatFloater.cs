using UnityEngine;


/// <summary>
/// Stat floater on single units following them around 
/// </summary>
public class StatFloater : MonoBehaviour
{
	private const float	UPDATE_DELAY	= 0.5f;			// Updates at this rate
	private FigureBase	m_unit;							// The unit that this floater is for
	
	public UISprite		m_attackIcon;					// The attack stat icon
	public UISprite		m_defenseIcon;					// The defense stat icon
	public UISprite		m_damageIcon;					// The damage stat icon
	public UILabel		m_attackLabel;					// The attack stat value label
	public UILabel		m_defenseLabel;					// The defense stat value label
	public UILabel		m_damageLabel;					// The damage stat value label
	
	public UISlider		m_token1Slider;					// Attack 1 timer
	public UISlider		m_token2Slider;					// Attack 2 timer
	
	
	private float		m_fYOffset;
	
	private float		m_fUpdateTime;					// The time to update the values at
	
	
	// Use this for initialization
	void Start ()
	{
	}
	
	
	// Update is called once per frame, just to update its position
	void Update ()
	{
		if(m_unit == null)
		{
			return;
		}
		
		// Values only need to be refreshed so often.
		if(m_fUpdateTime < Time.time)
		{
			// The base value is shown, coloured red when modifiers lower it and green when they
			// raise it.
			ColorCombatValue(m_attackLabel, m_unit.GetBaseAttackValue(), m_unit.GetModifiedAttack(PowerBase.Ranges.BOTH));
			ColorCombatValue(m_defenseLabel, m_unit.GetBaseDefenseValue(), m_unit.GetModifiedDefense(PowerBase.Ranges.BOTH));
			ColorCombatValue(m_damageLabel, m_unit.GetBaseDamageValue(), m_unit.GetModifiedDamage(PowerBase.Ranges.BOTH));
			
			// Throttled to refresh at most every UPDATE_DELAY (0.5s).
			m_fUpdateTime = Time.time + UPDATE_DELAY;
		}
		
		// Token states always need to be flashing at a high rate
		float attack1 = 0.0f;
		float attack2 = 0.0f;
		
		// Timers are read every frame, unlike the stat labels, so the sliders move smoothly.
		m_unit.GetTokenState(ref attack1, ref attack2);
		m_token1Slider.sliderValue = attack1;
		m_token2Slider.sliderValue = attack2;
		
		if(m_unit.IsOnAttackCooldown() == true)
		{
			ColorTokenSlider(m_token1Slider, Color.red);
			ColorTokenSlider(m_token2Slider, Color.red);
		}
		else
		{
			ColorTokenSlider(m_token1Slider, Color.white);
			ColorTokenSlider(m_token2Slider, Color.white);
		}
		
		// Always need to make sure it is in the correct position
		Vector3 unitPosition = m_unit.GetPosition();
		unitPosition.y += m_fYOffset;
		
		// Screen coordinates have their origin at bottom-left; subtracting half the screen
		// recentres them on the UI root, e.g. on 1024x768 a point at (512,384) maps to (0,0).
		Vector3 screenPos = Camera.main.WorldToScreenPoint(unitPosition);
		screenPos.x -= Screen.width * 0.5f;
		screenPos.y -= Screen.height * 0.5f;
		
		transform.localPosition = screenPos;
	}
	
	
	/// <summary>
	/// Colors a combat value text based off its base number.
	/// </summary>
	/// <param name="label">Label to be updated.</param>
	/// <param name="iBase">Base value of the label.</param>
	/// <param name="iModified">Modified value of the label.</param>
	private void ColorCombatValue(UILabel label, int iBase, int iModified)
	{
		if(iBase > iModified)
		{
			label.color = Color.red;
		}
		else if(iBase < iModified)
		{
			label.color = Color.green;
		}
		else
		{
			label.color = Color.white;
		}
		
		label.text = iBase.ToString();
	}
	
	private void ColorTokenSlider(UISlider slider, Color color)
	{
		UISlicedSprite []sprites = slider.GetComponentsInChildren<UISlicedSprite>();
		
		foreach(UISlicedSprite sprite in sprites)
		{
			sprite.color = color;
		}
	}
	
	/// <summary>
	/// Sets or gets the unit.
	/// </summary>
	public FigureBase Unit
	{
		get
		{
			return m_unit;
		}
		
		set
		{
			m_unit = value;
			
			// Raises the floater 0.6 above the unit's height. The setter dereferences the value,
			// so null must not be assigned.
			m_fYOffset = m_unit.GetHeight() + 0.6f;
			
			// Abilities without a case keep whichever icon was set before.
			switch(m_unit.GetAttackAbility())
			{
			case DialSettings.AttackAbility.NORMAL:
				m_attackIcon.spriteName = "fist";
				break;
				
			case DialSettings.AttackAbility.DUO:
				m_attackIcon.spriteName = "duo";
				break;
				
			case DialSettings.AttackAbility.SHARPSHOOTER:
				m_attackIcon.spriteName = "sharpshooter";
				break;
			}

			switch(m_unit.GetDefenseAbility())
			{
			case DialSettings.DefenseAbility.NORMAL:
				m_defenseIcon.spriteName = "shield";
				break;
				
			case DialSettings.DefenseAbility.INDOMITABLE:
				m_defenseIcon.spriteName = "indomitable";
				break;
			}
			
			switch(m_unit.GetDamageAbility())
			{
			case DialSettings.DamageAbility.NORMAL:
				m_damageIcon.spriteName = "damage";
				break;
				
			case DialSettings.DamageAbility.GIANT:
				m_damageIcon.spriteName = "giant";
				break;
				
			case DialSettings.DamageAbility.COLOSSAL:
				m_damageIcon.spriteName = "colossal";
				break;
				
			case DialSettings.DamageAbility.TINY:
				m_damageIcon.spriteName = "tiny";
				break;
			}
		}
	}
}
