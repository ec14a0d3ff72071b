/*
 * When the scene starts, this begins loading the player identifier as a coroutine, then creates an
 * AppRatingManager that records first use and counts this launch.
 */
using UnityEngine;

public class Init : MonoBehaviour
{
	void Start()
	{
        StartCoroutine(PlayerIdentifier.LoadIdentifier());
        GameObject arGo = new GameObject("AppRatingManager");
        AppRatingManager arm = arGo.AddComponent<AppRatingManager>();
        arm.SetFirstUse();
        arm.IncrementAppUseCount();
	}
	
	private void DownloaderMessage(string sMessage)
	{		
		// The message is passed to a LogoSplash only if one exists in the scene, and it is always
		// logged.
		LogoSplash logoSplash = ((LogoSplash) FindObjectOfType(typeof(LogoSplash)));
		if (logoSplash != null)
			logoSplash.DownloaderMessage(sMessage);
		
		Debug.Log("The downloader says: " + sMessage);
	}
}
