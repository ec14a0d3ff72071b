/*
 * Loads the next scene in the background. The target is GameState.NextLevel, or "MainMenu" when no
 * GameState is found. In debug mode a GUIText shows the load percentage and the elapsed time. The
 * progress bar uses an NGUI slider when one is assigned. Otherwise it uses two 1×1 textures
 * stretched by pixelInset. The GameState property finds the GameState once and caches it in
 * m_gameState.
 */
using UnityEngine;
using System;
using System.Collections;

public class LoadScreen : MonoBehaviour 
{	
	public Font m_displayFont;
	public UISlider m_nguiSlider;
	
	private GameState m_gameState;
	
	private AsyncOperation m_async;
	
	private String m_sNextLevel;
	
	private GUIText m_guiProgress;
	
	private Vector3 m_tempVector;
    protected Transform m_MyTransform;
    private Rect m_rectProgressBar;
	private Texture2D m_progressBarBG;
	private Texture2D m_progressBarFG;
	private GameObject m_progressBarObjBG;
	private GameObject m_progressBarObjFG;

	private float m_Time = 0;
	
	void Start() 
	{	
		// Reading the property is what fills m_gameState, so the debug check below depends on this
		// lookup running first.
		if (GameState == null)
			m_sNextLevel = "MainMenu";
		else
			m_sNextLevel = GameState.NextLevel;		

        m_MyTransform = this.transform;
		
		if ((m_gameState != null) && (m_gameState.m_debug))
		{
			GameObject levelProgress = new GameObject("lvl_progress");
			m_guiProgress = levelProgress.AddComponent("GUIText") as GUIText;
			m_guiProgress.font = m_displayFont;
			m_guiProgress.transform.Translate(0.004f, 0.97f, 0.0f);
			m_guiProgress.text = "LoadScreen Start() -- Is your level on the build list?";
		}
		m_Time = Time.time;
		StartCoroutine(LoadLevel(m_sNextLevel));
	}
	
    protected IEnumerator LoadLevel(String sLevel)
    {
        m_async = Application.LoadLevelAsync(sLevel);		
        while (!m_async.isDone)
		{
			if (m_guiProgress != null)
			{
				// For example, progress 0.456 shows "45%", and 2.37 s elapsed becomes (int)23.7 =
				// 23, shown as 2.3.
				m_guiProgress.text = "Progress: " + (int)(m_async.progress * 100) + "%. " 
									+ "Elapsed Time: " + (int)((Time.time - m_Time) * 10) / 10.0f;
			}
            yield return null;
        }
    }
	
	protected void SetupProgressBar()
	{
		m_progressBarObjBG = new GameObject("ProgressBarBG");
		m_progressBarObjBG.AddComponent("GUITexture");
		// Each bar is a single coloured pixel stretched to size through pixelInset. Its scale is
		// set to zero so the inset alone decides its size on screen.
		m_progressBarBG = new Texture2D(1, 1, TextureFormat.RGB24, false);
		m_progressBarBG.SetPixel(0, 0, Color.red);
		m_progressBarBG.Apply();
		m_progressBarObjBG.guiTexture.texture = m_progressBarBG;
		m_progressBarObjBG.transform.localScale = Vector3.zero;
		m_progressBarObjBG.transform.position = new Vector3(0.0f, 0.0f, 0f);
		
		m_progressBarObjFG = new GameObject("ProgressBarFG");
		m_progressBarObjFG.AddComponent("GUITexture");
		m_progressBarFG = new Texture2D (1, 1, TextureFormat.RGB24, false);
		m_progressBarFG.SetPixel (0, 0, Color.green);
		m_progressBarFG.Apply ();
		m_progressBarObjFG.guiTexture.texture = m_progressBarFG;
		m_progressBarObjFG.transform.localScale = Vector3.zero;
		// The foreground sits at z = 1, which places the green bar in front of the red background.
		m_progressBarObjFG.transform.position = new Vector3(0.0f, 0.0f, 1f);
	}
	
	protected void DrawProgressBar(float fProgress)
	{
		if (m_nguiSlider == null)
		{
			if (m_progressBarObjBG == null)
				SetupProgressBar ();
		
	        m_tempVector = m_MyTransform.position;
	        m_tempVector = Camera.main.WorldToScreenPoint(m_tempVector);
			
			// On an 800 px wide screen the bar is 600×60 px, centred on this object's screen
			// position.
			int iBarWidth = (int)(Screen.width * 0.75f);
			int iBarHeight = (int)(iBarWidth / 10.0f);
			m_rectProgressBar.Set (m_tempVector.x - iBarWidth / 2, 
									m_tempVector.y - iBarHeight/2, 
									iBarWidth, 
									iBarHeight);
			
			m_progressBarObjBG.guiTexture.pixelInset = new Rect (m_rectProgressBar.x, m_rectProgressBar.y, m_rectProgressBar.width, m_rectProgressBar.height);
			// The green bar's width scales with fProgress, so 0.5 on that 600 px bar gives 300 px.
			m_progressBarObjFG.guiTexture.pixelInset = new Rect (m_rectProgressBar.x, m_rectProgressBar.y, m_rectProgressBar.width * fProgress, m_rectProgressBar.height);
		}
		else
		{
			// The slider reads m_async.progress directly, not the fProgress argument.
			m_nguiSlider.sliderValue = m_async.progress;
		}
    }

	
	private GameState GameState 
	{
		get 
		{
			if (m_gameState == null)
				m_gameState = ((GameState) FindObjectOfType(typeof(GameState)));
			return m_gameState;
		}
	}
}
