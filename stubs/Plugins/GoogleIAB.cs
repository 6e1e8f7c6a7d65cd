// Stand-in for the Google in-app billing plug-in: a store where nothing is bought.
using System;
using System.Collections.Generic;

public static class GoogleIAB
{
	public static void init(string publicKey)
	{
		UnityEngine.Debug.Log("GoogleIAB: init");
		// Billing is always reported supported, at once inside init.
		GoogleIABManager.RaiseBillingSupported();
	}

	public static void queryInventory(string[] skus)
	{
		UnityEngine.Debug.Log("GoogleIAB: queryInventory of " + string.Join(", ", skus) + ": 0 purchases");
		GoogleIABManager.RaiseQueryInventorySucceeded(new List<GooglePurchase>(), new List<GoogleSkuInfo>());
	}

	public static void purchaseProduct(string sku)
	{
		UnityEngine.Debug.Log("GoogleIAB: purchaseProduct " + sku + ": not bought");
		// Every purchase fails; none ever succeeds.
		GoogleIABManager.RaisePurchaseFailed("Purchase of " + sku + " failed: this store sells nothing");
	}
}

public static class GoogleIABManager
{
#pragma warning disable 0067 // never raised: nothing is bought and billing is always supported
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> billingNotSupportedEvent;
#pragma warning restore 0067
	public static event Action<string> purchaseFailedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action billingSupportedEvent;

	internal static void RaiseBillingSupported()
	{
		if (billingSupportedEvent != null)
		{
			billingSupportedEvent();
		}
	}

	internal static void RaiseQueryInventorySucceeded(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
	{
		if (queryInventorySucceededEvent != null)
		{
			queryInventorySucceededEvent(purchases, skus);
		}
	}

	internal static void RaisePurchaseFailed(string error)
	{
		if (purchaseFailedEvent != null)
		{
			purchaseFailedEvent(error);
		}
	}
}

public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased,
		Canceled,
		Refunded
	}

	public string productId;
	public GooglePurchaseState purchaseState;
}

public class GoogleSkuInfo
{
}
