using UnityEngine;

/// <summary>
/// Holds a touch's id and screen position.
/// </summary>
public struct FigureTouch
{
	public int id;
	public float x;
	public float y;
	
	public FigureTouch (int fi, float fx, float fy)
	{
		id = fi;
		x = fx;
		y = fy;			
	}
}
