/*
 * Best player kill count in one Survival orbital strike, between BeginOrbitalStrike and EndAttack.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/Survival/Orbital Strike Kills")]
public class SurvivalOrbitalStrike : SingleActionAchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
