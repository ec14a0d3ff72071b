/*
 * Distinct Survival scenario ids, queried by IsScenarioCompleted.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/Survival/Maps Completed")]
public class SurvivalMapsComplete : KeyTrackerBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
