using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Facebook and the game server: the settings that point the game at their stand-ins, the map's
/// ask-heart and inbox dialogs, and the rows they and the level dialog's leaderboard load.
/// </summary>
public static partial class Scenes
{
	/// <summary>The setting (an environment variable) that names the game server's URL.</summary>
	public const string ServerUrlSetting = "GAME_SERVER_URL";

	static void RegisterSocial()
	{
		// The sign-in stand-in's users, unless the setting FB_USERS names another file.
		if (Environment.GetEnvironmentVariable("FB_USERS") == null)
			Environment.SetEnvironmentVariable("FB_USERS", Path.Combine(AppContext.BaseDirectory, "facebook", "users.json"));
		Engine.RegisterPrefab("Prefabs/Dialogs/FBLeaderboardItem", LeaderboardRow);
		Engine.RegisterPrefab("Prefabs/Dialogs/FriendItem", () => Row("FriendItem").AddComponent<FacebookFriendItem>().gameObject);
		Engine.RegisterPrefab("Prefabs/Dialogs/SentMessageItem", () => MailRow("SentMessageItem"));
		Engine.RegisterPrefab("Prefabs/Dialogs/AskMessageItem", () => MailRow("AskMessageItem"));
	}

	/// <summary>The scene's ServerManager, its inspector URL set from the setting; by default the stand-in on this machine.</summary>
	static void PlaceServerManager()
	{
		Singleton<ServerManager>.Instance.server_url = Environment.GetEnvironmentVariable(ServerUrlSetting) ?? "http://127.0.0.1:8090/";
	}

	/// <summary>A friend's row: photo, name and the toggle that picks it.</summary>
	static GameObject Row(string name)
	{
		GameObject go = Make(name, null, 0, 0);
		Make("user_icon", go, -1.5f, 0).AddComponent<UITexture>();
		Label("user_info", go, 0, 0);
		Make("Toggle", go, 1.5f, 0).AddComponent<UIToggle>();
		return go;
	}

	/// <summary>A mail of the inbox: the sender's row with the message.</summary>
	static GameObject MailRow(string name)
	{
		GameObject go = Row(name);
		Label("user_message", go, 0, -0.3f);
		go.AddComponent<MailUIItem>();
		return go;
	}

	/// <summary>A leaderboard row: rank, name, score, photo and the toggle that sends the friend a heart.</summary>
	static GameObject LeaderboardRow()
	{
		GameObject go = Make("FBLeaderboardItem", null, 0, 0);
		FBLeaderboadItemController row = go.AddComponent<FBLeaderboadItemController>();
		row.rankLabel = Label("rank", go, 0, 0.6f);
		row.photoTexture = Make("photo", go, 0, 0.3f).AddComponent<UITexture>();
		row.nameLabel = Label("name", go, 0, 0);
		row.scoreLabel = Label("score", go, 0, -0.3f);
		row.heartSendToggle = Toggle("heartSendToggle", go, row, "SendHeart");
		row.heartSendToggle.gameObject.AddComponent<Collider>();
		return go;
	}

	/// <summary>The map's ask-heart and inbox dialogs: a list of rows, a check-all toggle, the dialog's action and close.</summary>
	static void BuildSocialDialogs(LevelSelectManager manager, GameObject hud)
	{
		AskHeartDialog ask = manager.askHeartDialog = Dialog("askHeartDialog", hud).AddComponent<AskHeartDialog>();
		ask.FriendListGrid = ListDialog(ask, "askCheckAll", out ask.checkToggle, out ask.DialogPanelAnim);
		NguiButton("sendRequestButton", ask.gameObject, ask, "Send");
		NguiButton("closeAskHeartButton", ask.gameObject, ask, "HideDialog");

		InboxDialog inbox = manager.inboxDialog = Dialog("inboxDialog", hud).AddComponent<InboxDialog>();
		inbox.InboxGrid = ListDialog(inbox, "inboxCheckAll", out inbox.checkToggle, out inbox.DialogPanelAnim);
		NguiButton("acceptAllButton", inbox.gameObject, inbox, "AcceptAll");
		NguiButton("closeInboxButton", inbox.gameObject, inbox, "HideDialog");
	}

	/// <summary>A dialog's animator, its check-all toggle and its list: a grid of one row a line, top down.</summary>
	static UIGrid ListDialog(MonoBehaviour dialog, string checkAll, out UIToggle toggle, out Animator anim)
	{
		anim = dialog.gameObject.AddComponent<Animator>();
		toggle = Toggle(checkAll, dialog.gameObject, dialog, "CheckAll");
		UIGrid grid = Make("list", dialog.gameObject, 0, 3).AddComponent<UIGrid>();
		grid.maxPerLine = 1;
		grid.cellHeight = 0.8f;
		return grid;
	}
}
