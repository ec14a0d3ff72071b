/*
 * Cumulative King of the Hill boss kill count, incremented by OnKill.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/KOTH/Bosses Killed")]
public class KotHBossKills : AchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
