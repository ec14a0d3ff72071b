/*
 * Loads the store catalogue from a bundled XML text asset into four product groups. It matches
 * those groups to product data reported by InAppPurchaseManager and passes purchase results to a
 * GameObject through SendMessage. The first instance to start becomes the static Instance, builds
 * the lists, registers five event listeners and asks the purchase manager to load the store;
 * OnDestroy removes the listeners. The lists must exist before product data arrives, because every
 * callback looks items up by Id in the master list. One receiver field serves both store-load
 * notifications and purchases, so whichever call set it last gets the next callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class StoreManager : MonoBehaviour
{
    // Singleton!!
    private static StoreManager m_instance;
    private InAppPurchaseManager m_purchaseManager;

    // Store Data
    private List<StoreItemDetails>    m_masterList;
	private StoreItemDetails[]		  m_tokens;
	private StoreItemPersistant[]	  m_figures;
    private StoreItemPersistant[]     m_maps;
    private StoreItemPersistant[]     m_villains;

    // Callbacks
    private GameObject m_receiver;
    private string m_sSuccessCallback;
    private string m_sFailCallback;

    private TextAsset m_storeContents;

    private static DateTime m_lastUpdate;
    private bool m_bStoreLoaded = false;

    /// <summary>
    /// Realtime second before which Purchase ignores calls; it starts at zero, so the first
    /// purchase is allowed.
    /// </summary>
    private float m_fNextBuyTime;

    void Start()
    {
        // A second StoreManager returns here without registering listeners, leaving the first one
        // as Instance.
        if (m_instance != null)
        {
            return;
        }
        m_instance = this;
        Localizer.LoadStrings("inventory", "strings");
        // Built before UpdateStore so that OnProductRequest has items to attach products to.
        ConstructStoreList();

        // Use this to update the data on start
        InAppPurchaseManager.AddProductRequesetListener(OnProductRequest);
        InAppPurchaseManager.AddPurchaseSuccessListener(OnPurchaseSuccess);
        InAppPurchaseManager.AddPurchaseFailureListener(OnPurchaseFailure);
        InAppPurchaseManager.AddProductRequestCompleteListener(OnProductRequestComplete);
        InAppPurchaseManager.AddProductRequestFailureListener(OnProductRequestFail);
        UpdateStore();
    }

    void OnDestroy()
    {
        InAppPurchaseManager.RemoveProductRequesetListener(OnProductRequest);
        InAppPurchaseManager.RemovePurchaseSuccessListener(OnPurchaseSuccess);
        InAppPurchaseManager.RemovePurchaseFailureListener(OnPurchaseFailure);
        InAppPurchaseManager.RemoveProductRequestCompleteListener(OnProductRequestComplete);
        InAppPurchaseManager.RemoveProductRequestFailureListener(OnProductRequestFail);

        if (m_instance == this)
        {
            m_instance = null;
        }
    }

    private string GetFinancialIdFromUniverseId()
    {
        // Gives the substring an item Id must contain to be kept by PopulateStoreSection: "01" for
        // MARVEL, "02" for any other property.
        switch (Utils.CurrentProperty)
        {
            case FigureInfo.UniverseType.MARVEL:
                return "01";
            default:
                return "02";
        }
    }

    private void ConstructStoreList()
    {
        m_tokens = PopulateStoreSection<StoreItemDetails>("data>0>tokens>0>item", false);

        if (Debug.isDebugBuild) Debug.Log("StoreManager >> Begin Construct Figures");
        m_figures = PopulateStoreSection<StoreItemPersistant>("data>0>figures>0>item", false);
        if (Debug.isDebugBuild) Debug.Log("StoreManager >> End Construct Figures");

        

        // Maps pass true, so every map is kept whatever its Id; the other sections are filtered by
        // the property code.
        m_maps = PopulateStoreSection<StoreItemPersistant>("data>0>maps>0>item", true);
        m_villains = PopulateStoreSection<StoreItemPersistant>("data>0>villains>0>item", false); 

        m_masterList = new List<StoreItemDetails>();
        m_masterList.AddRange(m_tokens);
        m_masterList.AddRange(m_figures);
        m_masterList.AddRange(m_maps);
        m_masterList.AddRange(m_villains);
    }

    /// <summary>
    /// Parses the cached asset again on each call and returns the items under sPath, in file order,
    /// whose Id contains the property code, or all of them when bIgnorePrefix is true; a missing
    /// path gives an empty array. A first pass reads every node and counts matches, and a second
    /// pass copies the matches into an array of exactly that size. Example: five figure nodes,
    /// three of whose Ids contain "01" under MARVEL, give a three-item array.
    /// </summary>
    private T[] PopulateStoreSection<T>(string sPath, bool bIgnorePrefix = false) where T : StoreItemDetails, new()
    {
        if (m_storeContents == null)
        {
            // Loaded once and kept for the later sections and for LoadNewProperty.
            m_storeContents = Resources.Load("Strings/store_contents", typeof(TextAsset)) as TextAsset;
        }

        XMLParser parser = new XMLParser();
        XMLNode rootNode = parser.Parse(m_storeContents.text);

        XMLNodeList xmlProducts = rootNode.GetNodeList(sPath);
        if (xmlProducts == null) { return new T[0]; }

        T[] pc = new T[xmlProducts.Count];
        int validCount = 0;

        // identify the prefix
        string identifier = BundleInfo.Identifier();
        if (identifier.EndsWith("elite"))
        {
            identifier = "com.quanezo.torderio.elite";
        }

        identifier = GetFinancialIdFromUniverseId(); 


        if (Debug.isDebugBuild) Debug.Log("StoreManager >> Prefix: " + identifier);
        


        for (int i = 0; i < xmlProducts.Count; i++)
		{
			pc[i] = new T();
			pc[i].ReadXML(xmlProducts[i]);

            if (Debug.isDebugBuild) Debug.Log("StoreManager >>    Item: " + pc[i].Id);

            if (bIgnorePrefix || pc[i].Id.Contains(identifier))
            {
                ++validCount;
            }
		}//End of for statement
        if (Debug.isDebugBuild) Debug.Log("StoreManager >> Valid count: " + validCount);
		
		
	  	T[] prods = new T[validCount]; 
        int newIndex = 0;
        
        // Uses the same test as the counting loop, so prods is filled exactly; the break ends the
        // scan once the last slot is written.
        for (int i = 0; i < xmlProducts.Count; i++)
        {
            if (bIgnorePrefix || pc[i].Id.Contains(identifier))
            {
                prods[newIndex++] = pc[i];
                if (newIndex >= validCount)
                {
                    break;
                }
            }
        }

        return prods;
	}

    /// <summary>
    /// Stores the listener to be told through SendMessage when product loading completes or fails,
    /// then asks the scene's InAppPurchaseManager object to load the store and records the time.
    /// With no such object, the listener is dropped and nothing is requested.
    /// </summary>
    public void UpdateStore(GameObject listener = null)
    {
        if (Debug.isDebugBuild) Debug.Log("StoreManager >> UpdateStore >> " + listener);
        m_receiver = listener;
        GameObject imoObj = GameObject.Find("InAppPurchaseManager");
        if (imoObj)
        {
            m_purchaseManager = imoObj.GetComponent<InAppPurchaseManager>();
            m_purchaseManager.LoadStore();
            m_lastUpdate = DateTime.Now;
        }
        else
        {
            m_receiver = null;
        }        
    }

    void OnProductRequest(StoreProduct product)
    {
        // Attaches the reported product data to the first item with the same Id; a product with no
        // matching item is ignored.
        if (product == null || m_masterList == null) { return; }

        foreach (StoreItemDetails item in m_masterList)
        {
            if (item == null) { continue; }
            if (item.Id == product.id)
            {
                item.Product = product;
				break;
            }
        }
    }

    void OnProductRequestComplete()
    {
        if (Debug.isDebugBuild) Debug.Log("StoreManager >> OnProductRequestComplete >> " + m_receiver);
        m_bStoreLoaded = true;
        if (m_receiver != null)
        {
            m_receiver.SendMessage("OnProductRequestComplete", SendMessageOptions.DontRequireReceiver);
            // Cleared so the receiver hears about one load only.
            m_receiver = null;
        }
    }

    void OnProductRequestFail(string sErrorMsg)
    {
        m_bStoreLoaded = false;
        if (m_receiver != null)
        {
            m_receiver.SendMessage("OnProductRequestFail", SendMessageOptions.DontRequireReceiver);
            m_receiver = null;
        }
    }

    void OnPurchaseSuccess(string productId)
    {
        if (Debug.isDebugBuild) Debug.Log("OnPurchaseSuccess: " + productId);
        if (m_masterList == null) { return; }

        foreach (StoreItemDetails item in m_masterList)
        {
            if (item == null) { continue; }
            if (item.Id == productId)
            {
                // When Purchase supplied a receiver and a callback name, the matching item is sent
                // to it and the receiver handles it. Otherwise persistent items mark themselves
                // bought here, and token packs get no handling.
                if (m_receiver != null && m_sSuccessCallback != null)
                {
                    m_receiver.SendMessage(m_sSuccessCallback, item, SendMessageOptions.DontRequireReceiver);
                }
                else
                {
                    if (item is StoreItemPersistant)
                    {
                        ((StoreItemPersistant)item).Bought();
                    }
                }
                break;
            }
        }
    }

    void OnPurchaseFailure(string productId, string errorMsg)
    {
        // Logged in every build, unlike the debug-only logs elsewhere.
        Debug.Log("OnPurchaseFailure: " + productId + " (" + errorMsg + ")");
        foreach (StoreItemDetails item in m_masterList)
        {
            if (item == null) { continue; }
            if (item.Id == productId)
            {
                // The receiver gets the error message rather than the item; with no receiver,
                // nothing else happens.
                if (m_receiver != null && m_sFailCallback != null)
                {
                    m_receiver.SendMessage(m_sFailCallback, errorMsg, SendMessageOptions.DontRequireReceiver);
                }
                break;
            }
        }
    }

    public static StoreManager Instance
    {
        get { return m_instance; }
    }

    /// <summary>
    /// Drops calls made within two realtime seconds of the previous one, without any callback to
    /// the receiver. Example: a purchase at 10.0 s sets the next allowed time to 12.0 s, so a call
    /// at 11.5 s returns at once. The receiver and callback names stay set after the result arrives
    /// until another call replaces or clears them.
    /// </summary>
    public void Purchase(string sProductId, GameObject receiver, string sSuccess, string sFailure)
    {
        if (Time.realtimeSinceStartup < m_fNextBuyTime)
        {
            return;
        }
        m_receiver = receiver;
        m_sSuccessCallback = sSuccess;
        m_sFailCallback = sFailure;
        m_purchaseManager.PurchaseProduct(sProductId);
        // Real time is used so that paused or scaled game time does not change the delay.
        m_fNextBuyTime = Time.realtimeSinceStartup + 2.0f;

    }

    /// <summary>
    /// Uses the same test as the guard in Purchase, so true means the delay would not drop the next
    /// Purchase call.
    /// </summary>
    public bool CanBuy()
    {
        return Time.realtimeSinceStartup >= m_fNextBuyTime;
    }

    public void ClearListener()
    {
        m_receiver = null;
    }

	/// <summary>
	/// These getters return the store's own arrays, so changes to their elements are seen by the
	/// store.
	/// </summary>
	public StoreItemDetails[] GetTokenPacks()
	{
		return m_tokens;
	}
	
	public StoreItemPersistant[] GetFigures()
	{
		return m_figures;
	}

    public StoreItemPersistant[] GetMaps()
    {
        return m_maps;
    }

    public StoreItemPersistant[] GetVillains()
    {
        return m_villains;
    }


    /// <summary>
    /// Returns the first item with the given Id in master list order, or null when none matches.
    /// </summary>
    public StoreItemDetails GetStoreItem(string sId)
    {
        foreach (StoreItemDetails item in m_masterList)
        {
            if (item == null) { continue; }
            if (item.Id == sId)
            {
                return item;
            }
        }
        return null;
    }

    /// <summary>
    /// Delivers the item or message to the receiver in the same form as a real purchase result,
    /// without going through the purchase manager.
    /// </summary>
    public void SimulateSuccess(StoreItemDetails item, GameObject receiver, string sCallback)
    {
        receiver.SendMessage(sCallback, item, SendMessageOptions.DontRequireReceiver);
    }

    public void SimulateFailure(string sMessage, GameObject receiver, string sCallback)
    {
        receiver.SendMessage(sCallback, sMessage, SendMessageOptions.DontRequireReceiver);
    }

    public int NumberOfConsumableProductIds()
    {
        return m_tokens.Length;
    }

    public string[] GetConsumableProductIds()
    {
        int count = NumberOfConsumableProductIds();
        string[] ids = new string[count];
        for (int i = 0; i < count; i++)
        {
            ids[i] = m_tokens[i].Id;
        }
        return ids;
    }

    /// <summary>
    /// Counts figures, maps and villains; token packs are counted separately as consumables.
    /// </summary>
    public int NumberOfNonConsumableProductIds()
    {
        return m_figures.Length + m_maps.Length + m_villains.Length;
    }

    /// <summary>
    /// Ids come out with figures first, then maps, then villains.
    /// </summary>
    public string[] GetNonConsumableProductIds()
    {      
        string[] ids = new string[NumberOfNonConsumableProductIds()];
        int newIndex = 0;
        for (int i = 0; i < m_figures.Length; i++)
        {
            ids[newIndex++] = m_figures[i].Id;
        }
        for (int i = 0; i < m_maps.Length; i++)
        {
            ids[newIndex++] = m_maps[i].Id;
        }
        for (int i = 0; i < m_villains.Length; i++)
        {
            ids[newIndex++] = m_villains[i].Id;
        }
        return ids;
    }

    /// <summary>
    /// Token Ids come first, then the same order as GetNonConsumableProductIds.
    /// </summary>
    public string[] GetAllProductIds()
    {
        int size = NumberOfConsumableProductIds() + NumberOfNonConsumableProductIds();
        string[] ids = new string[size];

        int newIndex = 0;
        for (int i = 0; i < m_tokens.Length; i++)
        {
            ids[newIndex++] = m_tokens[i].Id;
        }
        for (int i = 0; i < m_figures.Length; i++)
        {
            ids[newIndex++] = m_figures[i].Id;
        }
        for (int i = 0; i < m_maps.Length; i++)
        {
            ids[newIndex++] = m_maps[i].Id;
        }
        for (int i = 0; i < m_villains.Length; i++)
        {
            ids[newIndex++] = m_villains[i].Id;
        }
        return ids;
    }

    /// <summary>
    /// Rebuilds every section with the current property's code and reloads the store data. The
    /// rebuilt items get product data again through OnProductRequest. Any pending listener is
    /// dropped, because UpdateStore is called without one.
    /// </summary>
    public static void LoadNewProperty()
    {
        if (m_instance == null)
        {
            return;
        }
        m_instance.ConstructStoreList();
        m_instance.UpdateStore();
    }

    
}
