/*
 * Distinct King of the Hill scenario ids, queried by IsScenarioCompleted.
 */
using UnityEngine;

[AddComponentMenu("LORDAVIA/TordeRio Elite/Achievements/KOTH/Maps Completed")]
public class KotHMapsComplete : KeyTrackerBase
{
	public override System.Type GetMyType ()
	{
		return GetType();
	}
}
