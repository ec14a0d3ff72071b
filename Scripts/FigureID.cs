/*
 * Recognizes a physical figure placed on the touchscreen from the pattern of its three or four
 * contact points. Update feeds touch phases into a shared list of finger positions. GetFigureID
 * then tries pairs of touches as a base whose spacing must match a fixed pad distance. It measures
 * the remaining touches in millimetres relative to that base and picks the nearest row of the
 * 3-point or 4-point reference table, giving IDs 1 to 20 from m_figures3 and 21 to 52 from
 * m_figures4. Reset, usually through Init, must run before touches arrive, because the touch list
 * is created only there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FigureID : MonoBehaviour {

	// metrics
	float m_dpi;
	float m_dpmm;
	/// <summary>
	/// Expected spacing of the two base touches in mm, which SetDPI derives as pad diameter plus
	/// minimum gap, 6 + 5 = 11.
	/// </summary>
	float m_alignDistance;
	float m_alignPixels;
	/// <summary>
	/// Squared pixel bounds on the base-pair distance, so the check needs no square root. At 150
	/// dpi, 11 mm is about 64.96 px and the pixel error is 7, so the pair must be about 57.96 to
	/// 71.96 px apart (about 3359 to 5178 squared).
	/// </summary>
	float m_alignMinSqr;
	float m_alignMaxSqr;

	/// <summary>
	/// Static, so every FigureID instance reads and writes the same list, which GetTouches also
	/// exposes; it stays null until some instance calls Reset.
	/// </summary>
	protected static List<FigureTouch> m_touches;

	float m_padDiameter = 6;
	float m_padMinDistance = 5;

	/// <summary>
	/// Per-component tolerance in mm when matching a measurement against a table row; every
	/// compared value must differ by strictly less than this.
	/// </summary>
	float m_mmError = 1.2f;
	/// <summary>
	/// SetDPI overwrites this from the dpi, so this initial value holds only until SetDPI runs.
	/// </summary>
	float m_pixelError = 6;

	// figures
	float[,] m_figures3 = {
		// 13.4
		{ 13.4f, 13.4f, 0.0f, 12.2f, },
		{ 13.4f, 15.8f, -3.1f, 13.1f, },
		{ 13.4f, 18.2f, -6.8f, 13.3f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, },
		// 15.8
		{ 15.8f, 13.4f, 3.1f, 13.1f, },
		{ 15.8f, 15.8f, 0.0f, 14.8f, },
		{ 15.8f, 18.2f, -3.7f, 15.6f, },
		{ 15.8f, 20.6f, -7.9f, 15.6f, },
		// 18.2
		{ 18.2f, 13.4f, 6.8f, 13.3f, },
		{ 18.2f, 15.8f, 3.7f, 15.6f, },
		{ 18.2f, 18.2f, 0.0f, 17.3f, },
		{ 18.2f, 20.6f, -4.2f, 18.1f, },
		{ 18.2f, 23.0f, -8.9f, 17.8f, },
		// 20.6
		{ 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 20.6f, 15.8f, 7.9f, 15.6f, },
		{ 20.6f, 18.2f, 4.2f, 18.1f, },
		{ 20.6f, 20.6f, 0.0f, 19.8f, },
		{ 20.6f, 23.0f, -4.7f, 20.5f, },
		// 23.0
		{ 23.0f, 18.2f, 8.9f, 17.8f, },
		{ 23.0f, 20.6f, 4.7f, 20.5f, },
	};

	/// <summary>
	/// Each row is two 4-value measurements: {a, b, c, d} for one extra touch, then {a2, b2, c2,
	/// d2} for the other, in the layout of m_figures3 rows. For example, the first row pairs the
	/// values of 3-point rows 2 and 14. findFigure4 also tries the halves swapped, so the order of
	/// the two extra touches does not matter.
	/// </summary>
	float[,] m_figures4 = {
		// 13.4
		{ 13.4f, 15.8f, -3.1f, 13.1f, 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 13.4f, 18.2f, -6.8f, 13.3f, 18.2f, 13.4f, 6.8f, 13.3f, },
		{ 13.4f, 18.2f, -6.8f, 13.3f, 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 13.4f, 18.2f, -6.8f, 13.3f, 20.6f, 15.8f, 7.9f, 15.6f, },
		{ 13.4f, 18.2f, -6.8f, 13.3f, 23.0f, 18.2f, 8.9f, 17.8f, },
		{ 13.4f, 18.2f, -6.8f, 13.3f, 23.0f, 20.6f, 4.7f, 20.5f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 15.8f, 13.4f, 3.1f, 13.1f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 18.2f, 13.4f, 6.8f, 13.3f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 18.2f, 15.8f, 3.7f, 15.6f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 20.6f, 15.8f, 7.9f, 15.6f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 20.6f, 18.2f, 4.2f, 18.1f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 20.6f, 20.6f, 0.0f, 19.8f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 23.0f, 18.2f, 8.9f, 17.8f, },
		{ 13.4f, 20.6f, -11.1f, 12.1f, 23.0f, 20.6f, 4.7f, 20.5f, },
		// 15.8
		{ 15.8f, 18.2f, -3.7f, 15.6f, 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 15.8f, 20.6f, -7.9f, 15.6f, 18.2f, 13.4f, 6.8f, 13.3f, },
		{ 15.8f, 20.6f, -7.9f, 15.6f, 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 15.8f, 20.6f, -7.9f, 15.6f, 20.6f, 15.8f, 7.9f, 15.6f, },
		{ 15.8f, 20.6f, -7.9f, 15.6f, 23.0f, 18.2f, 8.9f, 17.8f, },
		{ 15.8f, 20.6f, -7.9f, 15.6f, 23.0f, 20.6f, 4.7f, 20.5f, },
		// 18.2
		{ 18.2f, 13.4f, 6.8f, 13.3f, 18.2f, 23.0f, -8.9f, 17.8f, },
		{ 18.2f, 13.4f, 6.8f, 13.3f, 20.6f, 23.0f, -4.7f, 20.5f, },
		{ 18.2f, 20.6f, -4.2f, 18.1f, 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 18.2f, 23.0f, -8.9f, 17.8f, 20.6f, 13.4f, 11.1f, 12.1f, },
		{ 18.2f, 23.0f, -8.9f, 17.8f, 20.6f, 15.8f, 7.9f, 15.6f, },
		{ 18.2f, 23.0f, -8.9f, 17.8f, 23.0f, 18.2f, 8.9f, 17.8f, },
		{ 18.2f, 23.0f, -8.9f, 17.8f, 23.0f, 20.6f, 4.7f, 20.5f, },
		// 20.6
		{ 20.6f, 13.4f, 11.1f, 12.1f, 20.6f, 20.6f, 0.0f, 19.8f, },
		{ 20.6f, 13.4f, 11.1f, 12.1f, 20.6f, 23.0f, -4.7f, 20.5f, },
		{ 20.6f, 15.8f, 7.9f, 15.6f, 20.6f, 23.0f, -4.7f, 20.5f, },
		{ 20.6f, 23.0f, -4.7f, 20.5f, 23.0f, 18.2f, 8.9f, 17.8f, },
	};

	/// <summary>
	/// The ID from the previous GetFigureID call and the time it first appeared; an ID is reported
	/// only after it comes back on two consecutive calls.
	/// </summary>
	private int m_lastID;
	private float m_lastIDTime;
	/// <summary>
	/// Time of the last touch add, move or removal; GetFigureID waits m_touchStableTime after it
	/// before measuring.
	/// </summary>
	private float m_touchTime;
	/// <summary>
	/// Both delays default to zero and Init sets them to zero again, so with these values only the
	/// consecutive-match check in GetFigureID delays a result.
	/// </summary>
	private float m_touchStableTime = 0;
	private float m_idStableTime = 0;

	protected FigureResult m_lastResult;


	// -------------------------------------------------------------------------
	// lifecycle
	// -------------------------------------------------------------------------

	void Start () {
	}

	/// <summary>
	/// Init sets a 150 dpi scale, so SetDPI must be called after Init for a different density to
	/// take effect.
	/// </summary>
	public void	Init () {
		m_touchStableTime = 0;
		m_idStableTime = 0;

		SetDPI(150.0f);
		Reset();
	}

	public void Remove () {
		Destroy(this.gameObject);
	}

	// -------------------------------------------------------------------------
	// methods
	// -------------------------------------------------------------------------

	void Update () {
		// Stationary touches match no case in the switch, so a finger held still keeps its last
		// recorded position and does not update m_touchTime.
		for(int i = 0; i < Input.touchCount; i++) {
			Touch touch = Input.GetTouch(i);
			switch (touch.phase) {
				case TouchPhase.Began : TouchBegin(touch); break;
				case TouchPhase.Ended : TouchEnd(touch); break;
				case TouchPhase.Canceled : TouchEnd(touch); break;
				case TouchPhase.Moved : TouchMove(touch); break;
			}
		}
	}

	// -------------------------------------------------------------------------
	// setters
	// -------------------------------------------------------------------------

	public void SetDPI (float dpi) {

		m_dpi = dpi;
		// Pixels per millimetre; 150 dpi / 25.4 is about 5.906.
		m_dpmm = m_dpi / 25.4f;

		m_alignDistance = m_padDiameter + m_padMinDistance;
		m_alignPixels = m_alignDistance * m_dpmm;
		
		// The pixel tolerance scales with density: ceil(2 / 44 * 150) = ceil(6.82) = 7 px at 150
		// dpi.
		m_pixelError = Mathf.Ceil( 2.0f / 44.0f * m_dpi );

		m_alignMinSqr = (m_alignPixels - m_pixelError) * (m_alignPixels - m_pixelError);
		m_alignMaxSqr = (m_alignPixels + m_pixelError) * (m_alignPixels + m_pixelError);
	}

	// -------------------------------------------------------------------------

	public void Reset () {
		// Assigns a new list instead of clearing the old one, so a list obtained earlier from
		// GetTouches keeps its old contents.
		m_touches = new List<FigureTouch>();
		
		m_touchTime = Time.time;
		m_lastIDTime = m_touchTime;
		// With -1 as the last ID, the first real ID must come back once more before GetFigureID
		// reports it.
		m_lastID = -1;
	}

	// -------------------------------------------------------------------------
	// getters
	// -------------------------------------------------------------------------
	public float GetDPI() {
		return m_dpi;
	}

	public float GetDPMM() {
		return m_dpmm;
	}
	
	public float GetPadDiameter() {
		return m_padDiameter;
	}

	public int GetLastResult () {
		return -1;
	}

	public static List<FigureTouch> GetTouches () {
		return m_touches;
	}

	// -------------------------------------------------------------------------

	int findTouch (int id) {
		// Linear search by finger ID that returns the list index, or -1 when the finger is not
		// tracked.
		int iLength = m_touches.Count;
		for(int i = 0; i < iLength; ++i) {
			if(m_touches[i].id == id) {
				return i;
			}
		}
		return -1;
	}

	// -------------------------------------------------------------------------

	void removeTouch (int id) {
		// Does nothing when the finger is not in the list, so an end event for an untracked finger
		// changes nothing.
		int i = findTouch(id);
		if(i != -1) {
			m_touches.RemoveAt(i);
		}
	}
	// -------------------------------------------------------------------------
	// touch events
	// -------------------------------------------------------------------------

	public void TouchBegin (Touch e) {

		// Removing first keeps at most one entry per finger ID; the touch is then added again at
		// the end of the list.
		removeTouch(e.fingerId);

		m_touches.Add(new FigureTouch(e.fingerId, e.position.x, e.position.y));
		m_touchTime = Time.time;
	}

	// -------------------------------------------------------------------------

	public void TouchEnd (Touch e) {

		removeTouch(e.fingerId);
		m_touchTime = Time.time;
	}

	// -------------------------------------------------------------------------

	public void TouchMove (Touch e) {
		// A move re-adds the touch at its new position, which also moves it to the end of the list
		// and resets m_touchTime.
		TouchBegin(e);
	}

	// -------------------------------------------------------------------------
	// figure ID
	// -------------------------------------------------------------------------
	
	FigureResult checkForFigure3 (FigureTouch a, FigureTouch b, FigureTouch c) {

		FigureResult result = new FigureResult();
		result.valid = false;

		// length ab
		float x = (b.x - a.x);
		float y = (b.y - a.y);
		float lab = x*x + y*y;

		// Rejects the pairing when a and b are not about one base spacing apart; getFigureID then
		// tries the next pairing.
		if( lab < m_alignMinSqr || lab > m_alignMaxSqr ) {
			return result;
		}

		float abx = (a.x + b.x)/2;
		float aby = (a.y + b.y)/2;

		float nx, ny, len;

		// 2D cross product of ab and ac; its sign tells which side of line ab touch c lies on.
		float sign = x*(c.y - a.y) - y * (c.x - a.x);

		// The else branch reverses the axis and swaps the a/b distances, which gives the same
		// result as passing a and b the other way round. As a result, d (the distance of c from
		// the base line) comes out non-negative in both branches.
		if( sign < 0 ) {
			// a-b-c	
			nx = x;
			ny = y;

			// result.a and result.b are the distances in mm from c to the first and second base
			// points.
			x = c.x - a.x;
			y = c.y - a.y;
			result.a = Mathf.Sqrt(x*x + y*y) / m_dpmm;

			x = c.x - b.x;
			y = c.y - b.y;
			result.b = Mathf.Sqrt(x*x + y*y) / m_dpmm;
			
			// c is the signed offset of touch c from the midpoint of ab along the unit base axis,
			// and d is its offset along the perpendicular (ny, -nx), both in mm. For example, row
			// 1 of m_figures3, {13.4, 13.4, 0, 12.2}, is a touch on the bisector 12.2 mm off an 11
			// mm base, and sqrt(5.5² + 12.2²) ≈ 13.4.
			len = Mathf.Sqrt(nx*nx + ny*ny);
			// Uses a scale of 1 instead of dividing by zero when the base has zero length.
			len = len > 0 ? 1 / len : 1;
			nx = nx*len;
			ny = ny*len;

			// -nx*px - ny*py
			result.c = (c.x*nx + c.y*ny + -(abx*nx + aby*ny)) / m_dpmm;
			// ny*px - nx*py
			result.d = (c.x*ny + c.y * -nx + -(abx*ny + aby*-nx)) / m_dpmm;
		}
		else {
			// c-a-b	
			nx = -x;
			ny = -y;
			
			x = c.x - b.x;
			y = c.y - b.y;
			result.a = Mathf.Sqrt(x*x + y*y) / m_dpmm;
			
			x = c.x - a.x;
			y = c.y - a.y;
			result.b = Mathf.Sqrt(x*x + y*y) / m_dpmm;
			
			len = Mathf.Sqrt(nx*nx + ny*ny);
			len = len > 0 ? 1 / len : 1;
			nx = nx*len;
			ny = ny*len;

			// -nx*px - ny*py
			result.c = (c.x*nx + c.y*ny + -(abx*nx + aby*ny)) / m_dpmm;
			// ny*px - nx*py
			result.d = (c.x*ny + c.y * -nx + -(abx*ny + aby*-nx)) / m_dpmm;
		}

		// Valid means only that the base passed the range check; it says nothing about whether a
		// table row will match.
		result.valid = true;

		return result;
	}

	// -------------------------------------------------------------------------

	//1 / [13.4, 13.4, 0, 12.2]
	//2 / [13.4, 15.8, -3.1, 13.1]
	//3 / [13.4, 18.2, -6.8, 13.3]
	//4 / [13.4, 20.6, -11.1, 12.1]
	//5 / [15.8, 13.4, 3.1, 13.1]
	//6 / [15.8, 15.8, 0, 14.8]
	//7 / [15.8, 18.2, -3.7, 15.6]
	//8 / [15.8, 20.6, -7.9, 15.6]
	//9 / [18.2, 13.4, 6.8, 13.3]
	//10 / [18.2, 15.8, 3.7, 15.6]
	//11 / [18.2, 18.2, 0, 17.3]
	//12 / [18.2, 20.6, -4.2, 18.1]
	//13 / [18.2, 23, -8.9, 17.8]
	//14 / [20.6, 13.4, 11.1, 12.1]
	//15 / [20.6, 15.8, 7.9, 15.6]
	//16 / [20.6, 18.2, 4.2, 18.1]
	//17 / [20.6, 20.6, 0, 19.8]
	//18 / [20.6, 23, -4.7, 20.5]
	//19 / [23, 18.2, 8.9, 17.8]
	//20 / [23, 20.6, 4.7, 20.5]

	// -------------------------------------------------------------------------

	int findFigure3 (FigureResult result) {	
		// Each m_figures3 row is {a, b, c, d} in mm, as produced by checkForFigure3. Rows come in
		// mirrored pairs, such as 2 and 5, with a and b swapped and c negated.
		float da, db, dc, dd, sq;
		float fBestSq = 1e+20f;
		int iBestId = -1;

		// The loop bound is the row count of m_figures3 (20).
		int i, len = 20;
		// All four differences must be under m_mmError. Among the rows that pass, the smallest sum
		// of squared differences wins, and a tie keeps the earlier row.
		for(i = 0; i < len; ++i) {
			da = Mathf.Abs(m_figures3[i, 0] - result.a);
			db = Mathf.Abs(m_figures3[i, 1] - result.b);
			if( da < m_mmError && db < m_mmError ) {
				dc = Mathf.Abs(m_figures3[i, 2] - result.c);
				dd = Mathf.Abs(m_figures3[i, 3] - result.d);
				if( dc < m_mmError && dd < m_mmError ) {
					sq = da*da + db*db + dc*dc + dd*dd;
					if( sq < fBestSq ) {
						fBestSq = sq;
						// IDs are 1-based row numbers from 1 to 20, matching the list above; -1
						// remains when no row is within tolerance.
						iBestId = i + 1;
					}
				}
			}
		}

		return iBestId;
	}
	
	// -------------------------------------------------------------------------

	FigureResult checkForFigure4 (FigureTouch a, FigureTouch b, FigureTouch c, FigureTouch d) {

		FigureResult result = new FigureResult();
		result.valid = false;

		// length ab
		float x = (b.x - a.x);
		float y = (b.y - a.y);
		float lab = x*x + y*y;
		
		if( lab < m_alignMinSqr || lab > m_alignMaxSqr ) {
			return result;
		}
		
		// Cross products place c and d relative to line ab. The next check rejects the pairing
		// when they lie strictly on opposite sides; a touch exactly on the line passes with either
		// side.
		float sign = x*(c.y - a.y) - y * (c.x - a.x);
		float sign2 = x*(d.y - a.y) - y * (d.x - a.x);
		if( !(sign <= 0 && sign2 <= 0) && !(sign >= 0 && sign2 >= 0) ) {
			return result;
		}

		float sx, sy, len;
		float abx = (a.x + b.x)/2;
		float aby = (a.y + b.y)/2;

		float dp;

		// If either extra touch is on the negative side, the base runs from a to b; otherwise it
		// is reversed with the distances swapped, as in checkForFigure3. Either way d and d2 come
		// out non-negative.
		if( sign < 0 || sign2 < 0 ) {
			// a-b-c	
			sx = x;
			sy = y;

			x = c.x - a.x;
			y = c.y - a.y;
			result.a = Mathf.Sqrt(x*x + y*y) / m_dpmm;

			x = c.x - b.x;
			y = c.y - b.y;
			result.b = Mathf.Sqrt(x*x + y*y) / m_dpmm;

			x = d.x - a.x;
			y = d.y - a.y;
			result.a2 = Mathf.Sqrt(x*x + y*y) / m_dpmm;
			
			x = d.x - b.x;
			y = d.y - b.y;
			result.b2 = Mathf.Sqrt(x*x + y*y) / m_dpmm;

			len = Mathf.Sqrt(sx*sx + sy*sy);
			len = len > 0 ? 1 / len : 1;
			sx = sx*len;
			sy = sy*len;

			// dp moves the projection origin to the midpoint of ab for the along-axis values c and
			// c2; it is recomputed below for the perpendicular values d and d2.
			dp = -(abx*sx + aby*sy);

			// -nx*px - ny*py
			result.c = (c.x*sx + c.y*sy + dp) / m_dpmm;
			result.c2 = (d.x*sx + d.y*sy + dp) / m_dpmm;

			dp = -(abx*sy + aby*-sx);
			// ny*px - nx*py
			result.d = (c.x*sy + c.y * -sx + dp) / m_dpmm;
			result.d2 = (d.x*sy + d.y * -sx + dp) / m_dpmm;
		}
		else {
			// c-a-b	
			sx = -x;
			sy = -y;

			x = c.x - b.x;
			y = c.y - b.y;
			result.a = Mathf.Sqrt(x*x + y*y) / m_dpmm;

			x = c.x - a.x;
			y = c.y - a.y;
			result.b = Mathf.Sqrt(x*x + y*y) / m_dpmm;

			x = d.x - b.x;
			y = d.y - b.y;
			result.a2 = Mathf.Sqrt(x*x + y*y) / m_dpmm;

			x = d.x - a.x;
			y = d.y - a.y;
			result.b2 = Mathf.Sqrt(x*x + y*y) / m_dpmm;
			
			len = Mathf.Sqrt(sx*sx + sy*sy);
			len = len > 0 ? 1 / len : 1;
			sx = sx*len;
			sy = sy*len;

			dp = -(abx*sx + aby*sy);

			// -nx*px - ny*py
			result.c = (c.x*sx + c.y*sy + dp) / m_dpmm;
			result.c2 = (d.x*sx + d.y*sy + dp) / m_dpmm;

			dp = -(abx*sy + aby*-sx);

			// ny*px - nx*py
			result.d = (c.x*sy + c.y * -sx + dp) / m_dpmm;
			result.d2 = (d.x*sy + d.y * -sx + dp) / m_dpmm;
		}

		result.valid = true;

		return result;
	}

	// -------------------------------------------------------------------------

	int findFigure4 (FigureResult result) {
		float da, db, dc, dd, de, dg, di, dn, sq;
		float fBestSq = 1e+20f;
		int iBestId = -1;

	    // The loop bound is the row count of m_figures4 (32).
	    int i, len = 32;
		for(i = 0; i < len; ++i) {
			// The first pass matches touch c against the row's first half and touch d against its
			// second half.
			da = Mathf.Abs(m_figures4[i, 0] - result.a);
			db = Mathf.Abs(m_figures4[i, 1] - result.b);
			dc = Mathf.Abs(m_figures4[i, 2] - result.c);
			dd = Mathf.Abs(m_figures4[i, 3] - result.d);
			de = Mathf.Abs(m_figures4[i, 4] - result.a2);
			dg = Mathf.Abs(m_figures4[i, 5] - result.b2);
			di = Mathf.Abs(m_figures4[i, 6] - result.c2);
			dn = Mathf.Abs(m_figures4[i, 7] - result.d2);

			if( da < m_mmError && db < m_mmError && dc < m_mmError && dd < m_mmError && de < m_mmError && dg < m_mmError && di < m_mmError && dn < m_mmError ) {
				
				sq = da*da + db*db + dc*dc + dd*dd + de*de + dg*dg + di*di + dn*dn;
				
				if( sq < fBestSq ) {
					fBestSq = sq;
					// 4-point IDs follow the 3-point ones: row i gives i + 21, so IDs run from 21
					// to 52.
					iBestId = i + 20 + 1;
				}
			}

			// The second pass tries the swapped assignment, so the same row matches whichever
			// extra touch came first in the list.
			da = Mathf.Abs(m_figures4[i, 0] - result.a2);
			db = Mathf.Abs(m_figures4[i, 1] - result.b2);
			dc = Mathf.Abs(m_figures4[i, 2] - result.c2);
			dd = Mathf.Abs(m_figures4[i, 3] - result.d2);
			de = Mathf.Abs(m_figures4[i, 4] - result.a);
			dg = Mathf.Abs(m_figures4[i, 5] - result.b);
			di = Mathf.Abs(m_figures4[i, 6] - result.c);
			dn = Mathf.Abs(m_figures4[i, 7] - result.d);

			if( da < m_mmError && db < m_mmError && dc < m_mmError && dd < m_mmError && de < m_mmError && dg < m_mmError && di < m_mmError && dn < m_mmError ) {
				
				sq = da*da + db*db + dc*dc + dd*dd + de*de + dg*dg + di*di + dn*dn;
				
				if( sq < fBestSq ) {
					fBestSq = sq;
					iBestId = i + 20 + 1;
				}
			}
		}

		return iBestId;
	}

	// -------------------------------------------------------------------------

	int getFigureID () {
		FigureResult result;
		
		// With three touches, the pairs (0,1), (0,2) and (1,2) are tried as the base in turn; only
		// the first pair within the spacing range is looked up in the table.
		if( m_touches.Count == 3 ) {

            result = checkForFigure3(m_touches[0], m_touches[1], m_touches[2]);
            if (!result.valid) {
			    result = checkForFigure3(m_touches[0], m_touches[2], m_touches[1]);
            }
            if (!result.valid)
            {
                result = checkForFigure3(m_touches[1], m_touches[2], m_touches[0]);
            }
			
			if(!result.valid) {
				return -1;
			}

			return findFigure3(result);
		}
		else if( m_touches.Count == 4 ) {
			
			// With four touches, all six pairs are tried as the base in turn; a pairing also fails
			// when the other two touches lie on opposite sides of it.
			result = checkForFigure4(m_touches[0], m_touches[1], m_touches[2], m_touches[3]);
            if( !result.valid ) {
				result = checkForFigure4(m_touches[0], m_touches[2], m_touches[1], m_touches[3]);
            }
            if( !result.valid ) {
				result = checkForFigure4(m_touches[0], m_touches[3], m_touches[1], m_touches[2]);
            }
            if( !result.valid ) {
				result = checkForFigure4(m_touches[1], m_touches[2], m_touches[0], m_touches[3]);
            }
            if( !result.valid ) {
				result = checkForFigure4(m_touches[1], m_touches[3], m_touches[0], m_touches[2]);
            }
            if( !result.valid ) {
				result = checkForFigure4(m_touches[2], m_touches[3], m_touches[0], m_touches[1]);
            }
			if( !result.valid ) {
				return -1;
			}
			return findFigure4(result);
		}
		// Any other touch count, including five or more, yields no ID.
		return -1;
	}
	
	public int GetFigureID () {
		// The null check covers calls made before any instance has run Reset.
		if( m_touches == null || m_touches.Count < 3) {
			return -1;
		}

		float time = Time.time;
		// Waits until the touch set has been unchanged for m_touchStableTime seconds.
		if(time - m_touchTime < m_touchStableTime) {
			return -1;
		}

		int id = getFigureID();
		// The first call that sees a new value records it with its time and returns -1. For
		// example, two calls that both compute 7 return -1 and then 7.
		if(id != m_lastID) {
			m_lastID = id;
			m_lastIDTime = time;
			return -1;
		}

		// The ID must also have held for m_idStableTime seconds since it first appeared; a
		// persistent -1 still returns -1.
		if(time - m_lastIDTime < m_idStableTime) {
			return -1;
		}

		return id;
	}
}
