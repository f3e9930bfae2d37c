/*
 * Binds one inbox row to a GameMail. The row shows a heading chosen by mail type, the mail text,
 * an unchecked toggle, and the sender's photo when the sender is in GameSetting.friendInfoList.
 * The owning dialog reads the toggle and the mail back through IsChecked and GetMailInfo.
 */
using UnityEngine;

public class MailUIItem : MonoBehaviour {
	public GameMail MailInfo;
	
	FriendInfo friendInfo = null;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void UserPhotoUpdated(Texture userPhotoTexture)
	{
		UITexture userIcon = transform.Find("user_icon").GetComponent<UITexture>();
		
		// Anything other than a non-null Texture2D shows the placeholder photo instead.
		Texture2D photoTexture = userPhotoTexture as Texture2D;
		if(photoTexture == null)
		{
			userIcon.mainTexture = (Texture2D)Resources.Load("Images/LevelPack/UserPhoto");
		}
		else
		{
			userIcon.mainTexture = photoTexture;
		}
		
	}
	
	public void SetMailItem(GameMail MailInfo)
	{
		this.MailInfo = MailInfo;
		UILabel infoLabel = transform.Find("user_info").GetComponent<UILabel>();
		UILabel messageLabel = transform.Find("user_message").GetComponent<UILabel>();
		UIToggle checkbox = transform.Find("Toggle").GetComponent<UIToggle>();
		
		UITexture userIcon = transform.Find("user_icon").GetComponent<UITexture>();
		
		FriendInfo senderInfo;
		// An unknown sender leaves the icon as the prefab set it and friendInfo null, so no photo
		// handler is added and OnDestroy has none to remove.
		if(GameSetting.friendInfoList.TryGetValue(MailInfo.from, out senderInfo))
		{
			if (senderInfo.user_photo_texture == null)
			{
				userIcon.mainTexture = (Texture2D)Resources.Load("Images/LevelPack/UserPhoto");
			}
			else
			{
				userIcon.mainTexture = senderInfo.user_photo_texture;
			}
			senderInfo.PhotTextureUpdated += UserPhotoUpdated;
			
			this.friendInfo = senderInfo;
		}
		
		// Mail types other than these two keep the prefab's heading text.
		if(MailInfo.type == GameMail.MailType.request_heart)
		{
			infoLabel.text = "Help your friend!";
		}
		else if(MailInfo.type == GameMail.MailType.send_heart)
		{
			infoLabel.text = "You got help!";
		}
		
		messageLabel.text = MailInfo.text;
		checkbox.value = false;
	}
	
	public void SetCheck(bool check)
	{
		UIToggle checkbox = transform.Find("Toggle").GetComponent<UIToggle>();
		checkbox.value = check;
	}
	
	public bool IsChecked()
	{
		UIToggle checkbox = transform.Find("Toggle").GetComponent<UIToggle>();
		return checkbox.value;
	}
	
	public GameMail GetMailInfo()
	{
		return this.MailInfo;
	}
	
	public void OnDestroy()
	{
		if(friendInfo != null)
		{
			this.friendInfo.PhotTextureUpdated -= this.UserPhotoUpdated;
		}
	}
}
