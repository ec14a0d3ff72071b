using UnityEngine;
using System;
using System.Xml;

/// <summary>
/// Singleton front for in-app purchases. LoadStore picks Google Play or Amazon, then requests and
/// callbacks are routed through it. The platform components must sit on the same GameObject.
/// </summary>
public class InAppPurchaseManager : MonoBehaviour
{		
	public bool debugOutput;
	
	private InAppPurchaseiOS iOSManager = null;
	private InAppPurchaseAndroid androidManager = null;
    private InAppPurchaseAmazon amazonManager = null;
	
	private bool usingGooglePlay = false;
    private bool usingAmazonAppstore = false;
	
	private static InAppPurchaseManager m_instance = null;
	
	#region Delegate Functions
	
	public delegate void ProductRequest(StoreProduct m_vProd);
	/// <summary>
	/// The events are static, so listeners can subscribe before the singleton exists. They stay
	/// attached across scene loads until they are removed.
	/// </summary>
	public static event ProductRequest OnProductRequest;
	
	public delegate void PurchaseSuccess(string productId);
	public static event PurchaseSuccess OnPurchaseSuccess;
	
	public delegate void PurchaseFailure(string productId, string error);
	public static event PurchaseFailure OnPurchaseFailure;
	
	public delegate void ProductRequestComplete();
	public static event ProductRequestComplete OnProductRequestComplete;
	
	public delegate void ProductRequestFailure(string error);
	public static event ProductRequestFailure OnProductRequestFailure;
	
	public delegate void PurchaseRestoreSuccess();
	/// <summary>
	/// OnPurchaseRestore has no Add/Remove helper, so subscribe to it directly.
	/// </summary>
	public static event PurchaseRestoreSuccess OnPurchaseRestore;
	
	#endregion
	
	// Init
	void Start() 
	{
		// The inspector flag can only switch logging off. When it is set, logging stays on only in
		// debug builds.
		if (debugOutput) 
			debugOutput = Debug.isDebugBuild;
		
		// The first instance survives scene loads. Any later copy destroys its whole GameObject,
		// including the platform components on it.
		if (m_instance == null) 
		{
			DontDestroyOnLoad(gameObject);
			
			if (debugOutput)
				Debug.Log("InAppPurchaseManager: Start...");
			
			m_instance = this;
		} 
		else
		{
			DestroyObject(gameObject);
		}
	}
	
	/// <summary>
	/// Lookups are cached lazily. A null result is looked up again on the next call.
	/// </summary>
	public InAppPurchaseiOS GetiOSManager() 
	{
		if (iOSManager == null)
		{
			iOSManager = GetComponent<InAppPurchaseiOS>();
		}
		
		return iOSManager;
	}
	
	public InAppPurchaseAndroid GetAndroidManager()
	{
		if (androidManager == null)
		{
			androidManager = GetComponent<InAppPurchaseAndroid>();
		}
			
		return androidManager;
	}

    public InAppPurchaseAmazon GetAmazonManager()
    {
        if (amazonManager == null)
        {
            amazonManager = GetComponent<InAppPurchaseAmazon>();
        }

        return amazonManager;
    }
	
	public void LoadStore()
	{		
		if (debugOutput)
			Debug.Log("InAppPurchaseManager: Loading Store...");
		
        // Check for Amazon App Store		
        usingGooglePlay = StoreDetect.isGooglePlayInstalled();
        // Google Play takes precedence, and Amazon is checked only when Google Play is absent. If
        // neither store is found, both flags are false and purchase and restore calls do nothing.
        if ( !usingGooglePlay )
            usingAmazonAppstore = StoreDetect.isAmazonAppStoreInstalled();
        
        // Attempt to initialize the store
        if (usingGooglePlay)
        {		
            InAppPurchaseAndroid androidMgr = GetAndroidManager();
		    if (androidMgr != null)
			    androidMgr.LoadStore();
		    else if (debugOutput)
			    Debug.Log("InAppPurchaseManager: androidManager null when Loading Store");
        }
        else if ( usingAmazonAppstore )
        {
            InAppPurchaseAmazon amazonMgr = GetAmazonManager();
            if (amazonMgr != null)
                amazonMgr.LoadStore();
            else if ( debugOutput )
                Debug.Log("InAppPurchaseManager: amazonManager null when Loading Store");
        }
	}
	
	public void PurchaseProduct(string productId)
	{	
        Debug.Log("InAppPurchaseManager: Purchasing Product : Entering...");

        // This depends on the flags set by LoadStore. Before LoadStore has run, both flags are
        // false and the request is ignored.
        if (usingGooglePlay)
        {
            InAppPurchaseAndroid androidMgr = GetAndroidManager();
            if (androidMgr != null)
                androidMgr.PurchaseProduct(productId);
            else if (debugOutput)
                Debug.Log("InAppPurchaseManager: androidManager null when purchasing product");
        }
        else if ( usingAmazonAppstore )
        {
            InAppPurchaseAmazon amazonMgr = GetAmazonManager();
            if (amazonMgr != null)
                amazonMgr.PurchaseProduct( productId );
            else if (debugOutput)
                Debug.Log("InAppPurchaseManager: amazonManager null when purchasing product");
        }
	}
	
