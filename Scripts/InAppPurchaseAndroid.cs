/*
 * Drives a Java in-app purchase plugin through Unity's JNI wrappers. LoadStore builds a Java
 * manager object around the current Unity activity, copies StoreManager's consumable and
 * non-consumable id lists into java.util.ArrayList objects, and calls the plugin's LoadStore.
 * PurchaseProduct starts a separate Java purchase activity through an Intent whose extras carry
 * the key, the product id, the debug flag and whether the product is consumable. RestorePurchases
 * creates a fresh Java manager and asks it to restore.
 */
using UnityEngine;
using System;
using System.Collections;

public class InAppPurchaseAndroid : MonoBehaviour
{
	/// <summary>
	/// This key is passed to the plugin's LoadStore, to RestorePurchases and to the purchase
	/// Intent.
	/// </summary>
	public string googlePlayPublicKey;
	public string[] googlePlayConsumeProductIDs;
	public string[] googlePlayNonConsumeProductIDs;
	
    /// <summary>
    /// This points to the Java-side manager. LoadStore and RestorePurchases each replace it with a
    /// new instance.
    /// </summary>
    private AndroidJavaObject inAppPurchaseManager;
					
	public bool debugOutput = true;
	
	void Start() 
	{
		if (debugOutput)
			Debug.Log("InAppPurchaseAndroid: Start...");
		
        // Attaches the current thread to the Java VM before any later JNI calls are made from it.
        AndroidJNI.AttachCurrentThread();
	}
	
	public void LoadStore()
	{
		if (debugOutput)						
			Debug.Log("InAppPurchaseAndroid: Loading Store...");
        
        // The using blocks release the Java references to the UnityPlayer class and the activity
        // once the call is done.
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                inAppPurchaseManager = new AndroidJavaObject("com.quanezo.android.iap.InAppPurchaseManager", activityObject);
                
                // ArrayList.add takes a Java object and returns a boolean, so each id is wrapped
                // as a java.lang.String and the call is typed Call<Boolean>.
                AndroidJavaObject consumeProductIdsArrayList = new AndroidJavaObject("java.util.ArrayList");
                String[] productIds = StoreManager.Instance.GetConsumableProductIds();
                for (int i = 0; i < productIds.Length; i++)
                {
                    AndroidJavaObject productId = new AndroidJavaObject("java.lang.String", productIds[i]);
                    consumeProductIdsArrayList.Call<Boolean>("add", productId);
                }
                
                AndroidJavaObject nonConsumeProductIdsArrayList = new AndroidJavaObject("java.util.ArrayList");
                String[] nonConsumeProductIds = StoreManager.Instance.GetNonConsumableProductIds();
                for (int i = 0; i < nonConsumeProductIds.Length; i++)
                {
                    AndroidJavaObject productId = new AndroidJavaObject("java.lang.String", nonConsumeProductIds[i]);
                    nonConsumeProductIdsArrayList.Call<Boolean>("add", productId);
                }
				
				if (debugOutput)						
                	Debug.Log("Plugin_Android_Script: LoadStore: Calling Plugin's LoadStore()");
				
                // The arguments must match the Java method's parameter order: activity, public
                // key, consumable list, non-consumable list, debug flag.
                inAppPurchaseManager.Call("LoadStore", activityObject, googlePlayPublicKey, consumeProductIdsArrayList, nonConsumeProductIdsArrayList, debugOutput);
            }
        }        
	}
	
	public void PurchaseProduct(string productId)
	{
		if (debugOutput)						
            Debug.Log("InAppPurchaseAndroid: Purchasing Product...");
        
        // Whether a product is consumable is decided from StoreManager's list before any JNI work
        // begins.
        bool bConsumable = IsProductConsumable(productId);
        
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // Launch the activity
                AndroidJavaClass purchaseActivity = new AndroidJavaClass("com.quanezo.android.iap.PurchaseActivity");
                // The Intent(Context, Class) constructor targets the purchase activity. The extra
                // keys below must match the names the Java activity reads.
                AndroidJavaObject intent = new AndroidJavaObject("android.content.Intent", activityObject, purchaseActivity);
                intent.Call<AndroidJavaObject>("putExtra", "googlePlayPublicKey", googlePlayPublicKey);
                intent.Call<AndroidJavaObject>("putExtra", "productId", productId);
                intent.Call<AndroidJavaObject>("putExtra", "debugOutput", debugOutput);
                intent.Call<AndroidJavaObject>("putExtra", "isConsumable", bConsumable);
                // startActivity returns right away, so the purchase finishes outside this method.
                activityObject.Call("startActivity", intent);
            }
        }
	}
	
	public void RestorePurchases()
	{
        using (AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject activityObject = playerClass.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                // A new manager is built here so a restore works even when LoadStore was never
                // called.
                inAppPurchaseManager = new AndroidJavaObject("com.quanezo.android.iap.InAppPurchaseManager", activityObject);
                                
				if (debugOutput)						
                	Debug.Log("InAppPurchaseAndroid::RestorePurchases()");
				
                inAppPurchaseManager.Call("RestorePurchases", activityObject, googlePlayPublicKey, debugOutput);
            }
        }
	}
	
	/// <summary>
	/// This is a linear, case-sensitive match against StoreManager's consumable ids, so "coins"
	/// does not match "Coins". A null productId throws on Equals.
	/// </summary>
	public bool IsProductConsumable(string productId)
	{		
		String[] sConsumableProductIDs = StoreManager.Instance.GetConsumableProductIds();
        for (int i = 0; i < sConsumableProductIDs.Length; i++) 
		{
            if (productId.Equals(sConsumableProductIDs[i]))
                return true;
        }
        return false;
	}
}
