/*
 * Connects the Amazon in-app purchase plugin to the InAppPurchaseManager on the same GameObject.
 * Handlers are attached to AmazonIAPManager's static events by Start or by LoadStore, whichever
 * runs first, and detached in OnDestroy. The listenersInitialized flag keeps them from being
 * attached twice. LoadStore requests item data for amazonProductIDs. The results arrive in
 * itemDataRequestFinishedEvent, which turns each AmazonItem into a StoreProduct and hands it to
 * the manager. Purchase success and failure are forwarded the same way, and the remaining handlers
 * only log.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InAppPurchaseAmazon : MonoBehaviour
{
    /// <summary>
    /// These SKUs are what LoadStore sends in the item data request, so the product list comes from
    /// this inspector array.
    /// </summary>
    public string[] amazonProductIDs;

    /// <summary>
    /// The AmazonIAPManager events are static, so a second subscription would make every callback
    /// fire twice. This flag blocks that and tells OnDestroy whether there is anything to remove.
    /// </summary>
    private bool listenersInitialized = false;
    public bool debugOutput = true;

    /// <summary>
    /// The purchase-failed event gives only a reason, so the id of the latest request is kept here
    /// for the failure report. A newer PurchaseProduct call overwrites it, and a failure before any
    /// purchase reports an empty id.
    /// </summary>
    private string lastProductPurchased = string.Empty;

    void Start()
    {
        if (debugOutput)
            Debug.Log("InAppPurchaseAmazon: Start...");

        // LoadStore can also subscribe, so the flag check stops Start from adding a second set of
        // handlers.
        if (!listenersInitialized)
            initializeListeners();
    }

    void OnDestroy()
    {
        // The static events hold delegates that point at this instance, so they must be removed
        // before the component is destroyed.
        if (listenersInitialized)
            destoryListeners();
    }

    public void LoadStore()
    {
        if (debugOutput)
            Debug.Log("InAppPurchaseAmazon: Loading Store...");

        // LoadStore may be called before Start has run, so the handlers are attached here as well.
        if (!listenersInitialized)
            initializeListeners();

        String[] productIds = StoreManager.Instance.GetConsumableProductIds();

        // The request is asynchronous: its result comes back later through
        // itemDataRequestFinishedEvent or itemDataRequestFailedEvent.
        AmazonIAP.initiateItemDataRequest( amazonProductIDs );
    }

    public void PurchaseProduct(string productId)
    {
        if (debugOutput)
            Debug.Log("InAppPurchaseAmazon: Purchasing Product " + productId);

        // The id is stored before the request starts, so purchaseFailedEvent can name the product
        // even if the failure is reported right away.
        lastProductPurchased = productId;
        AmazonIAP.initiatePurchaseRequest(productId);
    }

    private void initializeListeners ()
    {
        // These are the main events, they will fire with the result of requests you have made

        AmazonIAPManager.itemDataRequestFailedEvent += itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent += itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent += purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent += purchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent += purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent += purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent += onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent += onGetUserIdResponseEvent;
        // The flag is set only after all eight subscriptions, and destoryListeners removes the
        // same eight.
        listenersInitialized = true;
    }

    private void destoryListeners()
    {
        AmazonIAPManager.itemDataRequestFailedEvent -= itemDataRequestFailedEvent;
        AmazonIAPManager.itemDataRequestFinishedEvent -= itemDataRequestFinishedEvent;
        AmazonIAPManager.purchaseFailedEvent -= purchaseFailedEvent;
        AmazonIAPManager.purchaseSuccessfulEvent -= purchaseSuccessfulEvent;
        AmazonIAPManager.purchaseUpdatesRequestFailedEvent -= purchaseUpdatesRequestFailedEvent;
        AmazonIAPManager.purchaseUpdatesRequestSuccessfulEvent -= purchaseUpdatesRequestSuccessfulEvent;
        AmazonIAPManager.onSdkAvailableEvent -= onSdkAvailableEvent;
        AmazonIAPManager.onGetUserIdResponseEvent -= onGetUserIdResponseEvent;

        listenersInitialized = false;
    }

    // Event Handler Functions
    #region Event Handler Functions

    private void itemDataRequestFailedEvent()
    {
        if (debugOutput)
            Debug.Log("InAppPurchaseAmazon: Item Request Failed");
    }

    private void itemDataRequestFinishedEvent(List<string> unavailableSkus, List<AmazonItem> availableItems)
    {
		// This log runs whether or not debugOutput is set.
		Debug.Log("***KLM*** itemDataRequestFinishedEvent. unavailable skus: " + unavailableSkus.Count + ", avaiable items: " + availableItems.Count);
		
        InAppPurchaseManager storeMgr = gameObject.GetComponent<InAppPurchaseManager>();
        // If no InAppPurchaseManager is on this GameObject, every returned item is dropped.
        if (storeMgr == null)
        {
            Debug.Log("InAppPurchaseAmazon: itemDataRequestFinishedEvent failed to find InAppPurchaseManager");
            return;
        }

        foreach (AmazonItem item in availableItems)
        {
            StoreProduct storeProduct = new StoreProduct();
            storeProduct.title = item.title;
            storeProduct.description = item.description;
            storeProduct.price = item.price;
            storeProduct.id = item.sku;

            // Only a leading dollar sign is removed, so "$0.99" becomes "0.99". Prices in other
            // currencies keep their symbol.
            if (storeProduct.price.StartsWith("$"))
            {
                storeProduct.price = storeProduct.price.Substring(1);
            }

            if (debugOutput)
                Debug.Log("Amazon Product Found: " + storeProduct.ToString());

            // Each product goes to the manager on its own, and the manager raises OnProductRequest
            // once per item.
            storeMgr.StoreProductRequestResponse(storeProduct);
        }
    }

    private void purchaseFailedEvent(string reason)
    {
        if (debugOutput)
            Debug.Log(String.Format("Amazon Purchase Failed ({0}): {1}", lastProductPurchased, reason));

        InAppPurchaseManager storeMgr = gameObject.GetComponent<InAppPurchaseManager>();
        // This calls the two-argument overload, which raises OnPurchaseFailure with the remembered
        // id and does not parse XML.
        if (storeMgr != null)
            storeMgr.cbProductPurchaseFailure(lastProductPurchased, reason);
    }

    private void purchaseSuccessfulEvent(AmazonReceipt receipt)
    {
        if (debugOutput)
            Debug.Log(String.Format("Amazon Purchase Success ({0})", receipt.sku));

        InAppPurchaseManager storeMgr = gameObject.GetComponent<InAppPurchaseManager>();
        // Success reports the SKU from the receipt, not lastProductPurchased.
        if (storeMgr != null)
            storeMgr.cbProductPurchaseSuccess(receipt.sku);
    }

    private void purchaseUpdatesRequestFailedEvent()
    {
        if (debugOutput)
            Debug.Log(String.Format("Amazon: purchaseUpdatesRequestFailedEvent"));
    }

    private void purchaseUpdatesRequestSuccessfulEvent(List<string> revokedSkus, List<AmazonReceipt> receipts)
    {
        if (debugOutput)
            Debug.Log("Amazon: purchaseUpdatesRequestSuccessfulEvent: revoked skus: " + revokedSkus.Count);

        // Receipts are only written to the log here. Nothing is passed to the manager.
        foreach (AmazonReceipt receipt in receipts)
        {
            Debug.Log(receipt);
        }
    }

    private void onSdkAvailableEvent(bool isTestMode)
    {
        if (debugOutput)
            Debug.Log(String.Format("Amazon: onSdkAvailableEvent: (Test Mode: {0}) Not Handled...", isTestMode));
    }

    private void onGetUserIdResponseEvent(string userId)
    {
        if (debugOutput)
            Debug.Log(String.Format("Amazon: onGetUserIdResponseEvent: ({0}) Not Handled...", userId));
    }

    #endregion
}
