/*
 * Cumulative King of the Hill non-boss kill count, incremented by OnKill.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/KOTH/Minions Killed")]
public class KotHKills : AchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
