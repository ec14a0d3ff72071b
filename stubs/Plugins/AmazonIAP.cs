// Stand-in for the Prime31 Amazon In-App Purchasing plug-in (AmazonIAP, AmazonIAPManager, AmazonItem, AmazonReceipt), written for this build: no store, every request answers unpaid.
using System;
using System.Collections.Generic;

// The game uses these types without `using Prime31;`, so they live in the global namespace.
public static class AmazonIAP
{
	// Test hook, null by default: a test may answer a purchase with a receipt (null = failed).
	public static Func<string, AmazonReceipt> TestPurchaseResponder;

	public static void initiateItemDataRequest(string[] items)
	{
		AmazonIAPManager.RaiseItemDataRequestFailed();
	}

	public static void initiatePurchaseRequest(string sku)
	{
		AmazonReceipt receipt = TestPurchaseResponder != null ? TestPurchaseResponder(sku) : null;
		if (receipt != null)
			AmazonIAPManager.RaisePurchaseSuccessful(receipt);
		else
			AmazonIAPManager.RaisePurchaseFailed("Amazon Appstore is not available");
	}
}

public static class AmazonIAPManager
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent { add { } remove { } }
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent { add { } remove { } }
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent { add { } remove { } }
	public static event Action<bool> onSdkAvailableEvent { add { } remove { } }
	public static event Action<string> onGetUserIdResponseEvent { add { } remove { } }

	internal static void RaiseItemDataRequestFailed()
	{
		if (itemDataRequestFailedEvent != null) itemDataRequestFailedEvent();
	}

	internal static void RaisePurchaseFailed(string reason)
	{
		if (purchaseFailedEvent != null) purchaseFailedEvent(reason);
	}

	internal static void RaisePurchaseSuccessful(AmazonReceipt receipt)
	{
		if (purchaseSuccessfulEvent != null) purchaseSuccessfulEvent(receipt);
	}
}

public class AmazonItem
{
	public string sku;
	public string title;
	public string description;
	public string price;
}

public class AmazonReceipt
{
	public string sku;

	public override string ToString() { return "<AmazonReceipt> sku: " + sku; }
}

namespace Prime31
{
	// GameCenter.cs has `using Prime31;`, so the namespace must exist.
	public static class Prime31Namespace { }
}
