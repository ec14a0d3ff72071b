/// <summary>
/// Outcome of FigureID's touch-pattern check: valid once the touches form a figure, with the pad
/// distances (a..d, and a2..d2 for four pads) that findFigure3/4 match against the figure table.
/// </summary>
public class FigureResult
{
	public bool valid;
	public float a;
	public float b;
	public float c;
	public float d;
	public float a2;
	public float b2;
	public float c2;
	public float d2;
}
