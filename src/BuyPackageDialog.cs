/*
 * Offers the next locked package. While active, it shows the price and level span of pack
 * maxPackage + 1. Closing plays an animation before the dialog goes away.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using TMPro;

public class BuyPackageDialog : MonoBehaviour {

	public TextMeshPro pack_price_text;
	public TextMeshPro pack_title_text;
	public GeneralButton exitButton;
	public Animator anim;
	
	// Use this for initialization
	void Start () {
		exitButton.onButtonHandler = HideDialog;
	}
	
	// Update is called once per frame
	void Update () {
		if (gameObject.activeSelf == true)
		{
			UpdatePackage();	
		}
	}

	void UpdatePackage()
	{
		pack_price_text.text = GameSetting.GetPackagePrice(GameSetting.maxPackage + 1).ToString();
		
		int curPack = GameSetting.maxPackage + 1;
		// Level span of that pack; e.g. pack 3 with 20 levels per pack reads "3 Pack (41-60)".
		int introLevel = (curPack - 1) * GameSetting.MAX_LEVELS_IN_PACKAGE + 1;
		int endLevel = (curPack) * GameSetting.MAX_LEVELS_IN_PACKAGE;
		pack_title_text.text = curPack.ToString() + " Pack (" + introLevel.ToString() + "-" + endLevel.ToString() + ")";
	}
	
	public void ShowDialog()
	{
		// Opens only when no other dialog holds the level-select lock, and then takes that lock.
		if (Singleton<GameManager>.Instance.isDisableLevelSelect == false)
		{
			Singleton<GameManager>.Instance.isDisableLevelSelect = true;
			gameObject.SetActive(true);
			Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
		}
	}
	
	public void HideDialog()
	{
		StartCoroutine(HideDialogCoroutine());
	}
    
	public IEnumerator HideDialogCoroutine()
	{
		anim.SetTrigger("CloseTrigger");
		// The one-second wait lets the CloseTrigger animation play before the object is
		// deactivated, the lock is released and the banner is hidden.
		yield return new WaitForSeconds(1.0f);
		
		gameObject.SetActive(false);
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		Singleton<AdManager>.Instance.HideBannerAds();
	}
}
