/*
 * Spawns a stun wave pickup at the user's position, set to hit enemies and to fail when there is
 * no target. If its Activate fails, the spawned object is destroyed and MISS is returned. A
 * missing or dead user gets INVALID_ATTACK.
 */
using UnityEngine;


public class StunGrenade : SpecialPowerBase 
{
	public string m_sPowerupName = "Items/Powerups/PowerupStunWave";
		
	public StunGrenade()
	{
	}
	
	public override AttackResult Activate (GameObject goAttacker, GameObject goTarget)
	{
		//create stun wave
		Debug.Log("Stungrenade activate");
		
		FigureBase pAttacker = goAttacker.GetComponent<FigureBase>();
		if (pAttacker == null || pAttacker.IsDead())
		{
			return AttackResult.INVALID_ATTACK;
		}
		
		GameObject pObj = ResourceManager.RequestResource(m_sPowerupName);
		pObj.transform.position = goAttacker.transform.position;
		
		StunwavePowerup pHealth = pObj.GetComponent<StunwavePowerup>();
		pHealth.m_bAffectEnemies = true;
		pHealth.m_bFailIfNoTarget = true;
		//set sound here
        pHealth.m_effects.HitSound = "Sounds/inventory/fx_sound_inventory_stun_grenade";
		if (!pHealth.Activate())
		{
			GameObject.DestroyObject(pObj);
			return AttackResult.MISS;
		}	
		
		return AttackResult.SUCCESS;
	}
}
