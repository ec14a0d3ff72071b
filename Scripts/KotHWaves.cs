/*
 * Best number of King of the Hill waves completed in one match, with the match serving as the
 * action.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/KOTH/Waves Survived in Match")]
public class KotHWaves : SingleActionAchievementBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
	
	public override void BeginSession ()
	{
		base.BeginSession ();
		StartAction();
	}
	
	public override void EndSession ()
	{
		// Runs the goal check, which EndAction then repeats without a second report.
		base.EndSession ();
		EndAction();
	}
	
	public override void IncreaseCount (int iAmount)
	{
		base.IncreaseCount (iAmount);
	}
}
