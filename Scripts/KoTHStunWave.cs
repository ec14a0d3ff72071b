/*
 * Single-action King of the Hill achievement counting player kills between BeginStunWave and
 * EndAttack.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/KOTH/Stun Wave Kills")]
public class KoTHStunWave : SingleActionAchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
