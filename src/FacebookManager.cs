/*
 * Runs the game's Facebook session and keeps it in step with the game's own server: SDK setup,
 * login, profile and friend loading, picture downloads, feed and photo posts, heart requests, and
 * an in-memory mail inbox. Control moves through a chain of SDK callbacks: OnInit leads to
 * FBInitCallBack, and OnConnectFacebook leads to LoginCallback; both reach OnLoggedInFB, then
 * UserInfoAPICallback, and finally the FBLoginProcess coroutine. Coroutines and callbacks
 * coordinate through isWaitingFlags: a coroutine sets a named flag to true, starts a request, and
 * yields one frame at a time until the matching callback sets the flag back to false. Results go
 * into GameSetting static fields and GameManager progress and error properties. After init, the
 * CheckInBox coroutine polls the server inbox every 120 seconds and turns heart messages into
 * GameMail entries in InBox.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Facebook;
using Facebook.MiniJSON;

public class FacebookManager : Singleton<FacebookManager>
{
	/// <summary>
	/// Graph API path relative to the signed-in user; DeserializeJSONProfile reads back exactly the
	/// fields requested here (id, email, name, first_name, last_name, picture).
	/// </summary>
	public static readonly string GET_USERPROFILE_URL = "/me?fields=id,email,name,first_name,last_name,picture";
	public static readonly string GET_FRIENDS_URL = "/me/friends?fields=name,picture,id,first_name,last_name";
	public static readonly string PHOTO_URL = "http://games.teldevan.com/PickFlowerGame/Images/icon_135.png";
	
	/// <summary>
	/// Once InviteFriendPopup sets this, later calls to that method return at once; nothing in this
	/// class sets it back to false.
	/// </summary>
	public bool isFirst = false;
	/// <summary>
	/// Keys used in this class are load_friends, load_picture, login_myserver, get_friend_info,
	/// update_inventory, update_all_info, invite_friend, wait_server_send, screen_share,
	/// check_inbox and inbox_msg_remove. Wait loops read a key through the indexer, so each loop
	/// sets its key before reading it; an absent key would throw KeyNotFoundException.
	/// </summary>
	public Dictionary<string,bool> isWaitingFlags = new Dictionary<string, bool>();
	
	/// <summary>
	/// The texture is null when the download reported an error, so receivers may store null.
	/// </summary>
	delegate void LoadPictureCallback(Texture texture,string userId);
	
	// In Box for messages
	public List<GameMail> InBox = new List<GameMail>();
	private GameMail tempMail;
	/// <summary>
	/// Rebuilt on each SendHeart or SendHeartRequest call, holding one outgoing GameMail per target
	/// friend.
	/// </summary>
	private List<GameMail> sendingMails = new List<GameMail>();
	/// <summary>
	/// Server message ids collected by OnCheckMessageCallback; CheckInBox sends a removal for each
	/// one and then empties the list.
	/// </summary>
	private List<string> messageIds= new List<string>();
	
	public FacebookManager()
	{
		
	}
	
	/// <summary>
	/// PlayerPrefs key prefix scoped to the Facebook account, e.g. user id 123 gives
	/// "PickFlower_FB_123_". SaveLoginTime uses it; the other PlayerPrefs code here uses
	/// GameManager.GetPrefixeString instead.
	/// </summary>
	public string GetPrefix()
	{
		return "PickFlower_FB_" + FB.UserId + "_";
	}
	
	public bool IsLoggedIn()
	{
		return FB.IsLoggedIn;
	}
	
	public bool IsInited()
	{
		return FB.IsInitialized;
	}
	
	/// <summary>
	/// The IsInitialized guard makes repeated calls harmless. The flags are cleared only when an
	/// init actually starts, so waits left over from an earlier session do not carry into the new
	/// one.
	/// </summary>
	public void OnInit()
	{
		if(!FB.IsInitialized)
		{
			Util.Log ("Facebook initialize.");
			isWaitingFlags.Clear();
			FB.Init(FBInitCallBack, OnHideUnity);
		}
	}
	
	/// <summary>
	/// A session restored by FB.Init skips the login dialog and goes straight to profile loading.
	/// Inbox polling starts in both cases because CheckInBox itself waits until the user is logged
	/// in and no loading is running.
	/// </summary>
	private void FBInitCallBack ()
	{	
		Util.Log("Enter to SetInit function");
		if (FB.IsLoggedIn) {
			Util.Log ("Already login.");
			Singleton<GameManager>.Instance.StartLoadingData();
			OnLoggedInFB();
		}
		StartCoroutine(CheckInBox());
	}
	
	/// <summary>
	/// Setting Time.timeScale to 0 freezes scaled game time while the SDK overlay hides the game; 1
	/// resumes normal speed.
	/// </summary>
	private void OnHideUnity (bool isGameShown) {
	    Util.Log("OnHideUnity --> isGameShow = " + isGameShown);
	    if (!isGameShown) {
			Time.timeScale = 0;
		} else {
			Time.timeScale = 1;
		}
	}
	
	public void OnConnectFacebook()
	{
		// Loading starts before the branch, so every path must end in FinishLoadingData: the login
		// callbacks on failure, UserInfoAPICallback on a profile error, or FBLoginProcess
		// otherwise.
		Singleton<GameManager>.Instance.StartLoadingData();
		if(!FB.IsLoggedIn)
		{
			Util.Log ("[Facebook]: Call FB.Login");
			Singleton<GameManager>.Instance.LoadingMessage = "Connecting to facebook...";
			Singleton<GameManager>.Instance.LoadingProgressValue = 0.1f;
			FB.Login("public_profile,user_friends,email,publish_actions",LoginCallback);
		}
		else
		{
			Util.Log ("[Facebook]: Already LoggedIn");
			OnLoggedInFB();
		}
	}
	
	private void LoginCallback(FBResult result)
    {
		// Cleared first so that an error from an earlier attempt does not outlive a successful
		// login.
		Singleton<GameManager>.Instance.ErrorMessage = string.Empty;
		Util.Log ("[Facebook]: LoginCallback");
        // There are two failure routes: the SDK reports an error, or it reports none but no
        // session exists. Both set the same message and end loading.
        if (result.Error != null) {
            Util.Log ("[Facebook Error]: Failed Login");
			Singleton<GameManager>.Instance.ErrorMessage = "Facebook login failed !";
			Singleton<GameManager>.Instance.FinishLoadingData();
			return;
		}
        // Get Basic Information
		if(FB.IsLoggedIn)
		{
			Util.Log ("[Facebook]: Success Login");
			OnLoggedInFB();
		}
		else
		{
			Util.LogError ("[Facebook Error]: Failed Login");
			Singleton<GameManager>.Instance.ErrorMessage = "Facebook login failed !";
			Singleton<GameManager>.Instance.FinishLoadingData();
			Util.Log ( "Finish Loading " + Singleton<GameManager>.Instance.IsLoadingData);
		}
    }
	
	private void OnLoggedInFB()
	{
		// Starts the profile step at 20% progress; UserInfoAPICallback continues the chain.
		Util.Log ("[Facebook logged in] : ID = " + FB.UserId);
        Singleton<GameManager>.Instance.LoadingMessage = "Loading user information...";
		Singleton<GameManager>.Instance.LoadingProgressValue = 0.2f;
		FB.API(GET_USERPROFILE_URL, Facebook.HttpMethod.GET, UserInfoAPICallback);
    }
	
	private void UserInfoAPICallback(FBResult result)
	{
		Singleton<GameManager>.Instance.ErrorMessage = string.Empty;
		if (result.Error != null) {
            Util.LogError("Failed to get user information: " + result.Error);
			Singleton<GameManager>.Instance.ErrorMessage = "Failed to get user information";
			Singleton<GameManager>.Instance.FinishLoadingData();
		} else {
			// DeserializeJSONProfile always fills email, falling back to an address built from the
			// id. first_name, last_name and picture are present only if the response held them,
			// and the indexers below throw KeyNotFoundException for any that are absent.
			Dictionary<string,string> dict = DeserializeJSONProfile(result.Text);
			GameSetting.user_id = dict["id"];
			GameSetting.user_first_name = dict["first_name"];
			GameSetting.user_last_name = dict["last_name"];
			GameSetting.user_email = dict["email"];
			GameSetting.user_photo_url = dict["picture"];
			Singleton<GameManager>.Instance.LoadingProgressValue = 0.3f;
					
			Util.Log("[Load FB profile information] --> ( id : " + GameSetting.user_id + " , first name : " +  GameSetting.user_first_name + " , last name : " + GameSetting.user_last_name + " , user email : " + GameSetting.user_email + " , user photo url : " + GameSetting.user_photo_url + " ) ");
			
			// Only a successful profile read reaches the long login sequence; the error branch
			// above ends loading instead.
			StartCoroutine(FBLoginProcess());
		}		
	}
	
	/// <summary>
	/// Runs the login steps in order, advancing progress from 0.6 to 0.9 to 1.0: local profile and
	/// inbox, friend list, own picture, server login/register, friend info from the server, then a
	/// first-login reward. Each wait loop stops the sequence and finishes loading if the user logs
	/// out while it waits.
	/// </summary>
	IEnumerator FBLoginProcess()
	{							
		Singleton<GameManager>.Instance.LoadProfileDataFromLocal();
		Singleton<GameManager>.Instance.LoadInBox();
		Singleton<GameManager>.Instance.LoadingProgressValue = 0.6f;
		Singleton<GameManager>.Instance.LoadingMessage = "Loading friend's score...";
				
		// Set before the request so that the callback's reset cannot be overwritten. An error in
		// the friend request also clears this flag, so the steps below still run.
		isWaitingFlags["load_friends"] = true;
		LoadFBFriends();
		while(isWaitingFlags["load_friends"])
		{
			if(!FB.IsLoggedIn) {
				Singleton<GameManager>.Instance.FinishLoadingData();
				yield break;
			}
			yield return null;
		}
	
			
		// The picture request below sets load_picture, but nothing in this sequence waits on it.
		// The texture arrives later through OnLoadUserPhotoCallback. GetPictureURL("me",64,64)
		// gives "/me/picture?width=64&height=64&redirect=false".
		Singleton<GameManager>.Instance.LoadingMessage = "Loading player's image...";
		Singleton<GameManager>.Instance.LoadingProgressValue = 0.9f;
		
		// Load My Profile Photo
		isWaitingFlags["load_picture"] = true;
		// Load Picture
		LoadPictureAPI(GetPictureURL("me",64,64), FB.UserId, new LoadPictureCallback(OnLoadUserPhotoCallback));
		
		// Registeration to my server		
		Util.Log ("----------- Login and Register to my server" + GameSetting.maxLevel);
		// Built after LoadProfileDataFromLocal, so it carries the locally stored levels, records
		// and inventory.
		string jsonData = CreateLoginRegisterJsonData();
		Util.Log ("Sending JSON data for login = " + jsonData);
		isWaitingFlags["login_myserver"] = true;
		// Yielding on StartCoroutine waits for the LoginRegister coroutine itself. The loop then
		// also waits until ServerLoginCallback clears login_myserver.
		yield return StartCoroutine(ServerManager.Instance.LoginRegister(jsonData,ServerLoginCallback));	
		while(isWaitingFlags["login_myserver"])
		{
			if(!FB.IsLoggedIn) {
				Singleton<GameManager>.Instance.FinishLoadingData();
				yield break;
			}
			yield return null;
		}
	
		// ServerManager.error is non-empty after a failed request, or after ServerLoginCallback
		// rejected a reply that was not a JSON object. In that case the session is logged out and
		// loading ends at 100%.
		if(!string.IsNullOrEmpty(ServerManager.error))
		{
			Singleton<FacebookManager>.Instance.LogOutFacebook();
			Singleton<GameManager>.Instance.LoadingMessage = "Finished Loading...";
			Singleton<GameManager>.Instance.LoadingProgressValue = 1.0f;
			Singleton<GameManager>.Instance.FinishLoadingData();
			yield break;
		}
			
		Util.Log("----------- get friend's information from my server. --- " + GameSetting.friendInfoList.Count);
		
		// Sends one object per friend, e.g. friends 11 and 22 give a list like
		// [{"id":"11"},{"id":"22"}] after serialization.
		List<object> friendIds = new List<object>();
		foreach(KeyValuePair<string, FriendInfo> pair in GameSetting.friendInfoList)
		{
			FriendInfo friendInfo = pair.Value;			
			Dictionary<string,object> friendId = new Dictionary<string, object>();			
			friendId.Add("id", pair.Key);
			friendIds.Add(friendId);
		}
		jsonData = Json.Serialize(friendIds);
		Util.Log_FB ( jsonData );
		isWaitingFlags["get_friend_info"] = true;
		// This coroutine is not yielded on; the loop below waits on the flag that
		// ServerGetFriendInfo clears.
		StartCoroutine(ServerManager.Instance.GetUserInfoList(jsonData,ServerGetFriendInfo));
		while(isWaitingFlags["get_friend_info"])
		{
			if(!FB.IsLoggedIn) {
				Singleton<GameManager>.Instance.FinishLoadingData();
				yield break;
			}
			yield return null;
		}

		if(!string.IsNullOrEmpty(ServerManager.error))
		{
			Singleton<FacebookManager>.Instance.LogOutFacebook();
			Singleton<GameManager>.Instance.LoadingMessage = "Finished Loading...";
			Singleton<GameManager>.Instance.LoadingProgressValue = 1.0f;
			Singleton<GameManager>.Instance.FinishLoadingData();
			yield break;
		}
		
		// Update Inventory
		if(GameSetting.isFirstFBLogin == 0 && FacebookManager.Instance.IsLoggedIn())
		{
			// Paid once per account state: isFirstFBLogin moves from 0 to 1, so later logins skip
			// this block. The coin and diamond rewards are added before the profile and inventory
			// updates are sent through GameManager.
			GameSetting.isFirstFBLogin = 1;
			GameSetting.coin += GameSetting.FB_LOGIN_REWARD_COIN;
			GameSetting.diamond += GameSetting.FB_LOGIN_REWARD_DIAMOND;
			Singleton<GameManager>.Instance.UpdateProfileData();
			Singleton<GameManager>.Instance.UpdateInventoryWithFB();
		}		
					
		Singleton<GameManager>.Instance.LoadingMessage = "Finished Loading...";
		Singleton<GameManager>.Instance.LoadingProgressValue = 1.0f;
		Singleton<GameManager>.Instance.FinishLoadingData();
		
		yield return null;
	}

	public void LoadFBFriends()
	{
		Util.Log("Load facebook friends");
		// Requests the same friend fields as GET_FRIENDS_URL, in a different order.
		FB.API("/me/friends?fields=name,first_name,last_name,picture,id",Facebook.HttpMethod.GET,FriendListAPICallback);
	}
	
	private void FriendListAPICallback(FBResult result)
	{
		Util.Log ("Receive friend list");
		if(result.Error != null)
		{
			// The flag is cleared so FBLoginProcess stops waiting, and loading is finished here as
			// well.
			Util.LogError("Receive friend list success - "+result.Error);
			Singleton<GameManager>.Instance.ErrorMessage = result.Error;
			isWaitingFlags["load_friends"] = false;
			Singleton<GameManager>.Instance.FinishLoadingData();
			return;
		}
		StartCoroutine(LoadFriendInfo(result.Text));
	}
	
	IEnumerator LoadFriendInfo(string response)
	{
		// StartCoroutine runs this body up to its first yield at once, so the friend list is
		// rebuilt and load_friends is cleared before FriendListAPICallback returns.
		List<object> friendList = DeserializeJSONFriends(response);
		GameSetting.friendInfoList.Clear();
		foreach(object friendObject in friendList)
		{
			Dictionary<string, object> friendProfile = friendObject as Dictionary<string, object>;
			
			// Each entry needs an id: GetFriendProfileInfo returns null without one, and a
			// repeated id makes Add throw ArgumentException.
			FriendInfo friendInfo = GetFriendProfileInfo(friendProfile);
			
			GameSetting.friendInfoList.Add(friendInfo.user_id,friendInfo);
			
			// Load Picture
			isWaitingFlags["load_picture"] = true;
			// Picture requests run in parallel and all share one load_picture flag, so the flag
			// goes false when the first picture arrives, not the last.
			LoadPictureAPI(GetPictureURL(friendInfo.user_id,64,64), friendInfo.user_id, new LoadPictureCallback(OnLoadUserPhotoCallback));
		}
	
		isWaitingFlags["load_friends"] = false;
		
		yield return null;
	}
	
	private void UpdateInvenCallBack(string result)
	{
		// Both branches clear update_inventory. Only the error branch copies ServerManager.error
		// into GameManager.ErrorMessage.
		if(!string.IsNullOrEmpty(ServerManager.error))
		{
			Util.LogError("Receive friend list success - "+ result);
			Singleton<GameManager>.Instance.ErrorMessage = ServerManager.error;
			isWaitingFlags["update_inventory"] = false;
			return;
		}
		else
		{
			isWaitingFlags["update_inventory"] = false;
		}
	}
	
	/// <summary>
	/// Callers can yield on this coroutine, or poll update_inventory, which UpdateInvenCallBack
	/// clears once the server has answered.
	/// </summary>
	public IEnumerator UpdateInventoryData()
	{
		string jsonData = CreateUpdateItemJsonData();
		Util.Log ("Sending JSON data for update inventory = " + jsonData);
		isWaitingFlags["update_inventory"] = true;
		yield return StartCoroutine(ServerManager.Instance.UpdateItem(jsonData,UpdateInvenCallBack));
	}
	
	public IEnumerator UpdateAllInformation()
	{
		// Sends the same full payload as login, with records, inventory and achievements, but to
		// UpdateAllInfo.
		string jsonData = CreateLoginRegisterJsonData();
		Util.Log ("Sending JSON data for login = " + jsonData);
		isWaitingFlags["update_all_info"] = true;
		yield return StartCoroutine(ServerManager.Instance.UpdateAllInfo(jsonData,UpdateAllInfoCallBack));
	}
	
	private void UpdateAllInfoCallBack(string result)
	{
		if(!string.IsNullOrEmpty(ServerManager.error))
		{
			Util.LogError("Receive friend list success - "+ result);
			Singleton<GameManager>.Instance.ErrorMessage = ServerManager.error;
			isWaitingFlags["update_all_info"] = false;
			return;
		}
		else
		{
			isWaitingFlags["update_all_info"] = false;
		}
	}
	
	public void LogOutFacebook()
	{
		Util.Log ("Log out facebook.");
		// Logging out also ends any FBLoginProcess wait loop on its next frame, since those loops
		// check FB.IsLoggedIn.
		if(FB.IsLoggedIn)
			FB.Logout();
	}
	
	public void OnBragToFriends()
	{
		Util.Log ("Facebook brag to friend");
		
		// Posts only if no brag time is stored, or if the elapsed time in milliseconds is at least
		// BRAG_INTERVAL. Example: a brag stored two hours ago gives ms = 7,200,000, so this call
		// posts only if BRAG_INTERVAL is at most that.
		string prefix = Singleton<GameManager>.Instance.GetPrefixeString();
		bool isFirstEvent = false;
		if(!PlayerPrefs.HasKey(prefix + GameManager.LAST_BRAG))
		{
			isFirstEvent = true;
		}
		else
		{
			// The time is written with DateTime.ToString and read with Convert.ToDateTime, both in
			// the current culture. If parsing fails, the catch uses now, so ms is about 0 and this
			// call posts only if BRAG_INTERVAL is zero or less.
			string strTime = PlayerPrefs.GetString(prefix + GameManager.LAST_BRAG,System.DateTime.Now.ToString());
			try
			{
			   System.DateTime dateTime = System.Convert.ToDateTime(strTime);
			   GameSetting.lastBragTime = dateTime;
			}
			catch (Exception e)
			{
				GameSetting.lastBragTime = System.DateTime.Now;
			    Util.LogError (e.ToString());
			}
			System.TimeSpan diff = System.DateTime.Now - GameSetting.lastBragTime;
			double ms = diff.TotalMilliseconds;
			if(ms >= GameManager.BRAG_INTERVAL)
			    isFirstEvent = true;
		}
		
		if(isFirstEvent)
		{
			FB.Feed(
				string.Empty,
		    	"http://apps.samsung.com/earth/topApps/topAppsDetail.as?productId=000000911620",
		    	"Pick Flower",
		    	" I just played PickFlower game. friends! Did you played this game ?",
		    	string.Empty,
		    	PHOTO_URL,
		    	string.Empty,
		    	string.Empty,
				string.Empty,
				string.Empty 
			);
			
			// Stored right after FB.Feed is called. No callback is passed to Feed, so the time is
			// recorded whether or not the dialog ends in a post.
			PlayerPrefs.SetString(prefix + GameManager.LAST_BRAG, System.DateTime.Now.ToString());
			PlayerPrefs.Save();
		}
	}
	
	public void InviteFriendPopup()
	{
		// The isFirst gate stops all calls after the first, even before the time check below.
		if(isFirst) return;
		
		isFirst = true;
		
		Util.Log ("Facebook invite to friend");
		
		string prefix = Singleton<GameManager>.Instance.GetPrefixeString();
		
		bool isFirstEvent = false;
		if(!PlayerPrefs.HasKey(prefix + GameManager.LAST_INVITE_TIME))
		{
			isFirstEvent = true;
		}
		else
		{
			string strTime = PlayerPrefs.GetString(prefix + GameManager.LAST_INVITE_TIME,System.DateTime.Now.ToString());
			try
			{
			   System.DateTime dateTime = System.Convert.ToDateTime(strTime);
			   GameSetting.lastInvitePopupTime = dateTime;
			}
			catch (Exception e)
			{
				GameSetting.lastInvitePopupTime = System.DateTime.Now;
			    Util.LogError (e.ToString());
			}
			System.TimeSpan diff = System.DateTime.Now - GameSetting.lastInvitePopupTime;
			double ms = diff.TotalMilliseconds;
			// Same millisecond comparison as in OnBragToFriends, this time against INVITE_INTERVAL
			// and the LAST_INVITE_TIME key.
			if(ms >= GameManager.INVITE_INTERVAL)
			    isFirstEvent = true;
		}
		
		if(isFirstEvent)
		{			
			InviteFriendWithMe();
			PlayerPrefs.SetString(prefix + GameManager.LAST_INVITE_TIME, System.DateTime.Now.ToString());
			PlayerPrefs.Save();
		}
	}
	
	public void InviteFriendWithMe()
	{
		// Overwrites every selector field before each use, including the "app_users" filter
		// default. The empty filter and empty max mean no filter and no recipient limit in
		// CallAppRequestAsFriendSelector.
		isWaitingFlags["invite_friend"] = true;
		
		FriendSelectorTitle = "Play PickFlower game with me!";
		FriendSelectorMessage = "PickFlower Game is very funny! please play with me.";
		FriendSelectorFilters = string.Empty;
		FriendSelectorData = "{}";
		FriendSelectorExcludeIds = string.Empty;
		FriendSelectorMax = string.Empty;
		
		CallAppRequestAsFriendSelector(InviteFriendCallback);
	}
	
	/// <summary>
	/// Defaults read by CallAppRequestAsFriendSelector; InviteFriendWithMe replaces all of them
	/// before the request.
	/// </summary>
	public string FriendSelectorTitle = "Play PickFlower game with me!";
	public string FriendSelectorMessage = "";
	public string FriendSelectorFilters = "[\"app_users\"]";
	public string FriendSelectorData = "{}";
	public string FriendSelectorExcludeIds = "";
	public string FriendSelectorMax = "";
	
	/// <summary>
	/// SendHeart and SendHeartRequest fill these fields. DirectRequestTo is a comma-separated id
	/// list that CallAppRequestAsDirectRequest splits.
	/// </summary>
	public string DirectRequestTitle = "";
	public string DirectRequestMessage = "Herp";
	private string DirectRequestTo = "";

	private void InviteFriendCallback( FBResult result )
    {
		Util.Log_FB ("Invite friend callback.");
		if (result != null) {
			// An error answer may carry no JSON: it reads as an empty answer.
			var responseObject = Json.Deserialize(result.Text) as Dictionary<string, object> ?? new Dictionary<string, object>();
			object obj = 0;
			// The "cancelled" key is checked before "request". The flag is cleared below in every
			// case, including a null result.
			if (responseObject.TryGetValue ("cancelled", out obj)) {
				Util.Log_FB("Request cancelled");
			} else if (responseObject.TryGetValue ("request", out obj)) {
				Util.Log_FB("Request sent");
			}
		}
		isWaitingFlags["invite_friend"] = false;
    }
	
	public IEnumerator SendHeartRequest(string[] friendIds)
	{		
		// An empty array resets the send state and stops before any server or Facebook request.
		if(friendIds.Length <= 0)
		{
			isWaitingFlags["wait_server_send"] = false;
			sendingMails.Clear();
			tempMail = null;
			yield break;
		}
		
		string friend_list = string.Empty;
		
		sendingMails.Clear();
		for(int i=0;i<friendIds.Length;i++)
		{
			// Builds the Facebook recipient list, e.g. ["11","22"] gives "11,22,", and the
			// Substring below trims it to "11,22". SaveHeartRequestTime records the request per
			// friend before anything is sent.
			friend_list += friendIds[i] + ",";
			GameMail heartRequestMail = MakeSendMailForRequest(friendIds[i],1); 
			sendingMails.Add(heartRequestMail);
			Singleton<GameManager>.Instance.SaveHeartRequestTime(heartRequestMail.to);
		}
				
		isWaitingFlags["wait_server_send"] = true;
		
		// One server message covers all friends: it takes type, from, count and text from a mail
		// built for the first id, since those values are the same for every target and only "to"
		// differs.
		GameMail heartRequest = MakeSendMailForRequest(friendIds[0],1); 
		StartCoroutine(ServerManager.Instance.SendMessage(GameMail.MailTypeToString(heartRequest.type),heartRequest.from,friendIds,heartRequest.count,heartRequest.text,SendHeartRequestServerCallback));
		
		// No logout check here; the loop ends only when SendHeartRequestServerCallback clears the
		// flag.
		while(isWaitingFlags["wait_server_send"])
		{
			yield return null;
		}
	
		// Send the request for heart to facebook friend list
		if(friendIds.Length>0)
		{
			// The length check above is always true at this point, since empty arrays returned
			// earlier. An array holding only an empty id leaves friend_list empty, and
			// CallAppRequestAsDirectRequest then throws ArgumentException.
			friend_list = friend_list.Substring(0,friend_list.Length-1);
			DirectRequestTitle = "Please give me heart!";
			DirectRequestMessage = "Now, I want you to give me heart.";
			DirectRequestTo = friend_list;
			
			CallAppRequestAsDirectRequest(SendHeartRequestFBCallback);
			
			isWaitingFlags["wait_server_send"] = false;
		}
	}
	
	private void SendHeartRequestServerCallback (string result)
	{
		Util.Log_FB (result);
		tempMail = null;
		isWaitingFlags["wait_server_send"] = false;
	}
	
	
	private void SendHeartRequestFBCallback (FBResult result)
	{
		Util.Log_FB ("Sent mail for heart request - "+result.Error);
	}
	
	public IEnumerator SendHeart(string[] friendIds)
	{		
		// Same shape as SendHeartRequest, with send_heart mails and no SaveHeartRequestTime. It
		// does not wait for the server: the Facebook request goes out right away, and the flag is
		// cleared at once, then again by SendHeartServerCallback.
		if(friendIds.Length <= 0)
		{
			isWaitingFlags["wait_server_send"] = false;
			sendingMails.Clear();
			tempMail = null;
			yield break;
		}
		
		string friend_list = string.Empty;
		
		sendingMails.Clear();
		for(int i=0;i<friendIds.Length;i++)
		{
			friend_list += friendIds[i] + ",";
			GameMail heartRequestMail = MakeSendMailForSendRequest(friendIds[i],1); 
			sendingMails.Add(heartRequestMail);
		}
		
		
		isWaitingFlags["wait_server_send"] = true;
		
		GameMail heartRequest = MakeSendMailForSendRequest(friendIds[0],1); 
		StartCoroutine(ServerManager.Instance.SendMessage(GameMail.MailTypeToString(heartRequest.type),heartRequest.from,friendIds,heartRequest.count,heartRequest.text,SendHeartServerCallback));
		
		if(friendIds.Length>0)
		{
			friend_list = friend_list.Substring(0,friend_list.Length-1);
			DirectRequestTitle = "I gave you a heart!";
			DirectRequestMessage = "Here is a heart for you.";
			DirectRequestTo = friend_list;
			
			CallAppRequestAsDirectRequest(SendHeartFBCallback);
			
			isWaitingFlags["wait_server_send"] = false;
		}
	}
	
	private void SendHeartServerCallback (string result)
	{
		Util.Log (result);
		isWaitingFlags["wait_server_send"] = false;
	}
	
	
	private void SendHeartFBCallback (FBResult result)
	{
		Util.Log ("Sent mail for heart sending - ");
	}
	
	public void PostScore(int maxlevel)
	{
		Dictionary<string,string> param = new Dictionary<string, string>();
		
		// The level number is posted as the user's score; the reply is only logged.
		param["score"] = maxlevel.ToString();

		FB.API("/me/scores", Facebook.HttpMethod.POST, PostScoreCallBack, param);
	}
	
	private void PostScoreCallBack(FBResult result)
	{
		Util.Log ("Result:" + result.Text);
	}

	// ScreenShare
	public void ScreenShare()
	{
		// screen_share stays true until TakeScreenshotCallback runs, whatever the result of the
		// upload.
		string title = "PickFlower";
		string message = "Wow! I am playing this game.";
		isWaitingFlags["screen_share"] = true;
		StartCoroutine(TakeScreenshot(title,message));
				
	}
	
	public void FBShare()
	{
		Util.Log ("Facebook share to friend");
		
		// Posts a feed story and then starts the screenshot upload, so one share makes two posts.
		FB.Feed(
			string.Empty,
		    "https://play.google.com/store/apps/details?id=com.melbeno.pickflower",
		    "Pick Flower",
		    " I just played PickFlower game. friends! Did you played this game ?",
		    string.Empty,
		    PHOTO_URL,
		    string.Empty,
		    string.Empty,
			string.Empty,
			string.Empty 
		);
		
		ScreenShare();
	}
	
	public IEnumerator TakeScreenshot(string title, string message)
	{
		// ReadPixels must run after rendering ends, or it may read an unfinished frame.
		yield return new WaitForEndOfFrame();
		
		int width = Screen.width;
		int height = Screen.height;
		// RGB24 keeps no alpha channel. The texture is destroyed as soon as it has been encoded to
		// PNG, since only the bytes are needed.
		Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
		
		tex.ReadPixels( new Rect(0, 0, width, height), 0, 0);
		tex.Apply();
		
		byte[] screenshot = tex.EncodeToPNG();
		Destroy(tex);
		
		WWWForm wwwForm = new WWWForm();
		wwwForm.AddBinaryData("image", screenshot, "screenshare.png");
		// Only the PNG and the message go into the form; the title argument is not added.
		wwwForm.AddField("message", message);
		
		FB.API("me/photos", Facebook.HttpMethod.POST, TakeScreenshotCallback, wwwForm);
	}
	
	private void TakeScreenshotCallback(FBResult result)
	{
		isWaitingFlags["screen_share"] = false;
	}
	
	// Save the facebook login time
	public void SaveLoginTime()
	{
		// The value is written in the current culture's DateTime format, under a key scoped by
		// GetPrefix to the Facebook account.
		string prefix = GetPrefix();
		PlayerPrefs.SetString(prefix + GameManager.FB_LOGIN_TIME, DateTime.Now.ToString());
		PlayerPrefs.Save();
		Util.Log ("Save facebook login time = " + DateTime.Now);
	}
	
	public IEnumerator CheckInBox()
	{
		// Never exits. Each pass waits 120 seconds and does work only while the user is logged in
		// and no loading is in progress.
		while(true)
		{
			if(IsLoggedIn() && !Singleton<GameManager>.Instance.IsLoadingData)
			{
				isWaitingFlags["check_inbox"] = true;
				
				// The yield waits for the MessageCheck coroutine; the loop below then waits until
				// OnCheckMessageCallback clears check_inbox.
				yield return StartCoroutine(ServerManager.Instance.MessageCheck(FB.UserId, OnCheckMessageCallback));
				
				while(isWaitingFlags["check_inbox"])
				{
					yield return null;
				}
				
				// A server error skips this check's removals; the inbox is checked again at the next poll.
				if(!string.IsNullOrEmpty(ServerManager.error))
				{
					yield return new WaitForSeconds(120);
					continue;
				}
				
				// Remove all messages from server
				for(int i=0;i<messageIds.Count;i++)
				{
					isWaitingFlags["inbox_msg_remove"] = true;
					
					Util.Log ("Sending message = " + messageIds[i]);
					yield return StartCoroutine(ServerManager.Instance.MessageRemove(FB.UserId, messageIds[i], OnMessageRemoveRoutine));
				}				
				// Emptied so the next poll starts with no pending ids; OnCheckMessageCallback also
				// clears the list before filling it.
				messageIds.Clear();
			}			
			yield return new WaitForSeconds(120);
		}
	}
	
	private void OnMessageRemoveRoutine(string result)
	{
		Util.Log (result);
		isWaitingFlags["inbox_msg_remove"] = false;
	}
	
	private void OnCheckMessageCallback(string result)
	{
		// An empty reply, or JSON that is not a list, adds nothing but still clears check_inbox so
		// CheckInBox can continue.
		if (string.IsNullOrEmpty(result))
		{
			isWaitingFlags["check_inbox"] = false;
			return;
		}
		List<object> messages = Json.Deserialize(result) as List<object>;	
		messageIds.Clear();
		if(messages != null)
		{
			for(int i=0;i<messages.Count;i++)
			{
				// Each item must be an object with id, type, from_id, count and text, where count
				// parses as an int; otherwise the cast, indexer or int.Parse throws.
				Dictionary<string,object> item = (Dictionary<string,object>)messages[i];	
				Util.Log( "id :" + item["id"]);										
				Util.Log( "type :" + item["type"]);										
				Util.Log( "from_id :" + item["from_id"]);										
				Util.Log( "count :" + item["count"]);										
				Util.Log( "text :" + item["text"]);	
				
				string from_id = item["from_id"].ToString();
				int count = int.Parse(item["count"].ToString());
				string text = item["text"].ToString();
				// Every id is queued for removal, whatever its type, including types other than
				// heartsend and heartrequest and mails that PushMail rejects as duplicates.
				messageIds.Add(item["id"].ToString());
				
				if(item["type"].ToString() == "heartsend")
				{
					PushHeartReceivedMail(item["id"].ToString(),from_id,count,text);
				}
				else if(item["type"].ToString() == "heartrequest")
				{
					PushHeartConfirmMail(item["id"].ToString(),from_id,count,text);
				}
			}
		}
		
		isWaitingFlags["check_inbox"] = false;
	}
	
	
	public Dictionary<string,string> DeserializeJSONProfile(string response)
	{
      	// A reply that is not a JSON object leaves responseObject null, and the first TryGetValue
      	// throws.
      	var responseObject = Json.Deserialize(response) as Dictionary<string,object>;
		
		object obj;
		Dictionary<string,string> result = new Dictionary<string, string>();
		if(responseObject.TryGetValue("id",out obj))
		{
		    result["id"] = (string)obj;
		}
		
		if(responseObject.TryGetValue("name",out obj))
		{
		    result["name"] = (string)obj;
		}
		
		if(responseObject.TryGetValue("email",out obj))
		{
		    result["email"] = (string)obj;
		}
		else
		    result["email"] = result["id"] + "@m.facebook.com";
		
		if(responseObject.TryGetValue("first_name",out obj))
		{
		    result["first_name"] = (string)obj;
		}
		
		if(responseObject.TryGetValue("last_name",out obj))
		{
		    result["last_name"] = (string)obj;
		}
		
		if(responseObject.TryGetValue("picture",out obj))
		{
			// The picture comes back nested as picture.data.url, and only that url string is kept.
			var picture = obj as Dictionary<string,object>;						
			var dataObj = picture["data"] as Dictionary<string,object>;			
			string pictureURL = (string)dataObj["url"];			
			result["picture"] = pictureURL;
		}
		
		return result;		
	}
	
	public string GetPictureURL(string facebookID, int? width = null, int? height = null, string type = null)
	{
		string url = string.Format("/{0}/picture", facebookID);
		// "&redirect=false" is always appended, so the query is never empty, and Substring(1)
		// drops the leading '&'. Example: ("me",64,64) gives
		// "/me/picture?width=64&height=64&redirect=false", and no sizes give
		// "/me/picture?redirect=false". With redirect=false the Graph API returns JSON holding the
		// URL rather than the image.
		string query = (width == null ? string.Empty : "&width=" + width.ToString()) + (height == null ? string.Empty : "&height=" + height.ToString()) + (type == null ? string.Empty : "&type=" + type) + "&redirect=false";
		if(query != string.Empty)
			url = url + "?" + query.Substring(1);
		return url;
	}
	
	private IEnumerator LoadPictureEnumerator(string url, string userId, LoadPictureCallback callback)
	{
		// Downloads the image from the resolved URL; on error the callback receives a null texture
		// for the same user id.
		WWW www = new WWW(url);
		yield return www;
		
		if (www.error != null)
		{
		    // let the callback know there was no url;
			Util.Log_FB (www.error);
		    callback(null,userId);
		    yield break;
		}
		
		callback(www.texture,userId);
	}
	
	private void LoadPictureAPI(string url, string userId, LoadPictureCallback callback)
	{		
		// Works in two steps: a Graph call returns JSON with the picture URL, and then
		// LoadPictureEnumerator downloads the image. On a Graph error only a log line is written,
		// the callback never runs, and load_picture is not cleared for this request.
		FB.API(url, Facebook.HttpMethod.GET,
		(result) =>
		{				
		    if (result.Error != null)
		    {
		        Util.LogError(result.Error);
		        return;
		    }
			
			string _url = DeserializePictureURLString(result.Text);
		    
			StartCoroutine(LoadPictureEnumerator(_url, userId, callback));
		});
	}
	
	public static string DeserializePictureURLString(string response)
	{
		return DeserializePictureURLObject (Json.Deserialize(response));
	}
	
	public static string DeserializePictureURLObject(object pictureObj)
	{
		// Expects an object with a "data" object; any other shape throws InvalidCastException. It
		// returns null if "data" holds no url.
		var picture = (Dictionary<string,object>)((Dictionary<string,object>)pictureObj)["data"];
		object url;
		if(picture.TryGetValue("url",out url))
		{
			return (string)url;
		}
		return null;
	}
	
	private void LoadPictureURL(string url, string userId, LoadPictureCallback callback)
	{
		// Downloads from a URL that is already known, skipping the Graph lookup that
		// LoadPictureAPI performs.
		StartCoroutine(LoadPictureEnumerator(url, userId, callback));
	}
	
	private void OnLoadUserPhotoCallback(Texture texture, string userId)
	{
		// A texture for the user's own id goes to GameSetting.userPhotoTexture. Friend ids go to
		// the matching FriendInfo, and ids not in friendInfoList are dropped.
		if(userId == GameSetting.user_id)
		{
			GameSetting.userPhotoTexture = texture;
		}
		else
		{
			FriendInfo friendInfo = null;
			if(GameSetting.friendInfoList.TryGetValue(userId, out friendInfo))
			{
				friendInfo.user_photo_texture = texture;
				GameSetting.friendInfoList[userId] = friendInfo;
			}	
		}
		
		isWaitingFlags["load_picture"] = false;

	}
	
	// Friend List - JSON
	public List<object> DeserializeJSONFriends(string response)
	{
      	// Returns the "data" array, or an empty list if it is absent. A reply that is not a JSON
      	// object makes TryGetValue throw.
      	var responseObject = Json.Deserialize(response) as Dictionary<string,object>;
		
		object obj;
		List<object> result = new List<object>();
		if(responseObject.TryGetValue("data",out obj))
		{
		    result = (List<object>)obj;
		}
		return result;
	}
	
	public FriendInfo GetFriendProfileInfo(object friendObject)
	{
		// Returns null for input that is not an object or has no id; the name and picture fields
		// are optional.
		FriendInfo friendInfo = null;
		object obj;
		
		var friend = friendObject as Dictionary<string,object>;
		if(friend != null)
		{
			if(friend.TryGetValue("id",out obj))
			{
				friendInfo = new FriendInfo();
				friendInfo.user_id = (string)obj;				
			}
			else return null;
			
			if(friend.TryGetValue("first_name",out obj))
			{
				friendInfo.user_first_name = (string)obj;				
			}
			
			if(friend.TryGetValue("last_name",out obj))
			{
				friendInfo.user_last_name = (string)obj;				
			}
			
			if(friend.TryGetValue("picture",out obj))
			{
				var picture = obj as Dictionary<string,object>;						
				var dataObj = picture["data"] as Dictionary<string,object>;			
				friendInfo.user_photo_url = (string)dataObj["url"];				
			}					
		}
		
		if(friendInfo != null)
			Util.Log("[FB FriendInfo] : id = "+friendInfo.user_id + ", first_name = " + friendInfo.user_first_name + ", last_name = " + friendInfo.user_last_name + ", picture_url = " + friendInfo.user_photo_url);
		
		return friendInfo;
	}
	
	private string CreateLoginRegisterJsonData()
	{
		Dictionary<string, object> arrayItem;
		
		// Builds the login and update payload: user id, email, max_level, records, inventory and
		// achievements.
		Dictionary<string,object> user = new Dictionary<string,object>();
		user.Add("id",GameSetting.user_id);
		user.Add("email",GameSetting.user_email);
		user.Add("max_level",GameSetting.maxLevel);
		
		List<object> list_records = new List<object>();
		
			// One record per level from 1 to maxLevel, with zeros where no record exists. Example:
			// maxLevel 3 with only level 1 played gives levels "1", "2" and "3", with level 2 and
			// 3 at score 0 and star 0. Level is sent as a string and score and star as numbers.
			for(int i=1;i<=GameSetting.maxLevel;i++)
			{
				LevelPlayRecord record = GameSetting.GetRecordedData(i);
				arrayItem = new Dictionary<string, object>();
				if(record != null)
				{
		    		arrayItem.Add("level",i.ToString());
		    		arrayItem.Add("score",record.score);
					arrayItem.Add("star",record.star);
		    		list_records.Add(arrayItem);				
				}
				else
				{
					arrayItem.Add("level",i.ToString());
		    		arrayItem.Add("score",0);
					arrayItem.Add("star",0);
		    		list_records.Add(arrayItem);	
				}
			}	
		user.Add("records",list_records);		
		
		List<object> list_inventory = new List<object>();
		// Only item types present in owned_items are sent, with counts as strings; coin and
		// diamond follow as two more inventory entries.
		for(int i=0;i<(int)GameItem.ItemType.item_max;i++)
		{
			GameItem item = null;
			if(GameSetting.owned_items.ContainsKey(i))
				item = GameSetting.owned_items[i];
			
			if(item == null) continue;
			arrayItem = new Dictionary<string, object>();
			arrayItem.Add("name","item_"+((int)item.item_type).ToString());
			arrayItem.Add("count",item.item_count.ToString());
			list_inventory.Add(arrayItem);
		}
		arrayItem = new Dictionary<string, object>();
		arrayItem.Add("name","coin");
		arrayItem.Add("count",GameSetting.coin.ToString());
		list_inventory.Add(arrayItem);
		arrayItem = new Dictionary<string, object>();
		arrayItem.Add("name","diamond");
		arrayItem.Add("count",GameSetting.diamond.ToString());
		list_inventory.Add(arrayItem);
		
		user.Add("inven",list_inventory);
		
		// achievement
		List<object> list_achievements = new List<object>();
		
			// Always sends ten achievements, numbered 0 to 9, each with status "1".
			for(int i=0;i<10;i++)
			{
				arrayItem = new Dictionary<string, object>();
				arrayItem.Add("achievement",i.ToString());
				arrayItem.Add("status","1");
		    	list_achievements.Add(arrayItem);
			}	
		user.Add("achieve",list_achievements);		

		return Json.Serialize(user);
	}
	
	public void ServerLoginCallback(string result)
	{
		int maxLevels = 0;
		int maxLevelPack = 0;
		// An empty reply only clears the flag and sets no error, so FBLoginProcess goes on with
		// the local data.
		if(result == string.Empty)
		{
			isWaitingFlags["login_myserver"] = false;
			return;
		}
		
		Util.Log ("ServerLoginCallback - " + result);
		
		Dictionary<string,object> response = Json.Deserialize(result) as Dictionary<string,object>;
		
		if(response == null)
		{
			ServerManager.error = "Invalid Server Response.";
			isWaitingFlags["login_myserver"] = false;
			return;
		}
		
		string prefix = Singleton<GameManager>.Instance.GetPrefixeString();
		
		// max level
		string level = response["max_level"].ToString();
		Util.Log ("max_level:" + level);
		try 
		{
			maxLevels = int.Parse(level);
			GameSetting.maxLevel = maxLevels;
		}	
		catch(Exception e)
		{
		   Util.LogError(e.ToString());
		}
		
		// Leader Board Array
		List<object> leaderBoardList = (List<object>)response["records"];
		Util.Log ("---------- Received Records: ------------");
		// Server records replace the local list, and each record is also written to PlayerPrefs
		// per level, keyed by score and star.
		GameSetting.records.Clear();
		for(int i=0;i<leaderBoardList.Count;i++)
		{
			LevelPlayRecord record = new LevelPlayRecord();
			Dictionary<string,object> item = (Dictionary<string,object>)leaderBoardList[i];
			record.score = int.Parse(item["score"].ToString());
			record.star = int.Parse(item["star"].ToString());
			record.level = int.Parse(item["level"].ToString());
			PlayerPrefs.SetInt(prefix + GameManager.LEVEL_RECORD_SCORE + record.level.ToString(),record.score);
			PlayerPrefs.SetInt(prefix + GameManager.LEVEL_RECORD_STAR + record.level.ToString(),record.star);
			PlayerPrefs.Save();
			GameSetting.records.Add(record);
		}
		
		// Inventory Array
		List<object> inventoryList = (List<object>)response["inven"];
		UnityEngine.Debug.Log ("---------- Receive Inventory data: ------------");
		// The server inventory replaces owned_items. For example "item_3" gives index 3 and
		// ItemType 3. Names that are neither coin, diamond nor item_ are ignored, and a repeated
		// item index makes Add throw.
		GameSetting.owned_items.Clear();
		for(int i=0;i<inventoryList.Count;i++)
		{
			Dictionary<string,object> inventoryObj = (Dictionary<string,object>)inventoryList[i];
			
			string item_name = inventoryObj["name"].ToString();
			int item_count = int.Parse(inventoryObj["count"].ToString());
			
			if(item_name == "coin")
			{
				GameSetting.coin = item_count;
			}
			else if(item_name == "diamond")
			{
				GameSetting.diamond = item_count;
			}
			else if(item_name.StartsWith("item_"))
			{
				GameItem item_new = new GameItem();
				int item_index = int.Parse(item_name.Substring(5));
				item_new.item_type = (GameItem.ItemType)item_index;
				item_new.item_name = item_name;
				item_new.item_count =  item_count;
				item_new.consumable = GameItem.IsConsumableItem(item_new.item_type);
				GameSetting.owned_items.Add((int)item_new.item_type, item_new);
			}			
		}
		
		Singleton<GameManager>.Instance.UpdateProfileData();
		
		isWaitingFlags["login_myserver"] = false;
	}
	
	public void ServerGetFriendInfo(string result)
	{
		Util.Log_FB (result);
		if(result == string.Empty)
		{
			isWaitingFlags["get_friend_info"] = false;
			return;
		}
		
		// The reply must be a JSON list; otherwise responseObject is null and Count throws.
		List<object> responseObject = Json.Deserialize(result) as List<object>;
		
		for(int i=0;i<responseObject.Count;i++)
		{

			Dictionary<string,object> response = (Dictionary<string,object>)responseObject[i];
			// ParseUserInfo runs for every entry, including the user's own, before the own id is
			// skipped. Entries whose id is not in friendInfoList are also ignored after that.
			Singleton<ServerManager>.Instance.ParseUserInfo(response);
			
			string userID = response["id"].ToString();
			if(GameSetting.user_id == userID) continue;
			
			// max level
			string level = response["max_level"].ToString();
			
			Util.Log ("FB User [" + userID + "] -- max_level:" + level);
			
			FriendInfo friendInfo = null;
			if(GameSetting.friendInfoList.TryGetValue(userID,out friendInfo))
			{
				friendInfo.unlocked_max_level = int.Parse(level);
				// Integer division maps levels to packs: for a pack size N, levels 1 to N give
				// pack 1 and level N+1 gives pack 2. Level 0 gives (−1)/N + 1 = 1, since C#
				// division truncates toward zero.
				friendInfo.unlocked_max_levelpack = (friendInfo.unlocked_max_level - 1) / GameSetting.MAX_LEVELS_IN_PACKAGE + 1;
				
				// Leader Board Array
				List<object> leaderBoardList = (List<object>)response["records"];
				Util.Log ("---------- Received Friend Records: ------------");
				friendInfo.records.Clear();
				for(int j=0;j<leaderBoardList.Count;j++)
				{
					LevelPlayRecord record = new LevelPlayRecord();
					Dictionary<string,object> item = (Dictionary<string,object>)leaderBoardList[j];
					record.score = int.Parse(item["score"].ToString());
					record.star = int.Parse(item["star"].ToString());
					record.level = int.Parse(item["level"].ToString());
					friendInfo.records.Add(record);
					Util.Log("-------  [FB Friend -- " + friendInfo.user_id + "] -- leader board ( " + record.level + ", " + record.score + ", " + record.star+ " ) ");
				}
				
				GameSetting.friendInfoList[userID] = friendInfo;
			}
		}
		
		isWaitingFlags["get_friend_info"] = false;
	}
	
	public string CreateUpdateItemJsonData()
	{
		Dictionary<string, object> arrayItem;
		Dictionary<string,object> user = new Dictionary<string,object>();
		
		// The same inventory section as the login payload, with only the user id and without
		// records or achievements.
		user.Add("id",GameSetting.user_id);
		List<object> list_inventory = new List<object>();
		for(int i=0;i<(int)GameItem.ItemType.item_max;i++)
		{
			GameItem item = null;
			if(GameSetting.owned_items.ContainsKey(i))
				item = GameSetting.owned_items[i];
			
			if(item == null) continue;
			arrayItem = new Dictionary<string, object>();
			arrayItem.Add("name","item_"+((int)item.item_type).ToString());
			arrayItem.Add("count",item.item_count.ToString());
			list_inventory.Add(arrayItem);
		}
		arrayItem = new Dictionary<string, object>();
		arrayItem.Add("name","coin");
		arrayItem.Add("count",GameSetting.coin.ToString());
		list_inventory.Add(arrayItem);
		arrayItem = new Dictionary<string, object>();
		arrayItem.Add("name","diamond");
		arrayItem.Add("count",GameSetting.diamond.ToString());
		list_inventory.Add(arrayItem);
		
		user.Add("inven",list_inventory);

		return Json.Serialize(user);
	}
	
	// Multiple Request - Friend Selector - getting direct or any
	void CallAppRequestAsFriendSelector( FacebookDelegate callback )
    {
        // null works
        int? maxRecipients = null;		
        // A max that fails to parse is logged and left null, which sets no recipient limit. An
        // empty exclude string becomes null rather than an array with one empty id.
        if (FriendSelectorMax != string.Empty)
        {
            try
            {
                maxRecipients = Int32.Parse(FriendSelectorMax);
            }
			catch(Exception e)
			{
				Util.Log (e.Message);
			}
        }
        string[] excludeIds = FriendSelectorExcludeIds == "" ? null : FriendSelectorExcludeIds.Split(',');

        List<object> filters = null;
		if (!string.IsNullOrEmpty(FriendSelectorFilters))
        {
            try
            {
                // Any parse failure is rethrown as a plain Exception, so the app request is never
                // sent.
                filters = Json.Deserialize(FriendSelectorFilters) as List<object>;
            }
            catch
            {
                throw new Exception("JSON Parse error");
            }
        }
		
		FB.AppRequest(FriendSelectorMessage, null, filters, excludeIds, maxRecipients, FriendSelectorData, FriendSelectorTitle, callback);
    }
	
	void AppRequestCallback (FBResult result)
    {
		Util.Log ("appRequestCallback");
    }
	
	// Multiple Request - Direct Request - getting direct target
	void CallAppRequestAsDirectRequest( FacebookDelegate callback )
    {
        // Requires a non-empty recipient list, e.g. "11,22" is split into ["11","22"]; no filters,
        // exclusions or limit are passed.
        if (DirectRequestTo == string.Empty)
        {
            throw new ArgumentException("\"To Comma Ids\" must be specificed", "to");
        }
		
        FB.AppRequest(DirectRequestMessage, DirectRequestTo.Split(','), null, null, null, string.Empty, DirectRequestTitle, callback);
    }
	
	public void TrashInBox()
	{
		// Every InBox method locks on the list itself, so adds, removals, reads and counts never
		// overlap each other.
		lock(InBox)
		{
			InBox.Clear();
		}
	}
	
	public void PushMail(GameMail mail)
	{
		// Null is ignored. A mail with the same type and sender as one already stored is dropped,
		// even if its id differs.
		if(mail == null)	return;
		lock (InBox)
		{
			foreach(GameMail m in InBox)
			{
				if(mail.type == m.type)
				if(mail.from == m.from)
				{
					Util.Log ("Already have mail.");
					return;
				}
			}
			
			InBox.Add(mail);	
		}
	}
	
	public GameMail GetMail(int index)
	{
		GameMail mail = null;
		lock (InBox)
		{
			// An index outside 0 to Count−1 throws ArgumentOutOfRangeException.
			mail = InBox[index];
		}
		
		return mail;
	}
	
	public void RemoveMail(string mailId)
	{
		lock(InBox)
		{
			foreach(GameMail g in InBox)
			{
				if(g.id == mailId)
				{
					InBox.Remove(g);
					// The break is needed: changing the list inside foreach would make the next
					// enumeration step throw InvalidOperationException. Only the first mail with
					// the id is removed.
					break;
				}
			}
		}
	}
	
	public int GetMailCount()
	{
		int count = 0;
		lock(InBox)
		{
			count = InBox.Count;
		}
		return count;
	}
	
	
	public void PushHeartConfirmMail(string id, string from, int count, string text)
	{
		// Wraps a server heartrequest as an incoming request_heart mail addressed to the user.
		GameMail request = new GameMail();
		request.id = id;
		request.type = GameMail.MailType.request_heart;
		request.from = from;
		request.to = GameSetting.user_id;
		request.count = count;
		request.text = text;
		
		PushMail(request);				// For floating popup.
		
		// Saves the inbox even when PushMail has dropped the mail as a duplicate.
		Singleton<GameManager>.Instance.SaveInBox();
	}
	
	public void PushHeartReceivedMail(string id, string from, int count, string text)
	{
		// Wraps a server heartsend as an incoming send_heart mail; it is saved in the same way as
		// PushHeartConfirmMail.
		GameMail send = new GameMail();
		send.id = id;
		send.type = GameMail.MailType.send_heart;
		send.to = GameSetting.user_id;
		send.from = from;
		send.count = count;
		send.text = text;
		
		PushMail(send);
		
		Singleton<GameManager>.Instance.SaveInBox();
	}
	
	public GameMail MakeSendMailForRequest(string to, int count)
	{
		// Outgoing mails get no id; SendHeartRequest uses them for the recipient list and takes
		// type, from, count and text from the first one for the server call.
		GameMail mail = new GameMail();
		mail.type = GameMail.MailType.request_heart;
		mail.from = GameSetting.user_id;
		mail.to = to;
		mail.count = count;
		mail.text = GameSetting.user_first_name + "  asks you to send a heart!";	
		
		return mail;
	}
	
	public GameMail MakeSendMailForSendRequest(string to, int count)
	{
		// Heart send notification
		GameMail sendMail = new GameMail();
		sendMail.type = GameMail.MailType.send_heart;
		sendMail.from = GameSetting.user_id;
		sendMail.to = to;
		sendMail.count = count;
		sendMail.text = GameSetting.user_first_name + " gave you a heart!";
		return sendMail;
	}
}
