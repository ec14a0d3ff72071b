/*
 * Shows a chain of logo fades and then loads the next scene, on Android first making sure the
 * expansion (OBB) file is present. Each TweenAlpha names the method to call when it finishes, so
 * each logo fades in, holds, fades out and hands on to the next, ending in CDDone after the combat
 * dial. Start enters the chain at PropertyDone, or after a full-screen movie at SolleriaDone.
 * CDDone calls GetObbAndLoadLevel, which either starts the async load at once or fetches the OBB
 * and lets the LoadLevel coroutine poll for it. Update switches scenes once the load is done, and
 * DownloaderMessage reports download results and retries once.
 */
using UnityEngine;
using System.Collections;

public class LogoSplash : MonoBehaviour
{
	private const float FADE_DURATION = 0.4f;
	private const float SHOWN_DURATION = 0.4f;
	

	public UIAtlas m_logoAtlas;
	
	public UISprite m_lordavia;
	public UISprite m_solleria;
	public UISprite m_torderio;
	public UISprite m_property;
	public UISprite m_combatDial;
	public UISlider m_progress;

	public GameObject m_loading;

	public UITexture m_mainBG;
	public UITexture m_splashBG;
	
	public GameObject m_versionErrorPopup;
	public UILabel m_versionText;

	private AsyncOperation m_loadInfo;
	private string m_sNextScene = "property_check";

	private string m_sExpansionFilePath;
	private bool m_bLevelLoadStarted;
	private bool m_bDownloadStarted;
	private bool m_bFirstDownloadAttempt = true;
	private bool m_bDownloadFailed;
	private string m_sDownloaderError = string.Empty;
	
	private bool m_bPlayMovie = false;

	// Use this for initialization
	void Start()
	{
		AtlasManager.DetermineAtlasVersion(m_logoAtlas, "HD/Logos HD", "SD/Logos SD");
		
		m_solleria.alpha = 0.0f;
		m_lordavia.alpha = 0.0f;
		m_torderio.alpha = 0.0f;
		m_property.alpha = 0.0f;
		m_combatDial.alpha = 0.0f;

		NGUITools.SetActive(m_versionErrorPopup, false);

		NGUITools.SetActive(m_loading, false);
		
		// Swaps the property logo sprite and resizes it to fit that image.
		if (Utils.CurrentProperty == FigureInfo.UniverseType.GALLENIA)
		{
			m_property.spriteName = "Gallenia";
			m_property.transform.localScale = new Vector3(450.0f, 233.0f,  1.0f);
		}
		
		if (m_bPlayMovie)
		{
			Handheld.PlayFullScreenMovie( "AllShots.mp4" );
			SolleriaDone();
		}
		else
		{
			PropertyDone();
		}
		
	}
	
	void Update()
	{
		if(m_loadInfo != null)
		{
			if(Debug.isDebugBuild)
				Debug.Log(m_loadInfo.progress);
			
			if(m_loadInfo.isDone)
			{
				// When the bundle identifier contains this substring, MainMenu is loaded instead
				// of m_sNextScene.
				if (BundleInfo.Identifier().Contains("rototype"))
				{
					Application.LoadLevel("MainMenu");
				}
				else
				{
					Application.LoadLevel(m_sNextScene);
				}
			}
		}
	}	


