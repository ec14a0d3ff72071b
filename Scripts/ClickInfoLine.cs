/*
 * Fills one row of a build view from a ClickSetting: four stat labels and up to four power icons.
 * Passive icons use the speed and defense powers, active icons the attack and damage powers; a
 * missing power hides its icon. ViewPower maps a tapped icon back to its power and hands it to the
 * ViewBuildScreen set through ViewScreen, so SetClick and ViewScreen must both be set before any
 * icon is tapped.
 */
using UnityEngine;

public class ClickInfoLine : MonoBehaviour 
{
	public UISprite m_active1;
	public UISprite m_active2;
	
	public UISprite m_passive1;
	public UISprite m_passive2;
	
	public UILabel m_speed;
	public UILabel m_attack;
	public UILabel m_defense;
	public UILabel m_damage;
	
	private ClickSetting m_click;

	private ViewBuildScreen m_screen;

	public void SetClick(ClickSetting click)
	{
		m_click = click;
		
		// update all the data
		m_speed.text = click.m_Speed.ToString();
		m_attack.text = click.m_AttackValue.ToString();
		m_defense.text = click.m_DefenseValue.ToString();
		m_damage.text = click.m_DamageValue.ToString();
		
		// get the icons
		if (click.m_SpeedPower != null)
		{
			// Sprite names are built as a prefix plus the power's IconName: "passive_" for speed
			// and defense, "activated_" for attack and damage.
			m_passive1.spriteName = "passive_" + click.m_SpeedPower.IconName;
		}
		else
		{
			NGUITools.SetActive(m_passive1.gameObject, false);
		}
		
		if (click.m_DefensePower != null)
		{
			m_passive2.spriteName = "passive_" + click.m_DefensePower.IconName;
		}
		else
		{
			NGUITools.SetActive(m_passive2.gameObject, false);
		}
		
		if (click.m_AttackPower != null)
		{
			m_active1.spriteName = "activated_" + click.m_AttackPower.IconName;
		}
		else
		{
			NGUITools.SetActive(m_active1.gameObject, false);
		}
		
		if (click.m_DamagePower != null)
		{
			m_active2.spriteName = "activated_" + click.m_DamagePower.IconName;
		}
		else
		{
			NGUITools.SetActive(m_active2.gameObject, false);
		}
	}

	public ViewBuildScreen ViewScreen
	{
		set
		{
			m_screen = value;
		}
	}

	public void ViewPower(GameObject button)
	{
		// The tapped object is matched against the four icon objects; a button that matches none
		// of them does nothing.
		if (button == m_passive1.gameObject)
		{
			m_screen.DisplayPowerInfo(m_click.m_SpeedPower);
		}
		else if (button == m_active1.gameObject)
		{
			m_screen.DisplayPowerInfo(m_click.m_AttackPower);
		}
		else if (button == m_passive2.gameObject)
		{
			m_screen.DisplayPowerInfo(m_click.m_DefensePower);
		}
		else if (button == m_active2.gameObject)
		{
			m_screen.DisplayPowerInfo(m_click.m_DamagePower);
		}
	}
}
