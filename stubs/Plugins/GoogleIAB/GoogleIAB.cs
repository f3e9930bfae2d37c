// Stand-in for the Google Play in-app billing plug-in. No store is here, so no purchase is paid:
// Purchase answers that the purchase was cancelled. Only a test's own call to PayNextPurchase has
// the next purchase answered as paid; nothing in the game or the example calls it.
using System;

public class GoogleIAB
{
	private static readonly GoogleIAB instance = new GoogleIAB();
	private bool payNext;

	public static GoogleIAB Instance()
	{
		return instance;
	}

	/// <summary>For a test only: the next purchase is answered as paid, with its receipt.</summary>
	public void PayNextPurchase()
	{
		payNext = true;
	}

	public void Purchase(string sku)
	{
		if (!payNext)
		{
			GoogleIABAgent.PurchaseCancelled(sku);
			return;
		}
		payNext = false;
		GoogleIABAgent.PurchaseCompleted(new GoogleIABReceipt { sku = sku, purchaseTime = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() });
	}
}

public class GoogleIABReceipt
{
	public string sku;
	public long purchaseTime;
	public string orderId;
	public int purchaseState;
	public string packageName;
	public string developerPayload;
	public string data;
}

public static class GoogleIABAgent
{
	public static event Action<bool, string> OnBillingSupported;
	public static event Action<bool, string> OnSubscriptionSupported;
	public static event Action OnItemDataReady;
	public static event Action<string> OnItemDataFailed;
	public static event Action<string> OnOwnedItemReported;
	public static event Action<GoogleIABReceipt> OnPurchaseCompleted;
	public static event Action<string, string> OnPurchaseFailed;
	public static event Action<string> OnPurchaseCancelled;
	public static event Action<string> OnItemAlreadyOwned;
	public static event Action<string> OnPurchaseCancelledByGoogle;
	public static event Action<string> OnItemConsumed;
	public static event Action<string> OnItemFailedToConsume;
	public static event Action<string> OnReceiptPosted;
	public static event Action<string> OnFailedToPostReceipt;

	internal static void PurchaseCancelled(string sku)
	{
		if (OnPurchaseCancelled != null) OnPurchaseCancelled(sku);
	}

	internal static void PurchaseCompleted(GoogleIABReceipt receipt)
	{
		if (OnPurchaseCompleted != null) OnPurchaseCompleted(receipt);
	}
}
