/*
 * Best player kill count within one Survival attack, between BeginAttack and EndAttack.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/Survival/Single Attack Kills")]
public class SurvivalSingleAttack : SingleActionAchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
