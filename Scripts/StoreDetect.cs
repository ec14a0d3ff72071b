/*
 * Asks an Android Java helper class, through Unity's JNI bridge, whether particular app stores are
 * installed on the device, logs the answer and returns it. Both methods get the current Unity
 * activity and pass it to a static Java method. They rely on Android Java classes, so they are
 * meant to run in an Android player.
 */
using UnityEngine;

public class StoreDetect {

	public static bool isGooglePlayInstalled()
	{
		//Get the default UnityAndroidJava class
		using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			// The current activity is read from UnityPlayer's static field and passed to the
			// helper as its argument.
			using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				AndroidJavaClass AndroidStoreDetect = new AndroidJavaClass("com.icarusstudios.android.storedetect.AndroidStoreDetect");

				// Blocking JNI call. The returned Java boolean is converted to a C# bool.
				bool installed = AndroidStoreDetect.CallStatic<bool>("isGooglePlayInstalled", currentActivity);

				Debug.Log("Android Store Detection: Google Play Installed: " + (installed ? "YES" : "NO"));

				return installed;
			}
		}
	}

	public static bool isAmazonAppStoreInstalled()
	{
		//Get the default UnityAndroidJava class
		using (AndroidJavaClass UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				AndroidJavaClass AndroidStoreDetect = new AndroidJavaClass("com.icarusstudios.android.storedetect.AndroidStoreDetect");

				// The Java method name must match the helper exactly, including letter case.
				bool installed = AndroidStoreDetect.CallStatic<bool>("isAmazonAppstoreInstalled", currentActivity);

				Debug.Log("Android Store Detection: Amazon AppStore Installed: " + (installed ? "YES" : "NO"));

				return installed;
			}
		}
	}
}
