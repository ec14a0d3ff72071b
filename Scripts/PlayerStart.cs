/*
 * Exposes the start location and rotation inherited from FriendlyStart under player-specific
 * names.
 */
using UnityEngine;

public class PlayerStart:FriendlyStart
{
	
	public Vector3 GetPlayerStartLoc()
	{
		return GetStartLoc();
	}
	
	public Quaternion GetPlayerStartRotation()
	{
		return GetStartRotation();
	}
}
