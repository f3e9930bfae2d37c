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
		UITexture texture2D = transform.Find("user_icon").GetComponent<UITexture>();
		
		Texture2D photoTexture = userPhotoTexture as Texture2D;
		if(photoTexture == null)
		{
			texture2D.mainTexture = (Texture)((Texture2D)Resources.Load("Images/LevelPack/UserPhoto") as Texture2D);
		}
		else
		{
			texture2D.mainTexture = (Texture)photoTexture;
		}
		
	}
	
	public void SetMailItem(GameMail MailInfo)
	{
		this.MailInfo = MailInfo;
		UILabel infoLabel = transform.Find("user_info").GetComponent<UILabel>();
		UILabel mesageLabel = transform.Find("user_message").GetComponent<UILabel>();
		UIToggle checkbox = transform.Find("Toggle").GetComponent<UIToggle>();
		
		UITexture texture2D = transform.Find("user_icon").GetComponent<UITexture>();
		
		FriendInfo friednInfo;
		if(GameSetting.friendInfoList.TryGetValue(MailInfo.from, out friednInfo))
		{
			if (friednInfo.user_photo_texture == null)
			{
				texture2D.mainTexture = (Texture)((Texture2D)Resources.Load("Images/LevelPack/UserPhoto") as Texture2D);
			}
			else
			{
				texture2D.mainTexture = friednInfo.user_photo_texture;
			}
			friednInfo.PhotTextureUpdated += UserPhotoUpdated;
			
			this.friendInfo = friednInfo;
		}
		
		if(MailInfo.type == GameMail.MailType.request_heart)
		{
			infoLabel.text = "Help your friend!";
		}
		else if(MailInfo.type == GameMail.MailType.send_heart)
		{
			infoLabel.text = "You got help!";
		}
		
		mesageLabel.text = MailInfo.text;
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
