/*
 * Cumulative Survival glory total, increased by OnGlory's amount.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/Survival/Glory Earned")]
public class SurvivalGlory : AchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
