using UnityEngine;

public class ObjectiveAlert : ObjectiveCard {

	public UIPanel m_completedIcon;
	protected float m_fKillTime;
	
	// Use this for initialization
	void Start () {
		// Uses real time so the alert still expires when the game is paused or time is scaled; it
		// lives 10 s.
		m_fKillTime = Time.realtimeSinceStartup + 10.0f;
		NGUITools.SetActive(m_completedIcon.gameObject,true);
		// The completed icon stays for 3 s, then fades out over 1 s.
		TweenAlpha tween = TweenAlpha.Begin(m_completedIcon.gameObject,1.0f,0.0f);
		tween.delay = 3.0f;
	}
	

	
	// Update is called once per frame
	void Update () {
		if(Time.realtimeSinceStartup >= m_fKillTime)
		{Destroy(gameObject);}
	}
}
