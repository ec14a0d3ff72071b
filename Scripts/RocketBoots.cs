/*
 * Gives a living user a LeapClimb power for 30 seconds, added by component name and registered as
 * an activated effect. A missing or dead user gets INVALID_ATTACK.
 */
using UnityEngine;


public class RocketBoots : SpecialPowerBase 
{
		
	public RocketBoots()
	{
	}
	
	public override AttackResult Activate (GameObject goAttacker, GameObject goTarget)
	{
		Debug.Log("Adding leap/climb");

		FigureBase pAttacker = goAttacker.GetComponent<FigureBase>();
		if (pAttacker == null || pAttacker.IsDead())
		{
			return AttackResult.INVALID_ATTACK;
		}

		SpecialPowerBase pPower = goAttacker.AddComponent("LeapClimb") as SpecialPowerBase;
		pPower.Duration = 30.0f;
		pPower.ActivateType = SpecialPowerBase.Type.ACTIVATED;
		pAttacker.AddEffect(pPower);

		return AttackResult.SUCCESS;
	}
}