	public void TorderioShown()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_torderio.gameObject, 2.0f, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "TorderioWait";
	}
	
	public void TorderioWait()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_torderio.gameObject, 1.0f, 0.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "TorderioDone";		
	}
	
	public void TorderioDone()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_property.gameObject, FADE_DURATION, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "PropertyShown";
	}
	
	public void PropertyShown()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_property.gameObject, 2.0f, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "PropertyWait";
	}

	public void PropertyWait()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_property.gameObject, FADE_DURATION, 0.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "PropertyDone";
	}
	
	public void PropertyDone()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_lordavia.gameObject, FADE_DURATION, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "LORDAVIAShown";
	}
	
	public void LORDAVIAShown()
	{
		// Tweening to the alpha already reached acts as a hold; each logo takes 0.4s in, 0.4s hold
		// and 0.4s out, 1.2s in all.
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_lordavia.gameObject, FADE_DURATION, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "LORDAVIAWait";
	}
	
	public void LORDAVIAWait()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_lordavia.gameObject, FADE_DURATION, 0.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "LORDAVIADone";
	}
	
	public void LORDAVIADone()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_solleria.gameObject, FADE_DURATION, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "SolleriaShown";
	}

	public void SolleriaShown()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_solleria.gameObject, FADE_DURATION, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "SolleriaWait";
	}
	
	public void SolleriaWait()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_solleria.gameObject, FADE_DURATION, 0.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "SolleriaDone";
	}
	
	public void SolleriaDone()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_combatDial.gameObject, FADE_DURATION, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "CDShown";
	}
	
	public void CDShown()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_combatDial.gameObject, FADE_DURATION, 1.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "CDWait";
	}
	
	public void CDWait()
	{
		TweenAlpha tweenAlpha = TweenAlpha.Begin(m_combatDial.gameObject, FADE_DURATION, 0.0f);
		tweenAlpha.eventReceiver = this.gameObject;
		tweenAlpha.callWhenFinished = "CDDone";
	}
	
	public void CDDone()
	{
		// m_loadInfo is only set here when the load started at once; on the OBB path the coroutine
		// sets it later.
		GetObbAndLoadLevel();

		if (m_loadInfo != null)
		{
			m_loadInfo.allowSceneActivation = true;
		}

		NGUITools.SetActive(m_loading, true);

		m_torderio.alpha = 1.0f;
	}
	
	void GetObbAndLoadLevel()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("LogoSplash::GetObbAndLoadLevel start");
		}
		
		// Loads directly when not on Android, when the store check reports true, or when a game
		// version is stored; otherwise the expansion file must be found first.
		if(!GooglePlayDownloader.RunningOnAndroid() || StoreDetect.isAmazonAppStoreInstalled() || IsTestItemValid())
		{
			if(Debug.isDebugBuild) 
			{
				Debug.Log("LogoSplash::GetObbAndLoadLevel won't download");
			}
			m_loadInfo = Application.LoadLevelAsync(m_sNextScene);
			m_loadInfo.allowSceneActivation = true;
		}
		else
		{
			m_sExpansionFilePath = GooglePlayDownloader.GetExpansionFilePath();
			if(m_sExpansionFilePath != null)
			{
				if (Debug.isDebugBuild)
				{
					Debug.Log("LogoSplash::GetObbAndLoadLevel has path");
				}
				// Removes an old main OBB before looking for the current one.
				bool bDeleted = GooglePlayDownloader.DeleteOldMainOBB(m_sExpansionFilePath);
				if (Debug.isDebugBuild)
				{
					Debug.Log("LogoSplash::GetObbAndLoadLevel deleted " + bDeleted);
				}
				
				string sMainPath = GooglePlayDownloader.GetMainOBBPath(m_sExpansionFilePath);
				// No main OBB yet: start the fetch and let LoadLevel poll until it appears or
				// DownloaderMessage flags a failure.
				if (sMainPath == null)
				{
					if (Debug.isDebugBuild)
					{
						Debug.Log("LogoSplash::GetObbAndLoadLevel call fetch obb");
					}
					GooglePlayDownloader.FetchOBB();
					StartCoroutine(LoadLevel());
				}
				else if(!m_bLevelLoadStarted)
				{
					if (Debug.isDebugBuild)
					{
						Debug.Log("LogoSplash::LogoSplash::GetObbAndLoadLevel load level");
					}
					StartCoroutine(LoadLevel());
				}
			}
			else
			{
				DisplayFailurePopup();
			}
		}
	}
	
	protected IEnumerator LoadLevel()
	{
		if (Debug.isDebugBuild)
		{
			Debug.Log("LogoSplash::LoadLevel start");
		}
		
		string sMainPath = GooglePlayDownloader.GetMainOBBPath(m_sExpansionFilePath);
		// Polls every 0.1s; the loop ends only on a found path or m_bDownloadFailed.
		while (sMainPath == null && !m_bDownloadFailed)
		{
			yield return new WaitForSeconds(0.1f);
			sMainPath = GooglePlayDownloader.GetMainOBBPath(m_sExpansionFilePath);
		}
		
		if (m_bDownloadFailed)
		{
			string sFailedText = "Download failed. Please exit the app completely and try again later. (" + m_sDownloaderError + ")";
			SetVersionPopupText(sFailedText);
			DisplayFailurePopup();
			yield return false;
		}
		else if (!m_bLevelLoadStarted)
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("LogoSplash::LoadLevel will load level");
			}
			// Set before loading so a later call to this coroutine or GetObbAndLoadLevel does not
			// start a second load.
			m_bLevelLoadStarted = true;
			try
			{
				m_loadInfo = Application.LoadLevelAsync(m_sNextScene);
			}
			catch
			{
				// A throwing or null load leaves the error popup showing instead of changing
				// scene.
				DisplayFailurePopup();
			}
			if (m_loadInfo != null)
			{
				m_loadInfo.allowSceneActivation = true;
			}
			else 
			{
				DisplayFailurePopup();
			}
		}
		else
		{
			if (Debug.isDebugBuild)
			{
				Debug.Log("LogoSplash::LoadLevel woon't load level");
			}
		}
	}
	
	private bool IsTestItemValid()
	{
		// Any non-empty stored version counts as valid and skips the download.
		string sStoredData = Utils.GetGameVersion();
		if (sStoredData == null || sStoredData == string.Empty)
		{
			return false;
		}
		return true;
	}
	
	private void DisplayFailurePopup()
	{
		NGUITools.SetActive(m_versionErrorPopup, true);
	}
	
	public void SetVersionPopupText(string sText)
	{
		m_versionText.text = sText;
	}

	public void DownloaderMessage(string sMessage)
	{
		// Success is compared without regard to case and is only reported.
		if (sMessage.Equals("success", System.StringComparison.InvariantCultureIgnoreCase))
		{
			// do nothing
		}
		else
		{
			m_sDownloaderError = sMessage;
			// The first failure restarts the fetch; the second sets m_bDownloadFailed, which ends
			// LoadLevel's polling with the error popup.
			if (m_bFirstDownloadAttempt)
			{
				sMessage += " first failure";
				m_bFirstDownloadAttempt = false;
				GooglePlayDownloader.FetchOBB();
			}
			else
			{
				sMessage += " second failure";
				m_bDownloadFailed = true;
			}
		}

		// For example, "timeout first failure" is reported as "timeout_first_failure".
		sMessage = sMessage.Replace(" ", "_");
		StatTracker.ReportDownloadResult(sMessage);
	}
}
