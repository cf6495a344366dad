// Stand-in for the Google Play billing plug-in (GoogleIAB, GoogleIABManager, GooglePurchase,
// GoogleSkuInfo). It answers UNPAID: billing is reported supported, the inventory holds no
// purchases and no products, and every purchase ends in purchaseFailedEvent. No purchase ever
// completes. Answers come on the next frame, as the plug-in's callbacks do.
using System;
using System.Collections.Generic;
using UnityEngine;

public class GooglePurchase
{
	public string orderId;
	public string productId;
	public string originalJson;
	public string signature;
}

public class GoogleSkuInfo
{
	public string productId;
}

public static class GoogleIABManager
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string, int> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	internal static void BillingSupported() { if(billingSupportedEvent != null) billingSupportedEvent(); }

	internal static void InventoryQueried()
	{
		if(queryInventorySucceededEvent != null) queryInventorySucceededEvent(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	internal static void PurchaseFailed(string error) { if(purchaseFailedEvent != null) purchaseFailedEvent(error, -1); }

	internal static void ConsumeFailed(string error) { if(consumePurchaseFailedEvent != null) consumePurchaseFailedEvent(error); }
}

public static class GoogleIAB
{
	public const string Unpaid = "unpaid: this stand-in never completes a purchase";

	public static void init(string publicKey)
	{
		Engine.Post(GoogleIABManager.BillingSupported);
	}

	public static void queryInventory(string[] skus)
	{
		Engine.Post(GoogleIABManager.InventoryQueried);
	}

	public static void purchaseProduct(string sku, string developerPayload)
	{
		Debug.Log("[GoogleIAB] purchase of " + sku + " refused: " + Unpaid);
		Engine.Post(() => GoogleIABManager.PurchaseFailed(Unpaid));
	}

	// Nothing is ever owned, so there is nothing to consume.
	public static void consumeProduct(string sku)
	{
		Engine.Post(() => GoogleIABManager.ConsumeFailed("unpaid: " + sku + " is not owned"));
	}
}
