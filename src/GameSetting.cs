/*
 * Keeps player-wide settings and progress as static state: audio mute flags persisted through
 * PlayerPrefs, level and package progress, currencies, owned items, played records and the
 * player's profile. Each profile setter also copies its value into virtualFrindInfoForPlayer, so
 * the player can appear in friend-based lists such as ConstructLeaderboardList next to real
 * FriendInfo entries. Price methods return -1 for item types not sold for that currency, and the
 * CanPurchase checks treat -1 as not for sale. Item changes are saved at once through GameManager,
 * and spending coins on a boost triggers UpdateProfileData.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameSetting
{
	public enum GameOverType
	{
		none,
		OutOfMove,
		OutOfTime
		,FullBoard
	}
	
	public static readonly int heart_price = 200;
	public static readonly int lucky_box_price = 300;
	public static readonly int MAX_LEVELS_IN_PACKAGE = 20;
	public static readonly int FB_LOGIN_REWARD_COIN = 1000;
	public static readonly int FB_LOGIN_REWARD_DIAMOND = 5;
	public static string version = "2.0"; 
	
	public static bool isMuteMusic=false;
	public static bool isMuteSoundEffect=false;
	public static int maxLevel=1;
	public static int maxPackage=1;
	public static int curLevel=1;
	public static int curBonusPack=1;
	
	public static int isFirstFBLogin=0;

	private static string _user_first_name = "Guest";
    private static string _user_last_name = "Guest";
	private static string _user_id="Guest";
	private static string _user_email="guest@guest.com";
	private static string _user_photo_url=string.Empty;
	private static Texture _userPhotoTexture=null;	
	
	public static int heart=5;
	public static System.DateTime loseTime=System.DateTime.Now;
	
	public static int coin=0;
	public static int diamond=0;
	public static int bestScore=0;
	public static int bestCombo=0;
    public static int removedAds = 0;
		
	public static int background_sound_index=0;

    public static System.DateTime lastBragTime;
    public static System.DateTime lastInvitePopupTime;
	
	//friend info..
	
	public static FriendInfo virtualFrindInfoForPlayer = new FriendInfo();
	public static Dictionary<string,FriendInfo> friendInfoList=new Dictionary<string, FriendInfo>();
	
	
	
	/// <summary>
	/// Writing any profile property also updates virtualFrindInfoForPlayer; the private fields
	/// change only through these setters.
	/// </summary>
	public static string user_first_name
	{
		get
		{
			return _user_first_name;
		}
		set
		{
			_user_first_name = value;
			virtualFrindInfoForPlayer.user_first_name = _user_first_name;
		}
	}
    public static string user_last_name
    {
        get
        {
            return _user_last_name;
        }
        set
        {
            _user_last_name = value;
            virtualFrindInfoForPlayer.user_last_name = _user_last_name;
        }
    }

	public static string user_id
	{
		get
		{
			return _user_id;
		}
		set
		{
			_user_id = value;
			virtualFrindInfoForPlayer.user_id = _user_id;
		}
	}
	
	public static string user_email
	{
		get
		{
			return _user_email;
		}
		set
		{
			_user_email = value;
			virtualFrindInfoForPlayer.user_email = _user_email;
		}
	}
	
	public static string user_photo_url
	{
		get
		{
			return _user_photo_url;
		}
		set
		{
			_user_photo_url = value;
			virtualFrindInfoForPlayer.user_photo_url = _user_photo_url;
		}
	}
	
	public static Texture userPhotoTexture
	{
		get
		{
			return _userPhotoTexture;
		}
		set
		{
			_userPhotoTexture = value;
			virtualFrindInfoForPlayer.user_photo_texture = _userPhotoTexture;
		}
	}
	
	
	/// <summary>
	/// Matches on each value's user_id rather than the dictionary key, returning the first match or
	/// null.
	/// </summary>
	public FriendInfo GetFriendInfo(string id)
	{
		foreach (KeyValuePair<string,FriendInfo> kv in friendInfoList)
		{
			FriendInfo friendInfo=kv.Value;
			if (friendInfo.user_id==id)
			{
				return friendInfo;
			}
		}
		return null;
	}
	
	//records..
	public static List<LevelPlayRecord> records = new List<LevelPlayRecord>();
	
	public static LevelPlayRecord GetRecordedData(int level)
	{
		for (int i=0; i<records.Count; i++)
		{
			if (records[i].level==level)
			{
				return records[i];
			}
		}
		return null;
	}
	
	
	public static void MuteMusic(bool isMute)
	{
		isMuteMusic = isMute;
		UpdateGameEnvSetting();
	}
	
	
	public static void MuteSound(bool isMute)
	{
		isMuteSoundEffect = isMute;
		UpdateGameEnvSetting();
	}
	
	/// <summary>
	/// Stores each flag as 1 (muted) or 0 under "MusicOFF" and "SoundOFF" and saves immediately;
	/// MuteMusic and MuteSound call it after every change.
	/// </summary>
	public static void UpdateGameEnvSetting()
	{
		if (isMuteMusic==true)
			PlayerPrefs.SetInt("MusicOFF", 1);
		else
			PlayerPrefs.SetInt("MusicOFF", 0);
		
		if (isMuteSoundEffect==true)
			PlayerPrefs.SetInt("SoundOFF", 1);
		else
			PlayerPrefs.SetInt("SoundOFF", 0);
		
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Reads the same keys back; a missing key defaults to 0 (unmuted), and any nonzero value
	/// counts as muted.
	/// </summary>
	public static void LoadEnvSetting()
	{
		int storeData = 0;
		storeData = PlayerPrefs.GetInt("MusicOFF", 0);
		if (storeData==0)
		{
			isMuteMusic=false;
		}
		else
		{
			isMuteMusic=true;
		}
		
		storeData = PlayerPrefs.GetInt("SoundOFF", 0);
		if (storeData==0)
		{
			isMuteSoundEffect=false;
		}
		else
		{
			isMuteSoundEffect=true;
		}
	}
	
	/// <summary>
	/// Looks up by position, not by the record's level field, so it relies on records holding one
	/// entry per level starting at level 1; e.g. level 3 reads records[2], and with only 2 records
	/// it returns 0.
	/// </summary>
	public static int GetLevelPlayStar(int level)
	{
		if (records.Count < level)
			return 0;
		
		if (records[level-1]!=null)
		{
			return records[level-1].star;
		}
		return 0;
	}
	
	/// <summary>
	/// Same positional lookup as GetLevelPlayStar; a level counts as completed only when its record
	/// has a positive score.
	/// </summary>
	public static bool IsCompleted(int level)
	{
        if (records.Count < level)
            return false;

		if (records[level-1]!=null)
		{
			return records[level-1].score>0 ? true : false;
		}
		return false;
	}

	public static Dictionary<int, GameItem> owned_items=new Dictionary<int,GameItem>();
	
	/// <summary>
	/// Returns true whenever the type has an entry, even if its count was already 0 (it then stays
	/// 0); false only when the type was never added to owned_items. Every successful call saves
	/// items through GameManager.
	/// </summary>
	public static bool UseItem(GameItem.ItemType item_type)
	{
		GameItem item = null;
		if (owned_items.ContainsKey((int)item_type))
		{
		    owned_items.TryGetValue((int)item_type, out item);
			if (item.item_count > 0)
			{
				item.item_count--;	
			}
			else
			{
				item.item_count = 0;
			}
			
			owned_items[(int)item_type]=item;
			Singleton<GameManager>.Instance.SaveGameItems();	
			return true;
		}
		return false;
	}
	
	public static int GetItemCount(GameItem.ItemType item_type)
	{
		GameItem item=null;
		if (owned_items.ContainsKey((int)item_type))
		{
		    owned_items.TryGetValue((int)item_type, out item);
			return item.item_count;
		}
		return 0;
	}
	
	/// <summary>
	/// Only types already present in owned_items are incremented; an unknown type is ignored, with
	/// no entry added and no save.
	/// </summary>
	public static void IncreaseGameItem(GameItem.ItemType item_type)
	{
		GameItem item=null;
		if (owned_items.ContainsKey((int)item_type))
		{
		    owned_items.TryGetValue((int)item_type, out item);
			item.item_count++;
			owned_items[(int)item_type]=item;
			
			Singleton<GameManager>.Instance.SaveGameItems();
		}
	}
	
	/// <summary>
	/// Unlocks the next level only inside the current package: with maxPackage 1 the cap is 20, so
	/// maxLevel 19 becomes 20 and returns true, while maxLevel 20 stays put and returns false.
	/// </summary>
	public static bool IncreaseLevel()
	{
		//step1. before increase level, check that it is end of package
		int currentLevel=maxLevel;
		int currentPackage=maxPackage;
		
		if (currentLevel+1 <= currentPackage*MAX_LEVELS_IN_PACKAGE)
		{
			maxLevel++;
			Singleton<GameManager>.Instance.LogScreen("[LevelUp: "+maxLevel.ToString()+" ]");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Compares the level being played, not maxLevel, with the last level of the highest package;
	/// e.g. curLevel 20 with maxPackage 1 gives 21 &gt; 20, so true.
	/// </summary>
	public static bool NeedNextPackage()
	{
		int currentLevel=curLevel;
		int currentPackage=maxPackage;

		if (currentLevel+1 <= currentPackage*MAX_LEVELS_IN_PACKAGE)
			return false;
		
		return true;
	}
	
	public static int GetItemPriceForCoin(GameItem.ItemType item_type)
	{
		if (item_type == GameItem.ItemType.remove_one_flower)
		{
			return 800;
		}
		else if (item_type == GameItem.ItemType.scissor_flower)
		{
			return 1000;
		}
		else if (item_type == GameItem.ItemType.count_plus_item)
		{
			return 1000;
		}
		else if (item_type == GameItem.ItemType.bomb_item)
		{
			return 5000;
		}
		
		return -1;
	}
	
	public static int GetBoostItemPriceForCoin()
	{
		return lucky_box_price;
	}
	
	public static bool CanGenerateBoostItem()
	{
		if (coin >= GetBoostItemPriceForCoin())
			return true;
		return false;
	}
	
	/// <summary>
	/// The boostItem argument does not change the price; every boost costs lucky_box_price coins,
	/// and the call returns false without charging when the player has too few.
	/// </summary>
	public static bool UseBoostItem(GameItem.BoostItemType boostItem)
	{
		if (CanGenerateBoostItem()==false)
			return false;
		
		coin-=GetBoostItemPriceForCoin();
		Singleton<GameManager>.Instance.UpdateProfileData();
		return true;
	}
		
	
	/// <summary>
	/// Continue prices grow every 20 levels and with each earlier continue in the round. E.g.
	/// curLevel 45 and end_reply_count 2: more_move costs 1 + 2*2 + 2*3 = 11 and
	/// more_flower_after_end costs 3 + 2*3 + 2*5 = 19.
	/// </summary>
	public static int GetItemPriceForDiamond(GameItem.ItemType item_type)
	{
		int price=1;
		
		if (item_type == GameItem.ItemType.more_move)
		{
			price = 1 + (curLevel/20)*2 + GamePlaySetting.end_reply_count*3;
			return price;
		}
		else if (item_type == GameItem.ItemType.more_flower_after_end)
		{
			price = 3 + (curLevel/20)*3 + GamePlaySetting.end_reply_count*5;
			return price;
		}
		else if (item_type == GameItem.ItemType.more_time)
		{
			price = 1 + (curLevel/20)*2 + GamePlaySetting.end_reply_count*3;
			return price;
		}
		
		return -1;
	}
	
	
	public static bool CanPurchaseItemUsingCoin(GameItem.ItemType item_type)
	{
		int price = GetItemPriceForCoin(item_type);
		if (price == -1) return false;
		
		if (coin >= price)
			return true;
		
		return false;
	}
	
	public static bool CanPurchaseItemUsingDiamond(GameItem.ItemType item_type)
	{
		int price = GetItemPriceForDiamond(item_type);
		if (price == -1) return false;
		
		if (diamond >= price)
			return true;
		
		return false;
	}
	
	public static int GetPackagePrice(int pack_number)
	{
		switch(pack_number)
		{
				case 1:
				return 0;
				
				case 2:
				return 1000;
				
				case 3:
				return 10000;
				
				case 4:
				return 15000;
				
				case 5:
				return 25000;
		}
		
		return 0;
	}
	
	/// <summary>
	/// Pack numbers above 5 are refused even though their price is 0; numbers below 1 also price at
	/// 0 and pass whenever coin is not negative.
	/// </summary>
	public static bool CanPurchasePackageItem(int pack_number)
	{
		int price=GetPackagePrice(pack_number);
		
		if (coin >= price && pack_number <= 5)
			return true;
		
		return false;
	}
	
	public static bool IsPurchasedIAB()
	{
		if (removedAds==1)
			return true;
		
		return false;
	}
	
	
	
	/// <summary>
	/// Friend entries are added only while logged in to Facebook, one per friend, taken from the
	/// first record of this level with a positive score. The player's own entry uses the first
	/// matching record with a score of 0 or more. If nothing matched, a single zero-score entry for
	/// the player is added so the list is never empty. The final order comes from
	/// LeaderboardEntry's own comparison.
	/// </summary>
	public static List<LeaderboardEntry> ConstructLeaderboardList(int level)
	{
		List<LeaderboardEntry> resultList=new List<LeaderboardEntry>();
		if (Singleton<FacebookManager>.Instance.IsLoggedIn())
		{
			foreach (KeyValuePair<string,FriendInfo> kv in friendInfoList)
			{
				FriendInfo friendInfo=kv.Value;
				Util.Log("friendInfo count"+friendInfo.records.Count.ToString());
				foreach (LevelPlayRecord record in friendInfo.records)
				{
					if (record.level==level)
					{
						if (record.score>0)
						{
							LeaderboardEntry leaderInfo=new LeaderboardEntry();
							leaderInfo.Score = record.score;
							leaderInfo.LinkedFriendInfo=friendInfo;
							leaderInfo.isMe=false;
							Util.Log(leaderInfo.LinkedFriendInfo.user_id +", "+leaderInfo.LinkedFriendInfo.UserName);
							resultList.Add(leaderInfo);
							break;
						}
					}
				}
			}
		}
		
		foreach (LevelPlayRecord item in records)
		{
			if (item.level==level && item.score >= 0)
			{
				LeaderboardEntry leaderInfo=new LeaderboardEntry();
				leaderInfo.Score = item.score;
				leaderInfo.LinkedFriendInfo=virtualFrindInfoForPlayer;
				leaderInfo.isMe=true;
				resultList.Add(leaderInfo);
				break;
			}
		}
		
		if (resultList.Count <=0)
		{
			LeaderboardEntry leaderInfo=new LeaderboardEntry();
			leaderInfo.Score = 0;
			leaderInfo.LinkedFriendInfo=virtualFrindInfoForPlayer;
			leaderInfo.isMe=true;
			resultList.Add(leaderInfo);
		}
		
		resultList.Sort();
		return resultList;
	}
	
	/// <summary>
	/// Abbreviates with truncating integer division: 12,345,678 shows "12M", 250,000 shows "250K"
	/// and 99,999 stays "99999"; everything from 100,000 to 9,999,999 uses K, so 9,999,999 shows
	/// "9999K".
	/// </summary>
	public static string FormatCoin()
	{
		string resultString = "0";
		int intCash = coin;
		
		if (intCash >= 10000000)
		{
			intCash = intCash/1000000;
			resultString = intCash.ToString()+"M";
		}
		else if (intCash >= 100000)
		{
			intCash = intCash/1000;
			resultString = intCash.ToString()+"K";
		}
		else
		{
			resultString =  intCash.ToString();
		}
		return resultString;
	}
		
}
