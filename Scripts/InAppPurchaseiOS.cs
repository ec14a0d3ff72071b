/*
 * A placeholder store back end whose three actions only log when debugOutput is set. Start turns
 * debugOutput off outside debug builds, so release builds stay silent.
 */
using UnityEngine;

public class InAppPurchaseiOS : MonoBehaviour
{
	public bool debugOutput;
	public string[] iTunesProductIDs;
	
	void Start() 
	{
		if (debugOutput) 			
			debugOutput = Debug.isDebugBuild;
	}
	
	public void LoadStore() 
	{
		if (debugOutput)						
				Debug.Log("InAppPurchaseiOS: Loading Store...");
	}
	
	public void PurchaseProduct(string productIdentifier)
	{
		if (debugOutput)			
			Debug.Log("InAppPurchaseiOS: Purchasing Product...");
	}
	
	public void RestorePurchases()
	{
		if (debugOutput)			
			Debug.Log("InAppPurchaseiOS: Restoring purchased products...");	
	}
}
