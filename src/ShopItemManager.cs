/*
 * Defines shop products and the singleton that coordinates buying them. OnItemPurchase splits by
 * price type: diamond-priced items are granted at once, while cash items go to GoogleShopManager,
 * whose callbacks grant them later. A lock-guarded isStartPurchase flag marks a purchase in
 * progress. PurchaseItemByShopItem grants only while that flag is set: it adds count to coins or
 * diamonds, deducts diamond prices, sets removedAds for cash purchases, then saves the profile
 * and, if the player is logged in to Facebook, syncs the inventory.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopItem {
	public enum ItemType{
		none 		= 0,
		coin 		= 1,
		diamond		= 2,
		all			= 3,
	}

	public enum PriceType{
		cash			= 0,
		diamond			= 1
	}

	public ItemType item_type;
	public PriceType price_type;
	public string id;
	public float price;
	public string description;
	public int count;
	

	public ShopItem(ItemType type, PriceType priceType, string id, string description, float price, int count) {
		this.item_type = type;
		this.id = id;
		this.description = description;
		this.price = price;
		this.count = count;
		this.price_type = priceType;
	}
}

public class ShopItemManager : Singleton<ShopItemManager> {
	#region MEMBER
	
	public static string prevScene = "LevelSelect";
	
	public ShopItem selectedShopItem;
	/// <summary>
	/// Filled by GoogleShopManager.Initialize; FindShopItem returns the first entry whose id equals
	/// the sku, or null if none does.
	/// </summary>
	public List<ShopItem> productList = new List<ShopItem>();
	
	public bool isStartPurchase = false;
	public bool isLockScreen = false;
	
	#endregion MEMBER
	
	// Use this for initialization
	public void Start() {
	}

	public void Initialize(){
		Singleton<GoogleShopManager>.Instance.Initialize();
	}
	
	public void OnItemPurchase()
	{
		if(selectedShopItem != null 
			&& (selectedShopItem.price_type == ShopItem.PriceType.diamond))
		{
			
			 // Start, grant and finish run back to back, because PurchaseItemByShopItem grants
			 // nothing unless the flag is set.
			 Singleton<ShopItemManager>.Instance.StartPurchase();
			
			Singleton<ShopItemManager>.Instance.PurchaseItemByShopItem(Singleton<ShopItemManager>.Instance.selectedShopItem);
			Singleton<ShopItemManager>.Instance.FinishPurchase();

		} else if(selectedShopItem != null 
			&& (selectedShopItem.price_type == ShopItem.PriceType.cash))
		{
			Singleton<GoogleShopManager>.Instance.PurchaseItem();
		}
	}
	
	public void OnRestorePurchase()
	{
	
	}
	
	public void StartPurchase()
	{
		lock(this){
			isStartPurchase = true;
		}
	}
	
	public void FinishPurchase()
	{
		lock(this){
			// Clearing a flag that is already clear does nothing, so several callbacks can each
			// call FinishPurchase.
			if(isStartPurchase){
				isStartPurchase = false;
			}
		}
	}
	
	public void RestorePurchasedItems()
	{
		
	}
	
	public bool IsStartPurchase()
	{
		bool isStart = false;
		lock(this){
			isStart = isStartPurchase;
		}
		return isStart;
	}
	
	public ShopItem FindShopItem(string id){
	
		foreach(ShopItem item in productList){
			if(item.id.Equals(id)){
				return item;
			}
		}
		
		return null;
	}
	
	public void PurchaseItemByShopItem(ShopItem item)
	{
		if(!IsStartPurchase()){
			return;
		}
		
		if(item == null){
			return;
		}

		
		if(item.item_type == ShopItem.ItemType.coin){
			
			GameSetting.coin += item.count;
			
		} else if(item.item_type == ShopItem.ItemType.diamond){
			
			GameSetting.diamond += item.count;
		}
		
		if(item.price_type == ShopItem.PriceType.diamond){
			// For example, the 300-coin pack adds 300 coins and, with a price of 1, removes 1
			// diamond.
			GameSetting.diamond -= (int)item.price;
			
		} else if(item.price_type == ShopItem.PriceType.cash){
			
			GameSetting.removedAds = 1;
		}
		
		Singleton<GameManager>.Instance.UpdateProfileData();
		
		if(Singleton<FacebookManager>.Instance.IsLoggedIn()){
			StartCoroutine(Singleton<FacebookManager>.Instance.UpdateInventoryData());
		}
	
	}
	
	public void PurchaseFailed()
	{
		
	}
}
