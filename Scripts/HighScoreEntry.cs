/*
 * Holds one high-score record and converts it to and from a dot-separated string of score, name,
 * main ID and ally ID. Format builds that string, and the string constructor parses it back.
 */
using System;

public class HighScoreEntry
{
	// Score, Name, and IDs
	public int Score;
	public string Name;
	public int MainFigure;
	public int AllyFigure;

	// Delimiter
	private const string DELIM = ".";

	// Indices of items after splitting
	private const int SCORE = 0;
	private const int NAME = 1;
	private const int MAINID = 2;
	private const int ALLYID = 3;

	public HighScoreEntry()
	{
		Score = 0;
		Name = string.Empty;
		MainFigure = -1;
		AllyFigure = -1;
	}

	public HighScoreEntry(string sEntry)
	{
		string[] asFields = sEntry.Split(DELIM.ToCharArray());
		Score = Int32.Parse(asFields[SCORE]);
		// A string with fewer than four fields, such as "120", keeps its score but falls back to
		// the name "User" and IDs of -1.
		if(asFields.Length > ALLYID)
		{
			Name = asFields[NAME];
			MainFigure = Int32.Parse(asFields[MAINID]);
			AllyFigure = Int32.Parse(asFields[ALLYID]);
		}
		else
		{
			Name = "User";
			MainFigure = -1;
			AllyFigure = -1;
		}
	}

	public HighScoreEntry(int iScore, string sName, int iMainId, int iAllyId)
	{
		Score = iScore;
		Name = sName;
		MainFigure = iMainId;
		AllyFigure = iAllyId;
	}

	public string Save()
	{
		return Format(Score, Name, MainFigure, AllyFigure);
	}

	public static string Format(int iScore, string sName, int iMain, int iAlly)
	{
		return Convert.ToString(iScore) + DELIM + sName + DELIM + Convert.ToString(iMain) + DELIM +
			Convert.ToString(iAlly);
	}
}
