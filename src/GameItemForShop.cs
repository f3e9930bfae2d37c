/*
 * Binds one shop entry to its price and description labels and handles its buy button. Cash items
 * go straight to the shared ShopItemManager. Diamond-priced items are bought only when the
 * player's diamond balance covers the price, and a short coin effect then plays; otherwise the
 * view switches to another purchase dialog or hides the current one. SetShopItem must run before
 * OnBuyItem, which ignores taps while no item is set or the effect is still playing.
 */
using UnityEngine;
using System.Collections;

public class GameItemForShop : MonoBehaviour {

	

	public UILabel priceText;
	public UILabel descriptionText;
	public UIButton buyItemButton;
	public GameObject diamondObject;
	public GameObject buyEffectObj;

	private ShopItem inner_ShopItem;
	private PurchaseDialog thisDialog;
	private PurchaseDialog extraDialog;
	
	private bool isBuying = false;

	// Use this for initialization
	void Start () {
		
	
	}

	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetShopItem(ShopItem item, PurchaseDialog this_dialog, PurchaseDialog extra_dialog){
	
		inner_ShopItem = item;
		
		if(item == null){
			return;
		}
	
		if(item.price_type == ShopItem.PriceType.cash){
			// Cash prices show two decimals, so 0.99 becomes "$0.99"; diamond prices are cast to
			// whole numbers, so 300 becomes "x300".
			priceText.text = string.Format("${0:0.00}", inner_ShopItem.price);
		} else if(item.price_type == ShopItem.PriceType.diamond){
			priceText.text = string.Format("x{0:0}", (int)inner_ShopItem.price);
		}
		
		descriptionText.text = inner_ShopItem.description;
		
		
		thisDialog = this_dialog;
		extraDialog = extra_dialog;
	}

	public void OnBuyItem(){

		if(inner_ShopItem != null && !isBuying)
		{
			if(inner_ShopItem.price_type == ShopItem.PriceType.cash){
				
				Singleton<ShopItemManager>.Instance.selectedShopItem = inner_ShopItem;
				Singleton<ShopItemManager>.Instance.OnItemPurchase();
				
			} else if(inner_ShopItem.price_type == ShopItem.PriceType.diamond){
				
				if(GameSetting.diamond >= (int)inner_ShopItem.price){
					Singleton<ShopItemManager>.Instance.selectedShopItem = inner_ShopItem;
					Singleton<ShopItemManager>.Instance.OnItemPurchase();
				
					StartCoroutine(BuyingCoin(inner_ShopItem.count));
				} else {
					
					StartCoroutine(ChangeDialog());
				}
			}
		}
	}
	
	
	IEnumerator ChangeDialog()
	{
		// With a fallback dialog set, that dialog is shown and this one is deactivated at once;
		// without one, this dialog runs its own hide coroutine to completion.
		if(extraDialog != null){
			extraDialog.ShowDialog();
			
			if(thisDialog != null){
				thisDialog.gameObject.SetActive(false);
			}
		}else{
			if(thisDialog != null){
				yield return StartCoroutine(thisDialog.HideDialogCoroutine());
			}
		}
		
		yield return null;
	}
	
	IEnumerator BuyingCoin(int count){
		
		isBuying = true;
		
		if(buyEffectObj != null){
			buyEffectObj.SetActive(true);
				
			yield return null;	

			buyEffectObj.GetComponent<BuyEffect>().UpdateCoinValue(count);
			yield return new WaitForSeconds(1f);
			
			isBuying = false;
			
			buyEffectObj.SetActive(false);
		}
	
		yield return null;
	}
}
