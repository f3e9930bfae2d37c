/*
 * Runs the game's Facebook sign-in and its game server together with the scenes. The FB_USER
 * environment variable chooses who signs in, and Scenes.ServerUrlSetting points the game at a
 * GameServer on a free loopback port. The helpers User, Mails and Register query or seed that
 * server directly through Answer, so the tests can check what the game stored there. Waits on the
 * server go through Until, which runs paced frames. Dispose stops the server and clears both
 * variables for the next test.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;

/// <summary>
/// Facebook and the game server as the game joins them: the example's scenes, the sign-in
/// stand-in with the example's users, and a game server stand-in on a free loopback port.
/// </summary>
public class SocialTests : GameTest, IDisposable
{
	/// <summary>
	/// Ids of the sign-in's example users; the first signs in, and the other three are its friends.
	/// </summary>
	const string Ann = "1001", Ben = "1002", Cleo = "1003", Dan = "1004";
	readonly Host host = new Host(false);
	// Frames that take their real time, so the game's own timers run as fast as the server answers.
	readonly Host paced = new Host(true);
	/// <summary>
	/// The field initializer runs before the constructor, so the port is picked before the URL is
	/// published.
	/// </summary>
	readonly GameServer server = new GameServer(FreePort());

	public SocialTests()
	{
		Environment.SetEnvironmentVariable(Scenes.ServerUrlSetting, server.Url);
		Scenes.Register();
		Game.LoadProfileDataFromLocal();
	}

	/// <summary>
	/// The class lists IDisposable itself, so this public method implements the interface and xUnit
	/// calls it; it runs the base Dispose last.
	/// </summary>
	public new void Dispose()
	{
		server.Stop();
		Environment.SetEnvironmentVariable(Scenes.ServerUrlSetting, null);
		Environment.SetEnvironmentVariable("FB_USER", null);
		base.Dispose();
	}

	static int FreePort()
	{
		// Binding to port 0 lets the system choose a free port, which is read and then released
		// for the server.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		return port;
	}

	/// <summary>
	/// Runs frames in real time, as on a device, until done: a dialog that hides in 0.7 s ends the
	/// coroutines it started, so the server's answer must come within the game's own time.
	/// </summary>
	void Until(Func<bool> done)
	{
		// Gives up after 500 paced frames, and the closing assert then fails the test.
		for (int i = 0; i < 500 && !done(); i++) paced.Frame();
		Assert.True(done());
	}

	/// <summary>The user logs in from the start screen; the profile is loaded.</summary>
	void LogIn(string user)
	{
		Environment.SetEnvironmentVariable("FB_USER", user);
		Engine.LoadScene("StartScene");
		host.Frame();
		host.Click("facebookLoginButton");
		Until(() => !Game.IsLoadingData);
	}

	void EnterMap()
	{
		Game.level_select_status = GameManager.LevelSelectStatus.enter_status;
		Engine.LoadScene("LevelSelectScene");
		host.Frame();
	}

	static bool Shown(string name)
	{
		return Host.Find(name) != null;
	}

	/// <summary>A user the server knows, with a score for level 1.</summary>
	void Register(string id, int score)
	{
		// Seeds a user at max_level 2 with a level 1 record of the given score, one star, and
		// empty inventory and achievements.
		server.Answer("LoginRegister", "{\"id\":\"" + id + "\",\"max_level\":2,\"records\":[{\"level\":\"1\",\"score\":" + score + ",\"star\":1}],\"inven\":[],\"achieve\":[]}");
	}

	JsonNode User(string id)
	{
		// An empty array from the server means the user is unknown, so null is returned.
		JsonArray found = JsonNode.Parse(server.Answer("GetUserInfoList", "[{\"id\":\"" + id + "\"}]")).AsArray();
		return found.Count == 0 ? null : found[0];
	}

	static int Count(JsonNode user, string item)
	{
		// First throws if the user's inventory has no entry with that name.
		return int.Parse(user["inven"].AsArray().First(entry => entry["name"].ToString() == item)["count"].ToString());
	}

	JsonArray Mails(string id)
	{
		return JsonNode.Parse(server.Answer("Message", "{\"type\":\"msg_check\",\"id\":\"" + id + "\"}")).AsArray();
	}

	[Fact]
	public void LoginLoadsTheProfileAndFriendsRegistersTheUserRewardsTheFirstLoginOnceAndLogsOut()
	{
		LogIn(Ann);
		Assert.True(FB.IsLoggedIn);
		Assert.Equal("Ann", GameSetting.user_first_name);
		Assert.Equal(new[] { Ben, Cleo, Dan }, GameSetting.friendInfoList.Keys);
		// The first login adds the reward coins and diamonds, and the wait below lasts until the
		// server's coin count matches the local one.
		Assert.Equal(200 + GameSetting.FB_LOGIN_REWARD_COIN, GameSetting.coin);
		Assert.Equal(10 + GameSetting.FB_LOGIN_REWARD_DIAMOND, GameSetting.diamond);
		Until(() => Count(User(Ann), "coin") == GameSetting.coin);
		Assert.True(Shown("facebookLogoutButton"));

		host.Click("facebookLogoutButton");
		host.Frame();
		Assert.False(FB.IsLoggedIn);
		Assert.True(Shown("facebookLoginButton"));

		host.Click("facebookLoginButton");
		Until(() => !Game.IsLoadingData);
		Assert.True(FB.IsLoggedIn);
		// Logging in again after logging out adds no second reward.
		Assert.Equal(200 + GameSetting.FB_LOGIN_REWARD_COIN, GameSetting.coin);
	}

	[Fact]
	public void AFailedServerCallLogsOutWithNoReward()
	{
		// With the server down, the login ends logged out with an error recorded, no reward, and
		// the login button back a frame later.
		server.Stop();
		LogIn(Ann);
		Assert.False(FB.IsLoggedIn);
		Assert.NotEmpty(ServerManager.error);
		Assert.Equal(200, GameSetting.coin);
		host.Frame();
		Assert.True(Shown("facebookLoginButton"));
	}

	[Fact]
	public void LoginFromTheLeaderboardPanelThenTheLevelDialogRanksFriendsAndUserAndScrollsToTheUser()
	{
		// The three friends get level 1 scores of 300, 200 and 100 on the server, and the user's
		// own local score is 50.
		Register(Ben, 300);
		Register(Cleo, 200);
		Register(Dan, 100);
		Game.SaveLevelPlayRecord(1, 50, 1);
		Environment.SetEnvironmentVariable("FB_USER", Ann);
		EnterMap();
		host.Click("LevelElem_1");
		GameObject map = Host.Find("LevelSelectManager");
		host.Click("fbLoginButton");
		// The login from the level dialog reloads the map, so the old map object going away and
		// loading having finished mark the end of it.
		Until(() => map == null && !Game.IsLoadingData);
		host.Frame();

		// The panel's Start, at its first showing, forgets the user's rank: the dialog is shown again.
		host.Click("LevelElem_1");
		host.Click("closePlayDialogButton");
		host.Click("LevelElem_1");
		UIGrid grid = Host.Find("grid").GetComponent<UIGrid>();
		// Rows are ranked by score from highest to lowest, and the user's own row, last here, has
		// no heart-send toggle.
		Assert.Equal(new[] { "Ben Stone 300", "Cleo Marsh 200", "Dan Wells 100", "Ann Reed 50" },
			grid.GetChildList().Select(row => row.Find("name").GetComponent<UILabel>().text + " " + row.Find("score").GetComponent<UILabel>().text));
		Assert.False(grid.GetChild(3).Find("heartSendToggle").gameObject.activeSelf);

		Transform scroll = Host.Find("scrollPanel").transform;
		host.Click("meButton");
		host.Wait(1);
		// The me button scrolls the panel to -160 and the first button scrolls it back to 0, each
		// within three decimals.
		Assert.Equal(-160, scroll.localPosition.x, 3);
		host.Click("firstButton");
		host.Wait(1);
		Assert.Equal(0, scroll.localPosition.x, 3);
	}

	[Fact]
	public void WinningALevelPostsTheScoreUpdatesTheServerAndTheWinIsShared()
	{
		LogIn(Ann);
		var player = new LevelPlayer(host);
		player.Start(1);
		player.MeetLevel1Goals();
		host.Wait(4.5f);
		player.SpendMoves();
		Until(() => Shown("gameWinDialog") && !Singleton<FacebookManager>.Instance.isWaitingFlags["update_all_info"]);

		// The score posted is 2, which equals the max_level the server then holds, not the level's
		// 120 points.
		Assert.Contains("API POST me/scores score=2", FB.requests);
		JsonNode user = User(Ann);
		Assert.Equal("2", user["max_level"].ToString());
		Assert.Equal("120", user["records"].AsArray().First(record => record["level"].ToString() == "1")["score"].ToString());

		host.Click("shareButton");
		Assert.Contains(FB.requests, request => request.StartsWith("Feed Pick Flower"));
		Assert.Contains("API POST me/photos", FB.requests);
	}

	[Fact]
	public void AskingPickedFriendsForHeartsStoresARequestForEachOnTheServer()
	{
		LogIn(Ann);
		// The user has no hearts when the level dialog opens, and 0.2 s later the ask dialog lists
		// all three friends.
		GameSetting.heart = 0;
		EnterMap();
		host.Click("LevelElem_1");
		host.Click("askFriendButton");
		host.Wait(0.2f);
		Assert.Equal(3, LevelSelectManager.Instance.askHeartDialog.FriendListGrid.transform.childCount);

		host.Click("Toggle");
		host.Click("sendRequestButton");
		// Picking the first toggle sends a heartrequest only to the first friend, so the third
		// friend receives no mail; an app request to that friend follows.
		Until(() => Mails(Ben).Count == 1);
		Assert.Equal("heartrequest", Mails(Ben)[0]["type"].ToString());
		Assert.Equal(Ann, Mails(Ben)[0]["from_id"].ToString());
		Assert.Empty(Mails(Cleo));
		Until(() => FB.requests.Any(request => request.StartsWith("AppRequest to " + Ben + ":")));
	}

	[Fact]
	public void ALeaderboardRowSendsItsFriendOneHeart()
	{
		Register(Ben, 300);
		LogIn(Ann);
		EnterMap();
		host.Click("LevelElem_1");
		// The first toggle click sends a heartsend mail. After two more clicks there is still only
		// one app request to that friend.
		host.Click("heartSendToggle");
		Until(() => Mails(Ben).Count == 1);
		Assert.Equal("heartsend", Mails(Ben)[0]["type"].ToString());

		host.Click("heartSendToggle");
		host.Click("heartSendToggle");
		Assert.Single(FB.requests, request => request.StartsWith("AppRequest to " + Ben + ":"));
	}

	[Fact]
	public void MailsFromAnotherUserReachTheInboxWhereAcceptAllAnswersTheRequestAndAddsAHeartUnlessHeartsAreFull()
	{
		LogIn(Ben);
		FacebookManager facebook = Singleton<FacebookManager>.Instance;
		// The friend sends both the heart and the heart request directly through the manager's
		// coroutines, each awaited on the server before the friend logs out.
		facebook.StartCoroutine(facebook.SendHeart(new[] { Ann }));
		Until(() => Mails(Ann).Count == 1);
		facebook.StartCoroutine(facebook.SendHeartRequest(new[] { Ann }));
		Until(() => Mails(Ann).Count == 2);
		host.Click("facebookLogoutButton");

		// The inbox is checked every 120 seconds.
		LogIn(Ann);
		EnterMap();
		host.Wait(120);
		// Fetching the inbox empties the server's mailbox, and both mails show in the count.
		Until(() => Shown("inboxButton") && Mails(Ann).Count == 0);
		Assert.Equal("2", Host.Find("inboxCount").GetComponent<UILabel>().text);

		// Five hearts: the heart's mail stays, the answered request goes, and the box is saved so.
		host.Click("inboxButton");
		Assert.Equal(2, LevelSelectManager.Instance.inboxDialog.InboxGrid.transform.childCount);
		host.Click("inboxCheckAll");
		host.Click("acceptAllButton");
		// Hearts were already at 5, so none is added. The answered request sends a heartsend back,
		// and the saved inbox keeps only the heart's mail.
		Assert.Equal(5, GameSetting.heart);
		Until(() => Mails(Ben).Count == 1);
		Assert.Equal("heartsend", Mails(Ben)[0]["type"].ToString());
		Game.LoadInBox();
		Assert.Equal(1, facebook.GetMailCount());
		Assert.Equal(GameMail.MailType.send_heart, facebook.GetMail(0).type);

		GameSetting.heart = 3;
		Until(() => !Shown("inboxDialog"));
		host.Click("inboxButton");
		host.Frame();
		host.Click("Toggle");
		host.Click("acceptAllButton");
		// With 3 hearts, accepting the remaining mail adds one heart and empties the inbox.
		Assert.Equal(4, GameSetting.heart);
		Assert.Equal(0, facebook.GetMailCount());
	}

	[Fact]
	public void InvitingFriendsReachesTheSignInService()
	{
		LogIn(Ann);
		EnterMap();
		host.Click("inviteFriendButton");
		// Entering the map logged in invites once a day too.
		Assert.Equal(2, FB.requests.Count(request => request.StartsWith("AppRequest to 1002,1003,1004: Play PickFlower")));
		Assert.False(Game.isDisableLevelSelect);
	}

	[Fact]
	public void ServerTestStartedOnAnObjectRegistersItsUser()
	{
		// The ServerTest component is pointed at this test's server and registers user 10 with
		// max_level 100; no exceptions follow.
		Singleton<ServerManager>.Instance.server_url = server.Url;
		new GameObject("serverTest").AddComponent<ServerTest>();
		Until(() => User("10") != null);
		Assert.Equal("100", User("10")["max_level"].ToString());
		host.Frame();
		Assert.Empty(Engine.Exceptions);
	}
}
