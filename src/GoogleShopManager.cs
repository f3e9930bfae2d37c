/*
 * Connects the shared ShopItemManager to the Google in-app billing plugin. Initialize refills the
 * shared product list with fixed coin and diamond packs. PurchaseItem marks a purchase as started
 * and, for cash items, asks GoogleIAB to buy the selected item's id. Plugin events arrive through
 * GoogleIABAgent handlers that are added in Awake and removed in OnDisable. Success events look up
 * the item by sku and grant it, failure events report the failure, both kinds clear the
 * in-progress flag, and the remaining events are only logged.
 */
using UnityEngine;

public class GoogleShopManager : Singleton<GoogleShopManager> {
	
	/// <summary>
	/// Gates every Debug.Log in the event handlers; because it is true here, receipt fields and
	/// error texts are written to the log.
	/// </summary>
	private bool _debug = true;
	
	/// <summary>
	/// Runs in Awake, which happens once, so handlers removed by OnDisable are not added back if
	/// the object is enabled again.
	/// </summary>
	private void Awake ()
	{
		OnEnableListener ();
	}
	
	// Use this for initialization
	void Start () {

	}
	
	// Update is called once per frame
	void Update () {

	}
	
	public void Initialize()
	{
		// Clearing first keeps repeated Initialize calls from leaving duplicate entries in the
		// list.
		Singleton<ShopItemManager>.Instance.productList.Clear();
		ShopItem item = null;
		
		
		// Arguments are item type, price type, id (the sku matched in purchase callbacks), label
		// text, price and count; this pack costs 1 diamond and grants 300 coins.
		item = new ShopItem(ShopItem.ItemType.coin, ShopItem.PriceType.diamond, "pick_flower_coinpack_1", "x 300", 1, 300 );
		Singleton<ShopItemManager>.Instance.productList.Add(item);
		item = new ShopItem(ShopItem.ItemType.coin, ShopItem.PriceType.diamond, "pick_flower_coinpack_5", "x 1800", 5, 1800 );
		Singleton<ShopItemManager>.Instance.productList.Add(item);
		item = new ShopItem(ShopItem.ItemType.coin, ShopItem.PriceType.diamond, "pick_flower_coinpack_30", "x 10000", 30, 10000 );
		Singleton<ShopItemManager>.Instance.productList.Add(item);
		item = new ShopItem(ShopItem.ItemType.coin, ShopItem.PriceType.diamond, "pick_flower_coinpack_100", "x 50000", 100, 50000 );
		Singleton<ShopItemManager>.Instance.productList.Add(item);
		
		// Diamond packs are priced in cash; this one grants 50 diamonds for 0.99, and cash items
		// reach the billing call in PurchaseItem below.
		item = new ShopItem(ShopItem.ItemType.diamond, ShopItem.PriceType.cash, "pick_flower_diamondpack_1", "x 50", (float)0.99, 50 );
		Singleton<ShopItemManager>.Instance.productList.Add(item);
		item = new ShopItem(ShopItem.ItemType.diamond, ShopItem.PriceType.cash, "pick_flower_diamondpack_2", "x 120", (float)1.99, 120 );
		Singleton<ShopItemManager>.Instance.productList.Add(item);
		item = new ShopItem(ShopItem.ItemType.diamond, ShopItem.PriceType.cash, "pick_flower_diamondpack_3", "x 300", (float)4.99, 300 );
		Singleton<ShopItemManager>.Instance.productList.Add(item);
	}
	

	
	public void PurchaseItem()
	{
		// Skips the request when nothing is selected or a purchase is already in progress, so a
		// second tap before a callback arrives starts no second billing flow.
		if(Singleton<ShopItemManager>.Instance.selectedShopItem != null 
			&& !Singleton<ShopItemManager>.Instance.IsStartPurchase())
		{
			// The flag must be set before the callbacks arrive, because PurchaseItemByShopItem
			// grants nothing unless the flag is still set when OnPurchaseCompleted runs.
			Singleton<ShopItemManager>.Instance.StartPurchase();
			
			if(Singleton<ShopItemManager>.Instance.selectedShopItem.price_type == ShopItem.PriceType.cash){
				GoogleIAB.Instance().Purchase(Singleton<ShopItemManager>.Instance.selectedShopItem.id);
			}
		}
	}