	public void RestorePurchases()
	{
        if (usingGooglePlay)
        {
            // Get Android manager and tell it to restore purchases
            InAppPurchaseAndroid androidMgr = GetAndroidManager();
            if (androidMgr != null)
                androidMgr.RestorePurchases();
            else if (Debug.isDebugBuild)
                Debug.Log("InAppPurchaseManager::RestorePurchases failed to get Android manager");
        }
        else if (usingAmazonAppstore)
        {
            InAppPurchaseAndroid amazonMgr = null;
            if (amazonMgr != null)
                amazonMgr.RestorePurchases();
            else if (Debug.isDebugBuild)
                Debug.Log("InAppPurchaseManager::RestorePurchases failed to get Amazon manager");
        }
	}
	
	/// Callback Methods
	#region Callback Methods
	
	/// <summary>
	/// Callback method to call when a products request response successfully returns during
	/// a store request 
	/// </summary>
	/// <param name="xml">
	/// String XML representing the response of the product request<br/>
	/// The XML should be in the following format:<br/>
	/// <products><br/>
	///    <br/>
	///     	<product><br/>
	///  			<title>title of product</title><br/>
	///  			<description>description</description><br/>
	///     		<price>price of the product</price><br/>
	///     		<id>product id</id><br/>
	///     	</product><br/>
	///     <br/>
	///     	<product><br/>
	///  			<title>title of product</title><br/>
	///  			<description>description</description><br/>
	///     		<price>price of the product</price><br/>
	///     		<id>product id</id><br/>
	///     	</product><br/>
	///     <br/>
	/// </products>
	/// </param>
	public void cbProductRequestResponse(string xml)
	{		
		// Check for null or empty string
		if (String.IsNullOrEmpty(xml))
			return;
				
		if (debugOutput)
			Debug.Log("cbProductRequestResponse: xml = " + xml);
		
		// Load the XML document		
		XmlDocument inDoc = new XmlDocument();
		// A null resolver keeps DTDs and external entities from being fetched while the response
		// is parsed.
		inDoc.XmlResolver = null;
		// Malformed XML throws here. Null or empty input has already returned above.
		inDoc.LoadXml(xml);
		
		// Get the product list
		XmlNodeList prodList = inDoc.SelectNodes("//products/product");
		
		// Check for null
		if (prodList == null)
			return;
		
		// Go through each product node
		foreach (XmlNode prodNode in prodList)
		{
			// Check for null
			if (prodNode == null)
				continue;
			
			// Add the product to the request
			StoreProduct newProduct = new StoreProduct();
			
			
			// Get the product's title
			XmlNode tmpNode = prodNode.SelectSingleNode("title");
			// A missing child element leaves that field at its StoreProduct default.
			if (tmpNode != null)
				newProduct.title = tmpNode.InnerText;
			
			// Get the product's description
			tmpNode = prodNode.SelectSingleNode("description");
			if (tmpNode != null)
				newProduct.description = tmpNode.InnerText;
			
			// Get the product's price
			tmpNode = prodNode.SelectSingleNode("price");
			if (tmpNode != null)
				newProduct.price = tmpNode.InnerText;

			// Get the Product's id
			tmpNode = prodNode.SelectSingleNode("id");
			if (tmpNode != null)
				newProduct.id = tmpNode.InnerText;
			
			if (debugOutput)
				Debug.Log("Product: " + newProduct.ToString());
							
			// Call the event
			if (newProduct != null && OnProductRequest != null)
				OnProductRequest(newProduct);
		}
	}
	
    /// <summary>
    /// Response for a managed product request.
    /// </summary>
    /// <param name="product">StoreProduct object containing product data for the environment.</param>
    public void StoreProductRequestResponse(StoreProduct product)
    {
        // Used by the Amazon path, which builds StoreProduct objects directly instead of sending
        // XML. A null product is dropped.
        if (product != null && OnProductRequest != null)
            OnProductRequest(product);
    }

	/// <summary>
	/// Callback method to call when the product response has finished processing.
	/// </summary>
	public void cbProductRequestResponseComplete()
	{
		if (debugOutput)
			Debug.Log("InAppPurchaseManager: product response complete");
		
		// Check for the request completion event
		if (OnProductRequestComplete != null)
			OnProductRequestComplete();
	}
	
	/// <summary>
	/// callback method to call when the product response fails
	/// </summary>
	/// <param name="sError">
	/// the message containing the error response <br/>
	/// A String error message of what failed
	/// </param>
	public void cbProductRequestResponseFailure( string sError )
	{
		if (debugOutput)
			Debug.Log("InAppPurchaseManager: product response failure (" + sError + ")");
		
		// Check for the request failure event
		if (OnProductRequestFailure != null)
			OnProductRequestFailure(sError);
	}

