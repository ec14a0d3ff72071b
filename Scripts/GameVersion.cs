/*
 * Inspector-set version string and a note, kept on a scene object.
 */
using UnityEngine;

public class GameVersion : MonoBehaviour {

	public string m_sNote;
	public string m_sVersion = "70041701"; 
}