	#region PHASE_HELPERS

	/// <summary>
	/// Each handler added here has a matching removal in OnDisable; a new event needs both lines,
	/// or the static event keeps calling into this object after it is disabled.
	/// </summary>
	private void OnEnableListener ()
	{
		
		GoogleIABAgent.OnBillingSupported += OnBillingSupported;
		GoogleIABAgent.OnSubscriptionSupported += OnSubscriptionSupported;
		GoogleIABAgent.OnItemDataReady += OnItemDataReady;
		GoogleIABAgent.OnItemDataFailed += OnItemDataFailed;
		GoogleIABAgent.OnOwnedItemReported += OnOwnedItemReported;
		
		GoogleIABAgent.OnPurchaseCompleted += OnPurchaseCompleted;
		GoogleIABAgent.OnPurchaseFailed += OnPurchaseFailed;
		GoogleIABAgent.OnPurchaseCancelled += OnPurchaseCancelled;
		
		GoogleIABAgent.OnItemAlreadyOwned += OnItemAlreadyOwned;
		GoogleIABAgent.OnPurchaseCancelledByGoogle += OnPurchaseCancelledByGoogle;
		
		GoogleIABAgent.OnItemConsumed += OnItemConsumed;
		GoogleIABAgent.OnItemFailedToConsume += OnItemFailedToConsume;
		
		GoogleIABAgent.OnReceiptPosted += OnReceiptPosted;
		GoogleIABAgent.OnFailedToPostReceipt += OnFailedToPostReceipt;
	}
	