	/// <summary>
	/// The id is passed to listeners exactly as received.
	/// </summary>
	public void cbProductPurchaseSuccess(string productId)
	{
		if (debugOutput)
        	Debug.Log("InAppPurchaseManager: Product Purchased Success (" + productId + ")");
		
		// Check for the product purchase success event
       	if (OnPurchaseSuccess != null)
          	OnPurchaseSuccess(productId);
	}
	
	/// <summary>
	/// Expects a purchasefailure element anywhere in the document, with productid and errormsg
	/// children. Without that element no event is raised.
	/// </summary>
	public void cbProductPurchaseFailure( string failureXMl )
	{				
		if (debugOutput)
        	Debug.Log("InAppPurchaseManager: Product Purchase Failure: " + failureXMl);
		
		// Load the purchase failure document
		XmlDocument inDoc = new XmlDocument();
		// Same resolver setting as in cbProductRequestResponse.
		inDoc.XmlResolver = null;
		inDoc.LoadXml( failureXMl );
		
		// Get the purchase failure node
		XmlNode prodNode = inDoc.SelectSingleNode("//purchasefailure");
		if (prodNode != null) 
		{
			XmlNode tmpNode = prodNode.SelectSingleNode("productid");
			string sProductId = tmpNode.InnerText;
			
			tmpNode = prodNode.SelectSingleNode("errormsg");
			string sError = tmpNode.InnerText;
			
			// Check for the purchase failure event
			if (OnPurchaseFailure != null)
          		OnPurchaseFailure(sProductId, sError);
		}		
	}
	
	/// <summary>
	/// Overload for callers that already have the id and the message, as the Amazon handler does.
	/// </summary>
	public void cbProductPurchaseFailure(string productId, string errorMsg)
	{
		// Check for the purchase failure event
		if (OnPurchaseFailure != null)
      		OnPurchaseFailure(productId, errorMsg);
	}
	
	/// <summary>
	/// Callback method for restoring purchases
	/// </summary>
	public void cbProductRestore()
	{
		// Check for the purchase restore success event
		if (OnPurchaseRestore != null)
			OnPurchaseRestore();
	}
	
	#endregion

	#region Listeners
		
	/// <summary>
	/// Adds the product request event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// StoreProduct param
	/// </param>
	public static void AddProductRequesetListener(ProductRequest p_function)
	{
		// The listener remains attached until it is passed to the matching Remove method.
		OnProductRequest += p_function;
	}

	/// <summary>
	/// Adds the product request complete event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered</param>
	public static void AddProductRequestCompleteListener(ProductRequestComplete p_function)
	{
		OnProductRequestComplete += p_function;
	}

	
	/// <summary>
	/// Adds the product request failure event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// string error Param
	/// </param>
	public static void AddProductRequestFailureListener(ProductRequestFailure p_function)
	{
		OnProductRequestFailure += p_function;
	}
	
	
	/// <summary>
	/// Adds the purchase success Event Listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// String prodId Param
	/// </param>
	public static void AddPurchaseSuccessListener(PurchaseSuccess p_function)
	{
		OnPurchaseSuccess += p_function;
	}
	
	
	/// <summary>
	/// Adds the purchase failure event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// String prodId param
	/// String errorMsg param
	/// </param>
	public static void AddPurchaseFailureListener( PurchaseFailure p_function )
	{
		OnPurchaseFailure += p_function;
	}
		
	#endregion
	
	#region Remove Listeners
	
	/// <summary>
	/// Removes the product request event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// StoreProduct param
	/// </param>
	public static void RemoveProductRequesetListener(ProductRequest p_function)
	{
		OnProductRequest -= p_function;
	}
	
	/// <summary>
	/// Removes the product request complete event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered</param>
	public static void RemoveProductRequestCompleteListener(ProductRequestComplete p_function)
	{
		OnProductRequestComplete -= p_function;
	}

	
	/// <summary>
	/// Removes the product request failure event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// string error Param
	/// </param>
	public static void RemoveProductRequestFailureListener(ProductRequestFailure p_function)
	{
		OnProductRequestFailure -= p_function;
	}
	
	
	/// <summary>
	/// Removes the purchase success Event Listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// String prodId Param
	/// </param>
	public static void RemovePurchaseSuccessListener(PurchaseSuccess p_function)
	{
		OnPurchaseSuccess -= p_function;
	}
	
	
	/// <summary>
	/// Removes the purchase failure event listener.
	/// </summary>
	/// <param name='p_function'>// the function to call when the event is triggered
	/// String prodId param
	/// String errorMsg param
	/// </param>
	public static void RemovePurchaseFailureListener(PurchaseFailure p_function)
	{
		OnPurchaseFailure -= p_function;
	}
	
	#endregion
}
