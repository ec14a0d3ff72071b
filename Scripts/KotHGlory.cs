/*
 * Cumulative King of the Hill glory total, increased by OnGlory's amount.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/KOTH/Glory Earned")]
public class KotHGlory : AchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
