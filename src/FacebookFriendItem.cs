/*
 * Binds one friend row: it shows the friend's photo or a placeholder, the first and last name, and
 * an unchecked toggle, and it exposes the toggle and the FriendInfo to the dialog that owns the
 * row. The children named user_icon, user_info and Toggle are looked up by name on every call, so
 * the prefab must keep those names.
 */
using UnityEngine;

public class FacebookFriendItem : MonoBehaviour {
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
		
		// A null texture, or one that is not a Texture2D, falls back to the placeholder image.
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
	
	public void SetFriendInfo(FriendInfo friendInfo)
	{
		UITexture userIcon = transform.Find("user_icon").GetComponent<UITexture>();
		if (friendInfo.user_photo_texture == null)
		{
			userIcon.mainTexture = (Texture2D)Resources.Load("Images/LevelPack/UserPhoto");
		}
		else
		{
			userIcon.mainTexture = friendInfo.user_photo_texture;
		}
		
		friendInfo.PhotTextureUpdated += UserPhotoUpdated;
		UILabel label = transform.Find("user_info").GetComponent<UILabel>();
		label.text = friendInfo.user_first_name + " " + friendInfo.user_last_name;
		UIToggle checkbox = transform.Find("Toggle").GetComponent<UIToggle>();
		checkbox.value = false;
		this.friendInfo = friendInfo;
	}
	
	public bool IsChecked()
	{
		UIToggle toggle = transform.Find("Toggle").GetComponent<UIToggle>();
		return toggle.value;
	}
	
	public void SetCheck(bool bCheckValue)
	{
		UIToggle toggle = transform.Find("Toggle").GetComponent<UIToggle>();
		toggle.value = bCheckValue;
	}
	
	public FriendInfo GetFriendInfo()
	{
		return friendInfo;
	}
	
	public void OnDestroy()
	{
		// A row that was never given a FriendInfo never subscribed, so it has no handler to
		// remove.
		if(friendInfo != null)
		{
			this.friendInfo.PhotTextureUpdated -= this.UserPhotoUpdated;
		}
	}
}
