/*
 * Fills a coin pack row's count and price labels from data, and on a buy tap parses those labels
 * back into numbers before asking the shared ShopItemManager to run its purchase.
 */
using UnityEngine;

public class CoinShopItemScript : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void SetCoinItemData(int coinCount, float price){
		
		UILabel coinLabel = transform.Find("03_CountLabel").GetComponent<UILabel>();
		if(coinLabel != null){
			coinLabel.text = coinCount.ToString();
		}
	
		UILabel priceLabel = transform.Find("04_Price/02_Value").GetComponent<UILabel>();
		if(priceLabel != null){
			priceLabel.text = "$" + price.ToString();
		}
	}
	
	public void BuyItem(){
		
		int coinCount = 0;
		UILabel coinLabel = transform.Find("03_CountLabel").GetComponent<UILabel>();
		if(coinLabel != null){
			coinCount = System.Convert.ToInt32(coinLabel.text);
		}
		
		float priceValue = 0f;
		UILabel priceLabel = transform.Find("04_Price/02_Value").GetComponent<UILabel>();
		if(priceLabel != null){
			// Remove(0, 1) drops the leading "$" that SetCoinItemData adds, so "$0.99" parses as
			// 0.99.
			string value = priceLabel.text.Remove(0, 1);
			priceValue = System.Convert.ToSingle(value);
		}
		
		
		Singleton<ShopItemManager>.Instance.OnItemPurchase();
	}
}
