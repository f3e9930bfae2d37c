/*
 * Keeps the player profile in PlayerPrefs and mirrors it into static GameSetting fields.
 * LoadProfileDataFromLocal reads the profile, first writing defaults if none exists. Most methods
 * that change GameSetting then call UpdateProfileData to write everything back and flush. Each key
 * is GetPrefixeString plus one of the constants below, and per-level, per-item and per-mail keys
 * append an index. Hearts regenerate on a timer measured from GameSetting.loseTime. Purchases
 * spend coin or diamond and, when Facebook is logged in, start a coroutine to sync inventory.
 * Scene changes record a back scene and a level-select status before loading.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameManager : Singleton<GameManager> {

	/// <summary>
	/// The prefix is prepended to keys that already begin with "PickFlower_", so a stored key looks
	/// like "PickFlower_GuestPickFlower_Coin".
	/// </summary>
	public static readonly string GUEST_PREFIX = "PickFlower_Guest";
	/// <summary>
	/// These strings are the stored key names, or name stems that get an index appended. Editing
	/// one makes values already saved on a device unreachable.
	/// </summary>
	public static readonly string MAX_PACKAGE = "PickFlower_MaxPackage";
	public static readonly string MAX_LEVEL = "PickFlower_MaxLevel";
	public static readonly string IS_FIRST_FB_LOGIN = "PickFlower_IsFirstFBLogin";
	public static readonly string CUR_LEVEL = "PickFlowr_CurLevel";
	public static readonly string LEVEL_RECORD_NUMBER = "PickFlower_Level_Record_number";
	public static readonly string LEVEL_RECORD_SCORE = "PickFlower_Level_Score_";
	public static readonly string LEVEL_RECORD_STAR = "PickFlower_Level_Star_";
	public static readonly string ITEM_DATA_NAME = "PickFlower_Item_Name_";
	public static readonly string ITEM_DATA_COUNT = "PickFlower_Item_Count_";
	public static readonly string ITEM_DATA_CONSUMABLE = "PickFlower_Item_Consumable_";
	public static readonly string HEART_COUNT = "PickFlower_Heart Count";
	public static readonly string COIN_DATA = "PickFlower_Coin";
	public static readonly string DIAMOND_DATA = "PickFlower_Diamond";
	public static readonly string LAST_LOST_TIME = "PickFlower_Last_Lost_time";
	public static readonly string LAST_BRAG  = "PickFlower_Last_Brag";
	public static readonly string LAST_INVITE_TIME = "PickFlower_Last_Brag";
	public static readonly string BEST_SCORE = "PickFlower_best_score";
	public static readonly string BEST_COMBO = "PickFlower_best_combo";
	public static readonly string REMOVED_ADS = "PickFlower_IAB_ADS_ITEM";

	public static readonly string INBOX_COUNT = "PickFlower_Inbox_Count";
	public static readonly string MAIL_TYPE = "PickFlower_Mail_Type_";
	public static readonly string MAIL_FROM = "PickFlower_Mail_From_";
	public static readonly string MAIL_TO = "PickFlower_Mail_To_";
	public static readonly string MAIL_ID = "PickFlower_Mail_ID_";
	public static readonly string MAIL_COUNT = "PickFlower_Mail_Count_";
	public static readonly string MAIL_TEXT = "PickFlower_Mail_Text_";
	public static readonly string FB_LOGIN_TIME = "PickFlower Facebook loginTime";

	/// <summary>
	/// Intervals are in milliseconds and are compared with TimeSpan.TotalMilliseconds. The lines
	/// that multiply only ints, such as BRAG_INTERVAL, compute in int before widening, which holds
	/// spans up to about 24.8 days.
	/// </summary>
	public static readonly double FB_BRAG_INTERVAL = 7d * 24d * 60d * 60d * 1000d;
	public static readonly double REQUEST_INTERVAL = 24.0 * 60 * 60 * 1000;
	public static readonly double SEND_INTERVAL = 24.0 * 60 * 60 * 1000; //distance: one day
	public static readonly double BRAG_INTERVAL = 3 * 24 * 60 * 60 * 1000; //distance: three days
	public static readonly double INVITE_INTERVAL = 24 * 60 * 60 * 1000; //distance: one days

	public static readonly string HEART_REQUEST = "HeartRequestTime";
	public static readonly string HEART_SEND = "HeartSendTime";

	/// <summary>
	/// One heart regenerates every 600,000 ms. CheckHeartUpdate and GetCurrentHeartState both count
	/// time in these periods.
	/// </summary>
	public static readonly int HEART_UPDATETIME = 10 * 60 * 1000; //10 Minute

	public static readonly int MAX_HEART_COUNT = 5;

	#region Query_APP_info

	public string GetVersion()
	{
		return "2.0";
	}

	#endregion

	#region Profile Data

	public bool isLoginGameCenter;
	public bool isLoginProgressing;
	public bool isConnectiongFB;
	public bool isOpenLevelSelectDialog = false;
	public bool isDisableLevelSelect = false;
	
	/// <summary>
	/// Loading state is set by StartLoadingData and FinishLoadingData and is advanced by
	/// PlayGameRoutine in between.
	/// </summary>
	public bool IsLoadingData{get;set;}

	public string LoadingMessage{get;set;}

	public float LoadingProgressValue{get;set;}

	public string ErrorMessage{get;set;}


	/// <summary>
	/// Clears any earlier error and resets progress to 0. Level select stays disabled until
	/// FinishLoadingData re-enables it.
	/// </summary>
	public void StartLoadingData()
	{
		Util.Log("Start to load profile data");
		this.ErrorMessage = null;
		this.LoadingMessage = string.Empty;
		this.LoadingProgressValue = 0f;
		this.IsLoadingData = true;
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
	}

	public void FinishLoadingData()
	{
		this.IsLoadingData = false;
		LoadingProgressValue = 1f;
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		
		Util.Log("Finish to load profile data");
	}

	/// <summary>
	/// Set just before LevelSelectScene is loaded by LevelUpContinue, RetryPlay,
	/// GotoLevelSelectScene and OnPlayGame.
	/// </summary>
	public LevelSelectStatus level_select_status;

	public enum LevelSelectStatus
	{
		enter_status = 0,
		retry_play_status,
		ready_open_package_status,
		levelup_play_status,
		open_package_status,
		retry_bonus_play_status,
		end_bonus_play_status
	}

	#region Data Sotrage

	public string backSceneName = "StartScene";

	public string GetPrefixeString()
	{
		return GUEST_PREFIX;
	}


	/// <summary>
	/// Default profile: package 1, level 1, 200 coins, 10 diamonds, 5 hearts, zero bests, and the
	/// heart timer starting now.
	/// </summary>
	public void CreateProfileData()
	{
		string prefix_string = GetPrefixeString();

		PlayerPrefs.SetInt(prefix_string + MAX_PACKAGE, 1);
		PlayerPrefs.SetInt(prefix_string + MAX_LEVEL, 1);
		PlayerPrefs.SetInt(prefix_string + CUR_LEVEL, 1);
		PlayerPrefs.SetInt(prefix_string + COIN_DATA, 200);
		PlayerPrefs.SetInt(prefix_string + DIAMOND_DATA, 10);
		PlayerPrefs.SetInt(prefix_string + HEART_COUNT, 5);
		PlayerPrefs.SetInt(prefix_string + BEST_SCORE, 0);
		PlayerPrefs.SetInt(prefix_string + BEST_COMBO, 0);
		PlayerPrefs.SetInt(prefix_string + REMOVED_ADS, 0);
		// DateTime.ToString and the later Convert.ToDateTime both use the current culture. That is
		// why every read of a stored time is wrapped in a try.
		PlayerPrefs.SetString(prefix_string + LAST_LOST_TIME, DateTime.Now.ToString());


		PlayerPrefs.Save();
	}

	public void LoadProfileDataFromLocal()
	{
		string prefix_string = GetPrefixeString();
		// The MAX_PACKAGE key serves as the marker that a profile exists.
		if(!PlayerPrefs.HasKey(prefix_string + MAX_PACKAGE))
		{
			CreateProfileData();
		}

		GameSetting.maxPackage = PlayerPrefs.GetInt(prefix_string + MAX_PACKAGE, 1);
		GameSetting.maxLevel = PlayerPrefs.GetInt(prefix_string + MAX_LEVEL, 1);
		GameSetting.isFirstFBLogin = PlayerPrefs.GetInt(prefix_string + IS_FIRST_FB_LOGIN, 0);

		// This derives the package that holds maxLevel, so maxPackage is never below it. With 20
		// levels per package, maxLevel 21 gives (20 / 20) + 1 = 2, and maxLevel 20 gives 1.
		int levelPackage = (GameSetting.maxLevel - 1) / GameSetting.MAX_LEVELS_IN_PACKAGE + 1;
		if(levelPackage > GameSetting.maxPackage) GameSetting.maxPackage = levelPackage;

		GameSetting.curLevel = PlayerPrefs.GetInt(prefix_string + CUR_LEVEL, 1);

		GameSetting.removedAds = PlayerPrefs.GetInt(prefix_string + REMOVED_ADS, 0);

		// This must come after maxLevel is read, because LoadLevelPlayRecordData builds one record
		// per level up to GameSetting.maxLevel.
		LoadLevelPlayRecordData();

		GameSetting.coin = PlayerPrefs.GetInt(prefix_string + COIN_DATA, 200);
		GameSetting.diamond = PlayerPrefs.GetInt(prefix_string + DIAMOND_DATA, 10);
		GameSetting.heart = PlayerPrefs.GetInt((prefix_string + HEART_COUNT), 5);
		GameSetting.bestScore = PlayerPrefs.GetInt((prefix_string + BEST_SCORE), 0);
		GameSetting.bestCombo = PlayerPrefs.GetInt((prefix_string + BEST_COMBO), 0);

		string last_time = PlayerPrefs.GetString(prefix_string + LAST_LOST_TIME, DateTime.Now.ToString());
		// A stored time that does not parse resets the heart timer to now instead of failing the
		// load.
		try
		{
			GameSetting.loseTime =  Convert.ToDateTime(last_time);
		}
		catch(Exception e)
		{
			GameSetting.loseTime = DateTime.Now;
			Util.LogError(e.ToString());
		}

		LoadGameItems();		
	}

	/// <summary>
	/// Writes every mirrored GameSetting value, plus items through SaveGameItems, before a single
	/// Save flushes them. maxPackage is raised here exactly as on load.
	/// </summary>
	public void UpdateProfileData()
	{
		string prefix_string = GetPrefixeString();

		int levelPackage = (GameSetting.maxLevel - 1) / GameSetting.MAX_LEVELS_IN_PACKAGE + 1;
		if(levelPackage > GameSetting.maxPackage) GameSetting.maxPackage = levelPackage;

		PlayerPrefs.SetInt(prefix_string + MAX_PACKAGE, GameSetting.maxPackage);
		PlayerPrefs.SetInt(prefix_string + MAX_LEVEL, GameSetting.maxLevel);
		PlayerPrefs.SetInt(prefix_string + CUR_LEVEL, GameSetting.curLevel);
		PlayerPrefs.SetInt(prefix_string + IS_FIRST_FB_LOGIN, GameSetting.isFirstFBLogin);

		PlayerPrefs.SetInt(prefix_string + REMOVED_ADS, GameSetting.removedAds);

		PlayerPrefs.SetInt(prefix_string + COIN_DATA, GameSetting.coin);
		PlayerPrefs.SetInt(prefix_string + DIAMOND_DATA, GameSetting.diamond);
		PlayerPrefs.SetInt(prefix_string + HEART_COUNT, GameSetting.heart);
		PlayerPrefs.SetInt(prefix_string + BEST_SCORE, GameSetting.bestScore);
		PlayerPrefs.SetInt(prefix_string + BEST_COMBO, GameSetting.bestCombo);
		PlayerPrefs.SetString(prefix_string + LAST_LOST_TIME, GameSetting.loseTime.ToString());

		SaveGameItems();

		PlayerPrefs.Save();
	}


	public void UpdateWhenGameWin(int level)
	{
		UpdateProfileData();
		// SaveLevelPlayRecord ignores a level above GameSetting.maxLevel, so the win is recorded
		// only when maxLevel already reaches this level.
		SaveLevelPlayRecord(level, GamePlaySetting.play_score, LevelManager.Instance().GetCurrentStar());

		if(Singleton<FacebookManager>.Instance.IsLoggedIn())
		{
			Singleton<FacebookManager>.Instance.PostScore( GameSetting.maxLevel );
			StartCoroutine(Singleton<FacebookManager>.Instance.UpdateAllInformation());

			Singleton<GameManager>.Instance.LogScreen("FB MaxLevel-" + GameSetting.user_email + "-"+ GameSetting.user_id + "-" + GameSetting.maxLevel.ToString());
        }
        else
        {
            Singleton<GameManager>.Instance.LogScreen("MaxLevel-" + GameSetting.maxLevel.ToString());
        }
	}

	public void UpdateInventoryWithFB()
	{
		UpdateProfileData();

		if(Singleton<FacebookManager>.Instance.IsLoggedIn())
			StartCoroutine(Singleton<FacebookManager>.Instance.UpdateInventoryData());
	}

	public bool CanSendMailForHeartRequest(string friendId)
	{
		string prefix_string = GetPrefixeString();

		// There is one key per friend, e.g. prefix + "_" + friendId + "_HeartRequestTime".
		// Requests and sends use separate keys.
		string key = prefix_string + "_" + friendId + "_" + HEART_REQUEST;

		// A friend never asked has no stored time: it reads as long ago, so this returns true.
		string lastTime = PlayerPrefs.GetString(key, DateTime.MinValue.ToString());
		try
		{
			DateTime lastDay = Convert.ToDateTime(lastTime);
			TimeSpan distance = DateTime.Now - lastDay;
			double times = distance.TotalMilliseconds;
			// Returns true once at least a day (REQUEST_INTERVAL) has passed since the stored
			// time.
			if(times >= REQUEST_INTERVAL)
				return true;
		}
		catch(Exception e)
		{
			Util.LogError(e.ToString());
			return true;
		}

		return false;
	}

	/// <summary>
	/// Stamps the current time, so CanSendMailForHeartRequest returns false for this friend for the
	/// next day.
	/// </summary>
	public void SaveHeartRequestTime(string friendId)
	{
		string prefix_string = GetPrefixeString();

		string key = prefix_string + "_" + friendId + "_" + HEART_REQUEST;
		PlayerPrefs.SetString(key, DateTime.Now.ToString());
		PlayerPrefs.Save();
	}

	public bool CanSendMailForHeartSending(string friendId)
	{
		string prefix_string = GetPrefixeString();

		string key = prefix_string + "_" + friendId + "_" + HEART_SEND;

		// Same rule as for requests: no stored time or a bad one gives true.
		string lastTime = PlayerPrefs.GetString(key, DateTime.MinValue.ToString());
		try
		{
			DateTime lastDay = Convert.ToDateTime(lastTime);
			TimeSpan distance = DateTime.Now - lastDay;
			double times = distance.TotalMilliseconds;
			if(times >= SEND_INTERVAL)
				return true;
		}
		catch(Exception e)
		{
			Util.LogError(e.ToString());
			return true;
		}

		return false;
	}

	/// <summary>
	/// Stamps the current time, so CanSendMailForHeartSending returns false for this friend for the
	/// next day.
	/// </summary>
	public void SaveHeartSendTime(string friendId)
	{
		string prefix_string = GetPrefixeString();

		string key = prefix_string + "_" + friendId + "_" + HEART_SEND;
		PlayerPrefs.SetString(key, DateTime.Now.ToString());
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Rebuilds GameSetting.records so that entry i - 1 is level i, for levels 1 through maxLevel.
	/// A level with no stored data gets score 0 and star 0.
	/// </summary>
	public void LoadLevelPlayRecordData()
	{
		string prefix_string = GetPrefixeString();

		GameSetting.records.Clear();

		for(int i = 1; i <= GameSetting.maxLevel; i ++)
		{
			LevelPlayRecord record = new LevelPlayRecord();
			record.level = i;
			record.score = PlayerPrefs.GetInt(prefix_string + LEVEL_RECORD_SCORE + i.ToString(), 0);
			record.star = PlayerPrefs.GetInt(prefix_string + LEVEL_RECORD_STAR + i.ToString(), 0);

			GameSetting.records.Add(record);
		}
	}

	public void SaveLevelPlayRecord(int level, int score, int star)
	{
		string prefix_string = GetPrefixeString();

		if(GameSetting.maxLevel < level) return;

		LevelPlayRecord tmp_record = new LevelPlayRecord();
		tmp_record.level = level;
		tmp_record.score = PlayerPrefs.GetInt(prefix_string + LEVEL_RECORD_SCORE + level.ToString(), 0);
		tmp_record.star = PlayerPrefs.GetInt(prefix_string + LEVEL_RECORD_STAR + level.ToString(), 0);

		Util.Log("Update score = " + level.ToString() + ", " + tmp_record.score.ToString() + "," + score.ToString());
		Util.Log("ah star ? = " + tmp_record.star.ToString() + ", " + star.ToString());

		// Saves only when the new score ties or beats the stored one, and the star count never
		// drops. For example, stored 500 with 2 stars and a new 600 with 1 star writes 600 and 2.
		// A new 400 with 3 stars writes nothing.
		if(tmp_record.score <= score)
		{
			PlayerPrefs.SetInt(prefix_string + LEVEL_RECORD_SCORE + level.ToString(), score);
			PlayerPrefs.SetInt(prefix_string + LEVEL_RECORD_STAR + level.ToString(), star >= tmp_record.star ? star : tmp_record.star);
			PlayerPrefs.Save();
		}

		// Reloads so that GameSetting.records reflects what was just written.
		LoadLevelPlayRecordData();
	}

	public void SaveInBox()
	{
		string prefix_string = GetPrefixeString();

		if(!Singleton<FacebookManager>.Instance.IsLoggedIn()) return;

		// MAIL_COUNT on its own holds the number of mails. MAIL_COUNT plus an index, written
		// below, holds each mail's own count field.
		PlayerPrefs.SetInt(prefix_string + MAIL_COUNT, Singleton<FacebookManager>.Instance.GetMailCount());

		for(int i = 0; i < Singleton<FacebookManager>.Instance.GetMailCount(); i ++)
		{
			GameMail mail = Singleton<FacebookManager>.Instance.GetMail(i);
			if(mail == null) continue;

			PlayerPrefs.SetInt(prefix_string + MAIL_TYPE + i.ToString(), (int)mail.type);
			PlayerPrefs.SetString(prefix_string + MAIL_ID + i.ToString(), mail.id);
			PlayerPrefs.SetString(prefix_string + MAIL_FROM + i.ToString(), mail.from);
			PlayerPrefs.SetString(prefix_string + MAIL_TO + i.ToString(), mail.to);
			PlayerPrefs.SetString(prefix_string + MAIL_TEXT + i.ToString(), mail.text);
			PlayerPrefs.SetInt(prefix_string + MAIL_COUNT + i.ToString(), mail.count);
		}
		PlayerPrefs.Save();
	}

	public void LoadInBox()
	{
		string prefix_string = GetPrefixeString();

		if(!Singleton<FacebookManager>.Instance.IsLoggedIn()) return;

		Singleton<FacebookManager>.Instance.TrashInBox();

		// Reads back the layout written by SaveInBox: a mail total, then fields indexed from 0.
		int count = PlayerPrefs.GetInt(prefix_string + MAIL_COUNT, 0);
		for(int i = 0; i < count; i ++)
		{
			GameMail mail = new GameMail();
			mail.type = (GameMail.MailType)PlayerPrefs.GetInt(prefix_string + MAIL_TYPE + i.ToString(), 0);
			mail.id = PlayerPrefs.GetString(prefix_string + MAIL_ID + i.ToString(), string.Empty);
			mail.from = PlayerPrefs.GetString(prefix_string + MAIL_FROM + i.ToString(), string.Empty);
			mail.to = PlayerPrefs.GetString(prefix_string + MAIL_TO + i.ToString(), string.Empty);
			mail.text = PlayerPrefs.GetString(prefix_string + MAIL_TEXT + i.ToString(), string.Empty);
			mail.count = PlayerPrefs.GetInt(prefix_string + MAIL_COUNT + i.ToString(), 0);

			Singleton<FacebookManager>.Instance.PushMail(mail);
		}
	}

	public void LoadGameItems()
	{
		string prefix_string = GetPrefixeString();

		// Cleared first because Dictionary.Add throws on a key that already exists.
		GameSetting.owned_items.Clear();

		// Only item types 1 to 4 are loaded, keyed by their type number. A missing count defaults
		// to 5.
		for(int i = 1; i <= 4; i ++)
		{
			GameItem item = new GameItem();

			item.item_type = (GameItem.ItemType)i;
			item.item_name = PlayerPrefs.GetString(prefix_string + ITEM_DATA_NAME + i.ToString(), string.Empty);
			if(i <= 4)
				item.item_count = PlayerPrefs.GetInt(prefix_string + ITEM_DATA_COUNT + i.ToString(), 5);
			else
				item.item_count = PlayerPrefs.GetInt(prefix_string + ITEM_DATA_COUNT + i.ToString(), 0);
			// The consumable flag is stored inverted: 0 means consumable, which is also the
			// default when no value is stored.
			item.consumable = PlayerPrefs.GetInt(prefix_string + ITEM_DATA_CONSUMABLE + i.ToString(), 0) == 0 ? true : false;

			GameSetting.owned_items.Add(i, item);
		}
	}

	public void SaveGameItems()
	{
		string prefix_string = GetPrefixeString();

		// Walks every type below item_max but writes only the keys present in owned_items. The
		// consumable flag uses the same inverted 0/1 encoding that LoadGameItems reads.
		for(int i = 0; i < (int)GameItem.ItemType.item_max; i ++)
		{
			GameItem item = null;
			if(GameSetting.owned_items.ContainsKey(i))
				item = GameSetting.owned_items[i];

			if(item == null)
				continue;

			PlayerPrefs.SetString(prefix_string + ITEM_DATA_NAME + i.ToString(), item.item_name);
			PlayerPrefs.SetInt(prefix_string + ITEM_DATA_COUNT + i.ToString(), item.item_count);
			PlayerPrefs.SetInt(prefix_string + ITEM_DATA_CONSUMABLE + i.ToString(), item.consumable ? 0 : 1);
		}

		PlayerPrefs.Save();
	}

	#endregion

	#endregion

	/// <summary>
	/// The back scene is recorded before the load so that it is already set when the next scene
	/// starts.
	/// </summary>
	public void LoadScene(string backSceneName, string nextSceneName)
	{
		this.backSceneName = backSceneName;
		Application.LoadLevel(nextSceneName);
	}

	public void LevelUpContinue()
	{
		level_select_status = LevelSelectStatus.levelup_play_status;
		this.LoadScene("StartScene", "LevelSelectScene");
	}

	public void RetryPlay()
	{
		level_select_status = LevelSelectStatus.retry_play_status;
		this.LoadScene("StartScene", "LevelSelectScene");
	}

	public void GotoLevelSelectScene()
	{
		level_select_status = LevelSelectStatus.enter_status;
		this.LoadScene("StartScene", "LevelSelectScene");
	}

	#region Heart Methods

	public void LoseHeart()
	{
		// At zero hearts this only clamps the count and does not save.
		if(GameSetting.heart <= 0)
		{
			GameSetting.heart = 0;
			return;
		}

		// The regeneration timer starts when a heart is lost from full. Losing more hearts below
		// full keeps the running timer.
		if(GameSetting.heart >= GameManager.MAX_HEART_COUNT )
			GameSetting.loseTime = DateTime.Now;

		GameSetting.heart -- ;
		UpdateProfileData();
	}

	public void IncreaseHeart()
	{
		// At full, the timer restarts from now and nothing is saved.
		if(GameSetting.heart >= GameManager.MAX_HEART_COUNT )
		{
			GameSetting.loseTime = DateTime.Now;
			return;
		}

		GameSetting.heart ++ ;
		UpdateProfileData();
	}

	public bool IsFullHeart()
	{
		if(GameSetting.heart >= GameManager.MAX_HEART_COUNT )
			return true;
		return false;
	}

	public string GetCurrentHeartState()
	{
		string desc = "Full";

		if(IsFullHeart())
		{
			return "Full";
		}

		// Example: 13.5 minutes since loseTime gives 810,000 % 600,000 = 210,000, so 600,000 -
		// 210,000 = 390,000 remains, shown as "06:30". A clock earlier than loseTime shows
		// "10:00".
		TimeSpan distance = DateTime.Now.Subtract(GameSetting.loseTime);

		int remainTime = 0;
		
		if(distance.TotalMilliseconds >= 0)
		{
			remainTime = (int)(distance.TotalMilliseconds % GameManager.HEART_UPDATETIME);
		}
		else
			remainTime = 0;
		
		remainTime = GameManager.HEART_UPDATETIME - remainTime;
		
		int minute = (remainTime / 60000) % 60;
		int second = (remainTime / 1000) % 60;
		
		desc = string.Format("{0:00}:{1:00}", minute, second);

		return desc;
	}

	public void CheckHeartUpdate()
	{
		TimeSpan distance = DateTime.Now.Subtract(GameSetting.loseTime);

		// A loseTime in the future, for example after the device clock moves back, adds nothing.
		if(distance.TotalMilliseconds < 0) return;

		// Example: 25 minutes since loseTime gives 2 hearts, capped at MAX_HEART_COUNT.
		// The division comes before the cast, as the milliseconds of 25 days or more overflow an int.
		int increaseCount = (int)(distance.TotalMilliseconds / GameManager.HEART_UPDATETIME);
		// Both branches advance loseTime by whole periods only, so the unfinished part of a period
		// carries over. After 25 minutes, 5 minutes count toward the next heart.
		if(GameSetting.heart + increaseCount>= GameManager.MAX_HEART_COUNT && increaseCount > 0)
		{
			GameSetting.heart = GameManager.MAX_HEART_COUNT;
			GameSetting.loseTime = GameSetting.loseTime.AddMilliseconds((double)GameManager.HEART_UPDATETIME * increaseCount);
			UpdateProfileData();
		}
		else if(increaseCount > 0)
		{
			GameSetting.heart += increaseCount;
			GameSetting.loseTime = GameSetting.loseTime.AddMilliseconds((double)GameManager.HEART_UPDATETIME * increaseCount);
			UpdateProfileData();
		}
	}

	public void PurchaseHeart()
	{
		// Returns without any change or message when hearts are full or coins are short.
		if(IsFullHeart()) return;
		
		if(GameSetting.coin >= GameSetting.heart_price)
		{
			GameSetting.coin -= GameSetting.heart_price;
			// IncreaseHeart calls UpdateProfileData, which also saves the coin deduction made just
			// above.
			IncreaseHeart();

            Singleton<GameManager>.Instance.LogScreen("[PurchaseHeart]");

			if(Singleton<FacebookManager>.Instance.IsLoggedIn())
				StartCoroutine(Singleton<FacebookManager>.Instance.UpdateInventoryData());
		}
	}

	public bool IsLackForHeart()
	{
		// Uses the same price comparison as PurchaseHeart, so true means PurchaseHeart would spend
		// nothing.
		if(GameSetting.coin < GameSetting.heart_price) return true;
		return false;
	}

	public bool isRemovedAds()
	{
		// Any positive stored value counts as ads removed.
		if(GameSetting.removedAds <= 0) return false;
		return true;
	}

	#endregion

	#region Purchase Methods

	/// <summary>
	/// Adds the amount as given, with no range check, then saves and syncs.
	/// </summary>
	public void PurchaseCoin(int coin_amount)
	{
		GameSetting.coin += coin_amount;

        Singleton<GameManager>.Instance.LogScreen("[PurchaseCoin : amount = " + coin_amount.ToString() + "]");
		UpdateProfileData();

		if(Singleton<FacebookManager>.Instance.IsLoggedIn())
			StartCoroutine(Singleton<FacebookManager>.Instance.UpdateInventoryData());
	}

	public void PurchasePlayingGameItemUsingCoin(GameItem.ItemType item_type)
	{
		// GameSetting decides both whether the item is affordable and its price. This method only
		// applies the deduction and the increase.
		if(GameSetting.CanPurchaseItemUsingCoin(item_type))
		{
			GameSetting.coin -= GameSetting.GetItemPriceForCoin(item_type);
			GameSetting.IncreaseGameItem(item_type);

            Singleton<GameManager>.Instance.LogScreen("[PurchaseItem : type = " + item_type.ToString() + "]");
			UpdateProfileData();

			if(Singleton<FacebookManager>.Instance.IsLoggedIn())
				StartCoroutine(Singleton<FacebookManager>.Instance.UpdateInventoryData());
		}
	}

	public void PurchasePlayingGameItemUsingDiamond(GameItem.ItemType item_type)
	{
		// Same flow as the coin purchase, but spends diamonds, and no Facebook sync is started
		// here.
		if(GameSetting.CanPurchaseItemUsingDiamond(item_type))
		{
			GameSetting.diamond -= GameSetting.GetItemPriceForDiamond(item_type);
			GameSetting.IncreaseGameItem(item_type);

			Singleton<GameManager>.Instance.LogScreen("[PurchaseItem : type = " + item_type.ToString() + "]");
			UpdateProfileData();
		}
	}

	public void PurchaseNextPackage()
	{
		int curPack = GameSetting.maxPackage;

		if(GameSetting.CanPurchasePackageItem(curPack + 1))
		{
			GameSetting.coin -= GameSetting.GetPackagePrice(curPack + 1);

			GameSetting.maxPackage = curPack + 1;
			// maxLevel becomes the first level of the new package; with 20 levels per package,
			// moving to package 3 gives (3 - 1) * 20 + 1 = 41. The recomputation in
			// UpdateProfileData then agrees with maxPackage.
			GameSetting.maxLevel = (GameSetting.maxPackage - 1) * GameSetting.MAX_LEVELS_IN_PACKAGE + 1;

            LogScreen("[PurchasePack: " + GameSetting.maxPackage.ToString() + " ] -> [LevelUp: " + GameSetting.maxLevel.ToString() + " ]");
            
			UpdateProfileData();

			if(Singleton<FacebookManager>.Instance.IsLoggedIn())
				StartCoroutine(Singleton<FacebookManager>.Instance.UpdateInventoryData());
		}
	}

	#endregion

	#region Tittle and Menu Scene

	public void OnPlayGame()
	{
		
		Singleton<GameManager>.Instance.level_select_status = LevelSelectStatus.enter_status;
		// Loading state is set before the coroutine starts, so level select is disabled from the
		// first frame.
		Singleton<GameManager>.Instance.StartLoadingData();
		
        this.StartCoroutine(PlayGameRoutine());
	}

	/// <summary>
	/// The profile loads synchronously at once. Progress then steps from 0 to 0.99 over 100 frames,
	/// and FinishLoadingData sets it to 1 before the scene switch.
	/// </summary>
	System.Collections.IEnumerator PlayGameRoutine()
	{
		Singleton<GameManager>.Instance.LoadingMessage = "Loading data...";
		
		Singleton<GameManager>.Instance.LoadProfileDataFromLocal();
		
		for(int i = 0; i < 100; i++)
		{
			Singleton<GameManager>.Instance.LoadingProgressValue = i / 100f;
			yield return null;
		}
		
		Singleton<GameManager>.Instance.FinishLoadingData();
		
        // This loads the scene directly rather than through LoadScene, so backSceneName keeps its
        // previous value.
        Application.LoadLevel("LevelSelectScene");
	}

	#endregion
	
	#region Log to analytics
	
	/// <summary>
	/// Sends the text both to Google Analytics as a screen name and to the local log.
	/// </summary>
	public void LogScreen(string log)
	{
		GoogleAnalytics.instance.LogScreen(log.ToString());
		Util.Log(log);
	}
	
	#endregion
}
