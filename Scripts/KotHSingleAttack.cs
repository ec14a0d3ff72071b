/*
 * Best player kill count within one King of the Hill attack, between BeginAttack and EndAttack.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/KOTH/Enemies Killed in One Attack")]
public class KotHSingleAttack : SingleActionAchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
