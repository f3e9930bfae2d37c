/*
 * Drives a dialog that lists friends with checkboxes and sends a heart request to the checked
 * ones. The friend rows are built from GameSetting.friendInfoList when the component first starts.
 * CheckAll copies the header toggle to every row, and Send gathers the user ids of the checked
 * rows. Showing the dialog sets GameManager's isDisableLevelSelect and shows a bottom banner ad;
 * hiding plays the exit animation and undoes both only after the delay.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AskHeartDialog : MonoBehaviour {
	public UIGrid FriendListGrid;
	public Animator DialogPanelAnim;
	public UIToggle checkToggle;

	// Use this for initialization
	void Start ()
	{
		UpdateFriendList();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public void ShowDialog()
	{
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
		this.gameObject.SetActive(true);
	}
	
	/// <summary>
	/// Unity defers destruction to the end of the frame, so the waits before and after the destroy
	/// loop let old rows disappear before new rows are added and the grid is repositioned.
	/// </summary>
	IEnumerator ConstructFriendList()
	{
		yield return null;
		
		foreach(Transform frinedItemTrans in this.FriendListGrid.transform)
		{
			GameObject.DestroyObject(frinedItemTrans.gameObject);
		}
		
		yield return null;
		
		foreach(KeyValuePair<string, FriendInfo> friendEntry in GameSetting.friendInfoList)
		{
			GameObject friendItemPrefab = Resources.Load<GameObject>("Prefabs/Dialogs/FriendItem");
			GameObject friendItemObject = (GameObject)Instantiate(friendItemPrefab, Vector3.zero, Quaternion.identity);
			friendItemObject.transform.parent = this.FriendListGrid.transform;
			friendItemObject.transform.localPosition = Vector3.zero;
			friendItemObject.transform.localScale = Vector3.one;
			
			friendItemObject.GetComponent<FacebookFriendItem>().SetFriendInfo(friendEntry.Value);
		}

		FriendListGrid.Reposition();
	}
	
	void UpdateFriendList()
	{
		StartCoroutine(ConstructFriendList());
	}
	
	public void CheckAll()
	{
		foreach(Transform item in this.FriendListGrid.transform)
		{
			FacebookFriendItem controller = item.GetComponent<FacebookFriendItem>();
			controller.SetCheck(checkToggle.value);
		}
	}
	
	/// <summary>
	/// Only checked rows add an id. With none checked, an empty array is still passed to
	/// SendHeartRequest before the dialog closes.
	/// </summary>
	public void Send()
	{
		List<string> users_ids = new List<string>();
		
		foreach(Transform item in this.FriendListGrid.transform)
		{
			FacebookFriendItem controller = item.GetComponent<FacebookFriendItem>();
			
			if(controller.IsChecked())
			{
				FriendInfo friendInfo = controller.GetFriendInfo();
				users_ids.Add(friendInfo.user_id);
			}
		}		
		
		StartCoroutine(Singleton<FacebookManager>.Instance.SendHeartRequest(users_ids.ToArray()));
		
		this.HideDialog();
	}
	
	public void HideDialog()
	{
		StartCoroutine(HideHialogProcess());
	}
	
	IEnumerator HideHialogProcess()
	{
		DialogPanelAnim.CrossFade("AskFriendDisappear", 0.0f);
		yield return new WaitForSeconds(0.7f);
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		Singleton<AdManager>.Instance.HideBannerAds();
		this.gameObject.SetActive(false);
		yield return null;
	}
}
