/*
 * Shows the player's mail as a checkable list and applies the checked mails on AcceptAll. The list
 * is rebuilt from FacebookManager's mail store on Start and again on each ShowDialog. Heart
 * requests are answered in one batched SendHeart call, and received hearts are added to
 * GameManager's heart count. Each accepted mail is removed from FacebookManager and the inbox is
 * saved through GameManager. Showing and hiding switch level-select blocking and the bottom banner
 * ad.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class InboxDialog : MonoBehaviour {
	public UIGrid InboxGrid;
	public Animator DialogPanelAnim;
	public UIToggle checkToggle;

	// Use this for initialization
	void Start ()
	{
		UpdateInboxList();
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
	
	public void ShowDialog()
	{
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		this.gameObject.SetActive(true);
		Singleton<AdManager>.Instance.ShowBannerAds(AdManager.BannerPosition.BOTTOM);
		UpdateInboxList();
	}
	
	public void CheckAll()
	{
		foreach(Transform item in this.InboxGrid.transform)
		{
			MailUIItem controller = item.GetComponent<MailUIItem>();
			controller.SetCheck(checkToggle.value);
			
		}
	}
	
	public void AcceptAll()
	{
		List<string> users_ids = new List<string>();
		
		foreach(Transform childTrans in this.InboxGrid.transform)
		{
			MailUIItem controller = childTrans.GetComponent<MailUIItem>();
			
			if(controller.IsChecked())
			{
				GameMail mailInfo = controller.GetMailInfo();
				
				
				// Example: checked requests from two friends plus one received heart while hearts
				// are full produce one SendHeart call with both ids, and the received-heart mail
				// stays in the inbox.
				if(mailInfo.type == GameMail.MailType.request_heart)
				{
					users_ids.Add(mailInfo.from);
					Singleton<FacebookManager>.Instance.RemoveMail(mailInfo.id);
					Singleton<GameManager>.Instance.SaveInBox();
				}
				else if(mailInfo.type == GameMail.MailType.send_heart)
				{
					// A received heart is consumed only when there is room for it; otherwise its
					// mail is kept.
					if(!Singleton<GameManager>.Instance.IsFullHeart())
					{
						Singleton<GameManager>.Instance.IncreaseHeart();
						Singleton<FacebookManager>.Instance.RemoveMail(mailInfo.id);
						Singleton<GameManager>.Instance.SaveInBox();
					}
				}
			}
		}
		
		StartCoroutine(Singleton<FacebookManager>.Instance.SendHeart(users_ids.ToArray()));
		
		HideDialog();
	}
	
	public void UpdateInboxList()
	{
		StartCoroutine(ConstructInboxList());
	}
	
	IEnumerator ConstructInboxList()
	{
		foreach(Transform mailTrans in this.InboxGrid.transform)
		{
			GameObject.DestroyObject(mailTrans.gameObject);
		}
		
		GameObject mailObjectPrefab = null;
		
		for(int i = 0; i < Singleton<FacebookManager>.Instance.GetMailCount() ; i++)
		{
			GameMail gameMail = Singleton<FacebookManager>.Instance.GetMail(i);
			
			if(gameMail.type == GameMail.MailType.send_heart)
			{
				mailObjectPrefab = Resources.Load<GameObject>("Prefabs/Dialogs/SentMessageItem");
			}
			else if(gameMail.type == GameMail.MailType.request_heart)
			{
				mailObjectPrefab = Resources.Load<GameObject>("Prefabs/Dialogs/AskMessageItem");
			}
			
			if(mailObjectPrefab != null)
			{
				GameObject mailObject = (GameObject)Instantiate(mailObjectPrefab, Vector3.zero, Quaternion.identity);
				mailObject.transform.parent = this.InboxGrid.transform;
				mailObject.transform.localPosition = Vector3.zero;
				mailObject.transform.localScale = Vector3.one;
			
				mailObject.GetComponent<MailUIItem>().SetMailItem(gameMail);
			}
		}
		
		// Destroyed rows vanish only at the end of this frame, so the grid is repositioned one
		// frame later, when only the new rows remain.
		yield return null;
		
		this.InboxGrid.Reposition();
		
		yield return null;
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
