/*
 * Drives the heart shop dialog. Start wires the four buttons to their handlers, and while the
 * dialog is active Update redraws the price, heart count and refill state every frame from
 * GameSetting and GameManager. ShowDialog and HideDialog pair up to set and clear
 * GameManager.isDisableLevelSelect and to show and hide the bottom banner ad.
 */
using UnityEngine;
using DG.Tweening;
using TMPro;

public class BuyHeartDialog : MonoBehaviour {
	public TextMeshPro remainHeart;
	public TextMeshPro calcTime;
	public TextMeshPro heartPrice;
	public GeneralButton askFriendButton;
	public GeneralButton buyOneButton;
	public GeneralButton closeButton;
	public GeneralButton getFreeButton;
	
	public Animator HeartIconAnimator;
	public GameObject HeartEffectObject;
	
	// Use this for initialization
	void Start () {
		buyOneButton.onButtonHandler = OnBuyHeartButton;
		askFriendButton.onButtonHandler = OnAskFriendButton;
		closeButton.onButtonHandler = OnCloseHandler;
		getFreeButton.onButtonHandler = OnGetFreeHandler;
	}
	
	// Update is called once per frame
	void Update () {
		UpdateHeartDialog();
	}
	
	public void ShowDialog()
	{
		gameObject.SetActive(true);
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
	}
	
	public void HideDialog()
	{
		Singleton<AdManager>.Instance.HideBannerAds();
		gameObject.SetActive(false);
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
	
	void UpdateHeartDialog()
	{
		heartPrice.text = GameSetting.heart_price.ToString();

		// When hearts are full, the buy and ask buttons are disabled and the count is blanked, so
		// only the state text remains.
		if (Singleton<GameManager>.Instance.IsFullHeart())
		{
			askFriendButton.enabled = false;
			buyOneButton.enabled = false;
			remainHeart.text = string.Empty;
			calcTime.text = Singleton<GameManager>.Instance.GetCurrentHeartState();
		}
		else
		{
			askFriendButton.enabled = true;
			buyOneButton.enabled = true;
			
			remainHeart.text = GameSetting.heart.ToString();
			calcTime.text = Singleton<GameManager>.Instance.GetCurrentHeartState();
		}
		
		// check for FacebookLogin
		if (Singleton<FacebookManager>.Instance.IsLoggedIn() == false)
		{
			// This runs after the heart branch, so a missing Facebook login overrides that
			// branch's re-enabling of the ask button.
			askFriendButton.enabled = false;
		}
	}
	
	public void OnCloseHandler()
	{
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		HideDialog();
	}
	
	public void OnGetFreeHandler()
	{
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		// The free heart is offered only when an AdColony video is available; otherwise the tap
		// just plays the click and the dialog stays open.
		if (Singleton<AdManager>.Instance.IsGetAdColonyVideoAds())
		{
			Singleton<AdManager>.Instance.PlayVideo();
			HideDialog();
		}
		else
		{
		}
	}
	
	public void OnBuyHeartButton()
	{
		// A zero-length cross-fade restarts the heart icon animation at once.
		HeartIconAnimator.CrossFade("HeartIconAnim", 0.0f); // no crossfade
		
		GameObject effectObject = Instantiate(HeartEffectObject, Vector3.zero, Quaternion.identity) as GameObject;
		effectObject.transform.parent = HeartIconAnimator.transform;
		effectObject.transform.localPosition = Vector3.zero;
		effectObject.transform.localScale = Vector3.one;	
		
		// The icon animation and the effect object both play before LevelSelectManager handles the
		// purchase, and they don't depend on its result.
		LevelSelectManager.Instance.OnBuyHeart();
	}
	
	public void OnAskFriendButton()
	{
		HideDialog();
		
		LevelSelectManager.Instance.OnAskFriendButton();
	}
}
