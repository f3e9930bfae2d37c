/*
 * Fills one leaderboard row from a LeaderboardEntry and lets the player send that friend a heart
 * once. The row subscribes to the friend's PhotTextureUpdated event so that a photo which loads
 * later replaces the current one, and OnDestroy removes that handler. The isSentHeart flag lives
 * on the shared FriendInfo, so a heart marked sent here stays marked for every other view of that
 * friend.
 */
using UnityEngine;
using System.Collections.Generic;

public class FBLeaderboadItemController : MonoBehaviour {
	LeaderboardEntry leaderboardEntry = null;
	public UIToggle heartSendToggle;
	
	public UILabel rankLabel;
	public UILabel nameLabel;
	public UILabel scoreLabel;
	public UITexture photoTexture;
	
	
	bool isSent = false;
	
	// Use this for initialization
	void Start ()
	{
		
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
	
	void OnDestroy()
	{
		if(leaderboardEntry != null)
		{
			leaderboardEntry.LinkedFriendInfo.PhotTextureUpdated -= this.UserPhotoUpdated;
		}
	}
	
	void UserPhotoUpdated(Texture userPhotoTexture)
	{
		photoTexture.mainTexture = userPhotoTexture;
	}
	
	public void SetLeaderboardEntry(int rank, LeaderboardEntry leaderboardEntry)
	{
		this.leaderboardEntry = leaderboardEntry;
	
		// rank is zero-based, so index 0 is shown as "1.".
		rankLabel.text = (rank+1).ToString() + ".";
		nameLabel.text = leaderboardEntry.LinkedFriendInfo.UserName;
		scoreLabel.text = leaderboardEntry.Score.ToString();
		photoTexture.mainTexture = leaderboardEntry.LinkedFriendInfo.user_photo_texture;
		leaderboardEntry.LinkedFriendInfo.PhotTextureUpdated += UserPhotoUpdated;
		
		if(leaderboardEntry.isMe)
		{
			this.heartSendToggle.gameObject.SetActive(false);
		}
		else
		{
			this.heartSendToggle.value = leaderboardEntry.LinkedFriendInfo.isSentHeart;
			
			// Disabling the collider stops an already-sent heart from being toggled again.
			if(leaderboardEntry.LinkedFriendInfo.isSentHeart)
			{
				this.heartSendToggle.collider.enabled = false;
			}
		}
	}
	
	public void SendHeart()
	{
		// Does nothing unless the toggle is checked and no heart has been sent yet; after sending,
		// the toggle is locked on.
		if(!this.heartSendToggle.value) return;
		
		if(!leaderboardEntry.LinkedFriendInfo.isSentHeart)
		{
			List<string> friend_ids = new List<string>();

       		friend_ids.Add(this.leaderboardEntry.LinkedFriendInfo.user_id);
			
			StartCoroutine(Singleton<FacebookManager>.Instance.SendHeart(friend_ids.ToArray()));
			this.leaderboardEntry.LinkedFriendInfo.isSentHeart = true;
			this.heartSendToggle.value = this.leaderboardEntry.LinkedFriendInfo.isSentHeart;
			this.heartSendToggle.collider.enabled = false;
		}
	}
}