	private void OnDisable ()
	{
		GoogleIABAgent.OnBillingSupported -= OnBillingSupported;
		GoogleIABAgent.OnSubscriptionSupported -= OnSubscriptionSupported;
		GoogleIABAgent.OnItemDataReady -= OnItemDataReady;
		GoogleIABAgent.OnItemDataFailed -= OnItemDataFailed;
		GoogleIABAgent.OnOwnedItemReported -= OnOwnedItemReported;
		
		GoogleIABAgent.OnPurchaseCompleted -= OnPurchaseCompleted;
		GoogleIABAgent.OnPurchaseFailed -= OnPurchaseFailed;
		GoogleIABAgent.OnPurchaseCancelled -= OnPurchaseCancelled;
		
		GoogleIABAgent.OnItemAlreadyOwned -= OnItemAlreadyOwned;
		GoogleIABAgent.OnPurchaseCancelledByGoogle -= OnPurchaseCancelledByGoogle;
		
		GoogleIABAgent.OnItemConsumed -= OnItemConsumed;
		GoogleIABAgent.OnItemFailedToConsume -= OnItemFailedToConsume;
		
		GoogleIABAgent.OnReceiptPosted -= OnReceiptPosted;
		GoogleIABAgent.OnFailedToPostReceipt -= OnFailedToPostReceipt;
	}
	
	
	/// <summary>
	/// Billing and subscription support results are only logged; nothing here blocks PurchaseItem
	/// when billing is unsupported.
	/// </summary>
	private void OnBillingSupported (bool supported, string response)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnBillingSupported: supported -> " + supported + ", response -> " + response);
		}
	}

	private void OnSubscriptionSupported (bool supported, string response)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnSubscriptionSupported: supported -> " + supported + ", response -> " + response);
		}
	}
	
	private void OnItemDataReady ()
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnItemDataReady() Fired.");
		}
	}

	private void OnItemDataFailed (string err)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnItemDataFailed Fired. Err -> " + err);
		}
	}

	private void OnOwnedItemReported (string sku)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnOwnedItemReported(" + sku + ") Fired.");
		}
	}

	private void OnPurchaseCompleted (GoogleIABReceipt receipt)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseCompleted Fired. { \n" +
				"  sku -> " + receipt.sku + ", \n" +
				"  purchaseTime -> " + receipt.purchaseTime + ", \n" +
				"  orderId -> " + receipt.orderId + ", \n" +
				"  purchaseState -> " + receipt.purchaseState + ", \n" +
				"  packageName -> " + receipt.packageName + ", \n" +
				"  developerPayload -> " + receipt.developerPayload + ", \n" +
				"  data -> " + receipt.data + "\n" +
				"}\n");
		}
		
		// The sku is matched against product ids from Initialize; an unknown sku grants nothing
		// but still clears the in-progress flag.
		ShopItem item = Singleton<ShopItemManager>.Instance.FindShopItem(receipt.sku);
		if(item != null){
			// Granting has to come before FinishPurchase, because PurchaseItemByShopItem returns
			// early once the flag is cleared.
			Singleton<ShopItemManager>.Instance.PurchaseItemByShopItem(item);
		}
		
		Singleton<ShopItemManager>.Instance.FinishPurchase();
	}
	
	/// <summary>
	/// A failure, a user cancel, a Google cancel and a failed consume all end the same way: the
	/// flag is cleared, then PurchaseFailed is called.
	/// </summary>
	private void OnPurchaseFailed (string sku, string err)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseFailed Fired. sku -> " + sku + ", err -> " + err);
		}
		
		Singleton<ShopItemManager>.Instance.FinishPurchase();
		Singleton<ShopItemManager>.Instance.PurchaseFailed();
	}
	
	private void OnPurchaseCancelled (string sku)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseCancelled Fired. sku -> " + sku);
		}

		Singleton<ShopItemManager>.Instance.FinishPurchase();
		Singleton<ShopItemManager>.Instance.PurchaseFailed();
	}
	
	/// <summary>
	/// An already-owned report is handled like a completed purchase: the item is looked up and
	/// granted if a purchase is in progress.
	/// </summary>
	private void OnItemAlreadyOwned (string sku)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnItemAlreadyOwned(" + sku + ") Fired.");
		}
		
		ShopItem item = Singleton<ShopItemManager>.Instance.FindShopItem(sku);
		if(item != null){
			Singleton<ShopItemManager>.Instance.PurchaseItemByShopItem(item);
		}
		
		Singleton<ShopItemManager>.Instance.FinishPurchase();
	}
	
	private void OnPurchaseCancelledByGoogle (string sku)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnPurchaseCancelledByGoogle: sku -> " + sku);
		}
		
		Singleton<ShopItemManager>.Instance.FinishPurchase();
		Singleton<ShopItemManager>.Instance.PurchaseFailed();
	}
	
	/// <summary>
	/// Consumption also grants the item; if a completed event for the same purchase already ran,
	/// its FinishPurchase cleared the flag, so this grant is skipped.
	/// </summary>
	private void OnItemConsumed (string sku)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnItemConsumed(" + sku + ") Fired.");
		}
		
		ShopItem item = Singleton<ShopItemManager>.Instance.FindShopItem(sku);
		if(item != null){
			Singleton<ShopItemManager>.Instance.PurchaseItemByShopItem(item);
		}
		
		Singleton<ShopItemManager>.Instance.FinishPurchase();
	}
	
	private void OnItemFailedToConsume (string sku)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnItemFailedToConsume(" + sku + ") Fired.");
		}
		
		Singleton<ShopItemManager>.Instance.FinishPurchase();
		Singleton<ShopItemManager>.Instance.PurchaseFailed();
	}
	
	/// <summary>
	/// Receipt posting results are only logged and do not change the purchase state.
	/// </summary>
	private void OnReceiptPosted (string response)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnReceiptPosted Fired. Server Response: " + response);
		}
	}
	
	private void OnFailedToPostReceipt (string err)
	{
		if (_debug) {
			Debug.Log (GetType ().ToString () + " - OnFailedToPostReceipt Fired. Err: " + err);
		}
	}

	#endregion
}
