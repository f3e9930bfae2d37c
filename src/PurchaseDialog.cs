/*
 * Shows and hides a shop dialog whose grid holds one row per product of a single type. ShowDialog
 * blocks level selection, activates the dialog, shows a bottom banner ad and starts a coroutine
 * that rebuilds the grid from ShopItemManager's product list; HideDialog undoes the flag, the ad
 * and the activation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PurchaseDialog : MonoBehaviour {

    public UIGrid     parentGrid;
    /// <summary>
    /// Only products whose item_type equals this get a row, and the same value picks the row
    /// prefab.
    /// </summary>
    public ShopItem.ItemType ItemType;
    public PurchaseDialog extraDialog;
    
	// Use this for initialization
	void Start () {
	    
	}
	
	// Update is called once per frame
	void Update () {
	
	}

    void Init() {
        StartCoroutine(LoadShopItems());
    }

    IEnumerator LoadShopItems() {
        ShopItemManager.Instance.Initialize();
        foreach(Transform childObj in parentGrid.transform) {
                    Object.DestroyObject(childObj.gameObject);
                }
        for (int i=0; i<ShopItemManager.Instance.productList.Count;i++) {
            ShopItem shop_item = ShopItemManager.Instance.productList[i];
            if( ItemType == shop_item.item_type) {
                // Each item type needs its own prefab under Prefabs/Dialogs named shopitem_ plus
                // the enum name.
                GameObject itemElem = Instantiate(Resources.Load("Prefabs/Dialogs/shopitem_" + shop_item.item_type.ToString()),Vector3.zero,Quaternion.identity) as GameObject;
                itemElem.GetComponent<GameItemForShop>().SetShopItem(shop_item, this, extraDialog);
                itemElem.transform.parent = parentGrid.gameObject.transform;
                itemElem.transform.localScale = Vector3.one;
                itemElem.transform.localPosition = Vector3.zero;

            }
        }
        // Waiting a frame lets the destroyed old rows leave the grid before Reposition lays out
        // the new ones.
        yield return null;
        parentGrid.Reposition();
        yield return null;
    }


    public void ShowDialog() {
        GameManager.Instance.isDisableLevelSelect = true;
        gameObject.SetActive(true);
        AdManager.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
        // Init must follow SetActive(true), since Unity cannot start a coroutine on an inactive
        // object.
        Init();
    }

    
    public void HideDialog() {
        StartCoroutine(HideDialogCoroutine());
    }
    public IEnumerator HideDialogCoroutine() {
        GameManager.Instance.isDisableLevelSelect = false;
        AdManager.Instance.HideBannerAds();
        gameObject.SetActive(false);
        yield return null;
    }
}
