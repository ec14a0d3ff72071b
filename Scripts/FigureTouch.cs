/*
 * Value type holding a touch id and its x, y coordinates.
 */
using UnityEngine;

public struct FigureTouch
{
	public int id;
	public float x;
	public float y;
	
	public FigureTouch (int iId, float fx, float fy)
	{
		id = iId;
		x = fx;
		y = fy;			
	}
}
