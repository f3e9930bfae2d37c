/*
 * Holds a user's profile, unlocked progress and level records, with a photo texture property that
 * notifies a listener whenever it is assigned.
 */
using System.Collections.Generic;
using UnityEngine;

public class FriendInfo
{
	public delegate void PhotoTextureUpdateDelegate(Texture photoTexture);

	public string user_id = "Guest";
	public string user_first_name = "Guest";
	public string user_last_name = string.Empty;
	public string user_email = string.Empty;
	public string user_photo_url = string.Empty;
	public int unlocked_max_levelpack = 1;
	public int unlocked_max_level = 1;
	public int ranking = -1;
	public List<LevelPlayRecord> records = new List<LevelPlayRecord>();
	public int earned_stars;
	public bool isMe;
	public bool isSentHeart;
	public FriendInfo.PhotoTextureUpdateDelegate PhotTextureUpdated;

	private Texture _photo_texture;

	public Texture user_photo_texture
	{
		get
		{
			return this._photo_texture;
		}
		set
		{
			// Every assignment raises PhotTextureUpdated when a handler is attached, even for null
			// or an unchanged texture.
			this._photo_texture = value;
			if (this.PhotTextureUpdated != null)
			{
				this.PhotTextureUpdated(this._photo_texture);
			}
		}
	}
	
	public string UserName
	{
		get
		{
			// With the default empty last name this yields a trailing space, for example "Guest ".
			return this.user_first_name + " " + this.user_last_name;
		}
	}
}
