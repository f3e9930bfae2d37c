/*
 * Builds the level-select scene and the prefab factories its scripts load by resource path.
 * RegisterLevelSelect hands the engine a name and a factory for each; a lambda builds nothing
 * until it is called. BuildLevelSelectScene first makes the camera, then the map packs through
 * Pack, then the bars and dialogs under the camera object, filling the manager's fields as it
 * goes. Dialogs start inactive, and Host's Find, Click and Show skip inactive objects, so nothing
 * inside a dialog can be found, clicked or listed until the game turns that dialog on.
 */
using System;
using TMPro;
using UnityEngine;

/// <summary>
/// The level map and the prefabs it loads. Five packs of 20 level slots stand one above the other,
/// 11 units apart; the camera scrolls up the map and carries the bars and the dialogs.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Pack n's foot stands at MapBottom + (n - 1) · PackHeight: pack 1 at -5, pack 3 at -5 + 22 =
	/// 17.
	/// </summary>
	const float MapBottom = -5, PackHeight = 11;

	/// <summary>
	/// Art folders are registered with the asset type loaded from them, and each prefab path with
	/// the factory that builds it.
	/// </summary>
	static void RegisterLevelSelect()
	{
		Engine.RegisterScene("LevelSelectScene", BuildLevelSelectScene);
		Engine.RegisterArt("Images/LevelPack/", typeof(Texture2D));
		Engine.RegisterArt("Prefabs/Particles/", typeof(GameObject));
		Engine.RegisterArt("Prefabs/Effect/", typeof(GameObject));
		Engine.RegisterPrefab("Prefabs/LevelPack/LevelElem", LevelElem);
		Engine.RegisterPrefab("Prefabs/LevelPack/UserPhotoObject", () => UserPhoto("UserPhotoObject"));
		Engine.RegisterPrefab("Prefabs/LevelPack/UserPhotoObject1", () => UserPhoto("UserPhotoObject1"));
		foreach (LevelTargetElement.LevelTargetType type in Enum.GetValues(typeof(LevelTargetElement.LevelTargetType)))
		{
			LevelTargetElement.LevelTargetType targetType = type;
			// An enum value turns into its member name in the string, so each goal type gets its
			// own path ending in "_elem2", built by TargetElem with that suffix.
			Engine.RegisterPrefab("Prefabs/LevelTargetElem/" + type + "_elem2", () => TargetElem(targetType, "_elem2"));
		}
		// Each shop row's object name is the tail of its path, for example "shopitem_coin".
		foreach (string item in new[] { "coin", "diamond" })
			Engine.RegisterPrefab("Prefabs/Dialogs/shopitem_" + item, () => ShopItemRow("shopitem_" + item));
	}

	/// <summary>
	/// Returns the component rather than its object, so callers reach the object through
	/// .gameObject; Host.Show prints the text of both this TextMeshPro and the NGUI label below.
	/// </summary>
	static TextMeshPro Text(string name, GameObject parent, float x, float y)
	{
		return Make(name, parent, x, y).AddComponent<TextMeshPro>();
	}

	/// <summary>
	/// Same as Text but with an NGUI UILabel.
	/// </summary>
	static UILabel Label(string name, GameObject parent, float x, float y)
	{
		return Make(name, parent, x, y).AddComponent<UILabel>();
	}

	/// <summary>A level on the map: tapped through its collider (tag LevelItem).</summary>
	static GameObject LevelElem()
	{
		// Built at the origin with no parent; whoever instantiates it places it.
		GameObject go = Make("LevelElem", null, 0, 0);
		go.tag = "LevelItem";
		// With no toggle or NGUI button on the object, Host.Click falls through to this collider
		// and taps its centre.
		go.AddComponent<BoxCollider2D>();
		go.AddComponent<Animator>();
		LevelSelectItem item = go.AddComponent<LevelSelectItem>();
		// The level icon is drawn by the root object itself, not by a child.
		item.level_icon = go.AddComponent<SpriteRenderer>();
		item.lockObject = Make("lock", go, 0, 0);
		item.levelNumberText = Text("number", go, 0, 0);
		item.starObjects = new GameObject[3];
		// Stars sit at x = (i - 1) · 0.3, that is -0.3, 0 and 0.3, in a row 0.4 below the centre.
		for (int i = 0; i < 3; i++) item.starObjects[i] = Make("star" + (i + 1), go, (i - 1) * 0.3f, -0.4f);
		item.user_photo_frame = Make("photoFrame", go, 0, 0.6f);
		item.maxParticleObject = Make("maxParticle", go, 0, 0);
		item.levelUpParticleParent = Make("levelUpParticles", go, 0, 0);
		return go;
	}

	/// <summary>
	/// Both photo paths are built by this one factory and differ only in the object's name.
	/// </summary>
	static GameObject UserPhoto(string name)
	{
		GameObject go = Make(name, null, 0, 0);
		// The sprite the manager draws to is on the "photo" child, not on the root.
		go.AddComponent<UserPhotoManager>().user_photo = Make("photo", go, 0, 0).AddComponent<SpriteRenderer>();
		return go;
	}

	static GameObject TargetElem(LevelTargetElement.LevelTargetType type, string suffix)
	{
		// The object's name repeats the path's tail, for example a type name followed by "_elem2".
		GameObject go = Make(type + suffix, null, 0, 0);
		LevelTargetElement element = go.AddComponent<LevelTargetElement>();
		element.levelTargetType = type;
		element.targetValue = Text("value", go, 0, -0.4f);
		element.completeCheck = Make("check", go, 0.3f, 0);
		// The check mark starts inactive, so a new goal element shows none.
		element.completeCheck.SetActive(false);
		element.effectSlot = Make("effectSlot", go, 0, 0);
		return go;
	}

	/// <summary>A goal panel with a slot for every goal of its one to five layouts.</summary>
	static TargetPanel Targets(GameObject parent, float x, float y)
	{
		// The five layout arrays are filled in place, so each must already exist with its length;
		// foreach over a null one would throw.
		TargetPanel panel = Make("targetPanel", parent, x, y).AddComponent<TargetPanel>();
		// The arrays are gathered in this order to match layouts one through five.
		GameObject[][] slots = { panel.levelTarget1, panel.levelTarget2, panel.levelTarget3, panel.levelTarget4, panel.levelTarget5 };
		// Slots are centred on the panel, 1.2 apart: x = (i - (n - 1) / 2) · 1.2, so a layout of 3
		// puts slots at -1.2, 0 and 1.2, and one of 4 at -1.8, -0.6, 0.6 and 1.8; names like
		// "target3_2" tell the layouts apart.
		foreach (GameObject[] layout in slots)
			for (int i = 0; i < layout.Length; i++)
				layout[i] = Make("target" + layout.Length + "_" + (i + 1), panel.gameObject, (i - (layout.Length - 1) / 2f) * 1.2f, 0);
		return panel;
	}

	/// <summary>A row of the coin or diamond shop, bought through its NGUI button.</summary>
	static GameObject ShopItemRow(string name)
	{
		GameObject go = Make(name, null, 0, 0);
		GameItemForShop row = go.AddComponent<GameItemForShop>();
		row.priceText = Label("price", go, 1, 0);
		row.descriptionText = Label("description", go, -1, 0);
		row.diamondObject = Make("diamond", go, 0.5f, 0);
		// Every row names its button "buyItemButton", so Host.Click by that name reaches the first
		// active one found in scene order.
		row.buyItemButton = NguiButton("buyItemButton", go, row, "OnBuyItem");
		row.buyEffectObj = Make("buyEffect", go, 0, 0);
		row.buyEffectObj.AddComponent<BuyEffect>().coinValue = Label("coinValue", row.buyEffectObj, 0, 0);
		// Hiding the effect also hides its coin label, which Host.Show then leaves out.
		row.buyEffectObj.SetActive(false);
		return go;
	}

	/// <summary>
	/// Starts inactive; the dialog's script or manager is left to show it.
	/// </summary>
	static GameObject Dialog(string name, GameObject parent)
	{
		GameObject go = Make(name, parent, 0, 0);
		go.SetActive(false);
		return go;
	}

	static LevelPack Pack(int number)
	{
		// With the constants above, pack 2's foot is at -5 + 11 = 6.
		float bottom = MapBottom + (number - 1) * PackHeight;
		GameObject go = Make("levelPack" + number, null, 0, bottom);
		LevelPack pack = go.AddComponent<LevelPack>();
		pack.levelPackNumber = number;
		pack.LevelParentSlot = Make("levels", go, 0, 0);
		// Slots are bare named objects under LevelParentSlot, with no component of their own.
		for (int i = 0; i < GameSetting.MAX_LEVELS_IN_PACKAGE; i++)
		{
			// Four a row, the rows winding up the pack.
			int row = i / 4, column = row % 2 == 0 ? i % 4 : 3 - i % 4;
			// Columns 0 to 3 sit at x -2.25, -0.75, 0.75 and 2.25, and rows climb 1.5 from y 2;
			// the name is the level's number across all packs, so with 20 levels a pack, pack 2's
			// first slot is "Level21".
			Make("Level" + ((number - 1) * GameSetting.MAX_LEVELS_IN_PACKAGE + i + 1), pack.LevelParentSlot, column * 1.5f - 2.25f, 2 + row * 1.5f);
		}
		// The bonus slot and the cloud mask sit near the pack's top and middle, inside its 11
		// units.
		pack.BonusLevelParentSlot = Make("bonus", go, 0, 9.5f);
		pack.cloudMaskAnimator = Make("cloudMask", go, 0, 5).AddComponent<Animator>();
		// Pack 1 gets no door; every later pack gets a tagged door with a collider that records
		// its pack number.
		if (number > 1)
		{
			GameObject door = Make("door" + number, go, 0, 0.5f);
			door.tag = "LevelPackDoor";
			door.AddComponent<BoxCollider2D>();
			door.AddComponent<SpriteRenderer>();
			door.AddComponent<Animator>();
			door.AddComponent<LevelDoor>().LevelPackNumber = number;
		}
		return pack;
	}

	static void BuildLevelSelectScene()
	{
		// The camera comes first: Button copies sceneCamera into every GeneralButton, and the HUD
		// hangs from the camera's object.
		MakeCamera();
		PlaceServerManager();
		GameObject hud = sceneCamera.gameObject;
		LevelSelectManager manager = Make("LevelSelectManager", null, 0, 0).AddComponent<LevelSelectManager>();
		// The length of levelPacks comes from LevelSelectManager; this loop only fills it, pack i
		// + 1 at index i.
		for (int i = 0; i < manager.levelPacks.Length; i++) manager.levelPacks[i] = Pack(i + 1);
		// The top of the map stands just past the last pack; with five packs that is -5 + 5 · 11 =
		// 50.
		manager.topRange = Make("topRange", null, 0, MapBottom + manager.levelPacks.Length * PackHeight).transform;
		manager.parentPhotoObjects = Make("photos", null, 0, 0);

		HeartBar heartBar = Make("heartBar", hud, -2.3f, 4.4f).AddComponent<HeartBar>();
		heartBar.heartCount = Label("heartCount", heartBar.gameObject, 0, 0);
		heartBar.heartDescText = Label("heartTime", heartBar.gameObject, 0.6f, 0);
		// The bar keeps the buttons' objects, while their clicks run the manager's handlers.
		heartBar.purchaseButton = NguiButton("heartPlusButton", heartBar.gameObject, manager, "ShowBuyHeartDialog").gameObject;
		heartBar.inboxButton = NguiButton("inboxButton", heartBar.gameObject, manager, "ShowInboxDialog").gameObject;
		// The inbox count is a child of the inbox button, so it moves and hides with it.
		heartBar.inboxCount = Label("inboxCount", heartBar.inboxButton, 0, 0);
		CoinBar coinBar = Make("coinBar", hud, 0, 4.4f).AddComponent<CoinBar>();
		coinBar.coinLabel = Label("coins", coinBar.gameObject, 0, 0);
		NguiButton("coinPlusButton", coinBar.gameObject, manager, "ShowCoinPurchaseDialog");
		DiamondBar diamondBar = Make("diamondBar", hud, 2.3f, 4.4f).AddComponent<DiamondBar>();
		diamondBar.diamondLabel = Label("diamonds", diamondBar.gameObject, 0, 0);
		NguiButton("diamondPlusButton", diamondBar.gameObject, manager, "ShowPurchaseDiamondDialog");
		NguiButton("backButton", hud, manager, "OnBackButton");
		manager.inviteFriendButton = NguiButton("inviteFriendButton", hud, manager, "FB_InviteFriend").gameObject;
		manager.heartNotificationButton = Make("heartNotificationButton", hud, 0, 0).AddComponent<UIButton>();
		manager.loginProgress = Make("loginProgress", hud, 0, 0);

		GameObject levelGo = Dialog("levelSelectDialog", hud);
		// The chained assignment keeps the dialog in the manager's field and in a local for the
		// lines that fill it.
		PlayLevelDialog level = manager.levelSelectDialog = levelGo.AddComponent<PlayLevelDialog>();
		level.levelText = Text("levelText", levelGo, 0, 3.5f);
		level.starObjects = new GameObject[3];
		// Stars stand at x -1, 0 and 1, above the goal panel.
		for (int i = 0; i < 3; i++) level.starObjects[i] = Make("star" + (i + 1), levelGo, i - 1, 2.8f);
		level.target_panel = Targets(levelGo, 0, 1.8f);
		level.scoreText = Text("scoreText", levelGo, 0, 1);
		level.coinText = Text("luckyBoxPrice", levelGo, -1.5f, -0.4f);
		level.errorText = Text("errorText", levelGo, 0, 0);
		level.luckyTipObject = Make("luckyTip", levelGo, -1.5f, 0.3f);
		level.luckyItemDescription = Text("luckyItemDescription", level.luckyTipObject, 0, 0);
		level.particleSlot = Make("particleSlot", levelGo, -1.5f, -1);
		// These GeneralButtons live inside the dialog but are held by the manager; having
		// colliders and no NGUI button, Host.Click taps their centres.
		manager.luckyBoxButton = Button("luckyBoxButton", levelGo, -1.5f, -1);
		manager.playButton = Button("playButton", levelGo, 1.5f, -1);
		manager.closePlayDialogButton = Button("closePlayDialogButton", levelGo, 2.7f, 3.8f);
		// The leaderboard hangs below the dialog's middle, with its connect panel and list panel
		// at its own origin.
		LeaderboardPanelController leaderboard = level.leaderboardPanel = Make("leaderboardPanel", levelGo, 0, -3).AddComponent<LeaderboardPanelController>();
		leaderboard.FBConnectPanel = Make("fbConnectPanel", leaderboard.gameObject, 0, 0);
		NguiButton("fbLoginButton", leaderboard.FBConnectPanel, leaderboard, "LoginToFacebook");
		leaderboard.LeaderboadListPanel = Make("leaderboardList", leaderboard.gameObject, 0, 0);
		NguiButton("firstButton", leaderboard.LeaderboadListPanel, leaderboard, "FirstButtonClicked");
		NguiButton("meButton", leaderboard.LeaderboadListPanel, leaderboard, "MeButtonClicked");
		leaderboard.ScrollPanelObject = Make("scrollPanel", leaderboard.LeaderboadListPanel, 0, 0);
		leaderboard.ScrollPanelObject.AddComponent<UIScrollView>();
		leaderboard.LeaderboardGrid = Make("grid", leaderboard.ScrollPanelObject, 0, 0).AddComponent<UIGrid>();

		GameObject heartGo = Dialog("buyHeartDialog", hud);
		BuyHeartDialog heart = manager.buyHeartDialog = heartGo.AddComponent<BuyHeartDialog>();
		heart.remainHeart = Text("remainHeart", heartGo, 0, 1.5f);
		heart.calcTime = Text("calcTime", heartGo, 0, 1);
		heart.heartPrice = Text("heartPrice", heartGo, 1.5f, -0.4f);
		heart.HeartIconAnimator = Make("heartIcon", heartGo, 0, 2.5f).AddComponent<Animator>();
		heart.HeartEffectObject = Engine.BuildAsset(() => new GameObject("heartEffect"));
		heart.buyOneButton = Button("buyOneButton", heartGo, 1.5f, -1);
		heart.askFriendButton = Button("askFriendButton", heartGo, -1.5f, -1);
		heart.getFreeButton = Button("getFreeButton", heartGo, 0, -2.5f);
		heart.closeButton = Button("closeButton", heartGo, 2.7f, 3.8f);

		GameObject packageGo = Dialog("buyPackageDialog", hud);
		BuyPackageDialog package = manager.buyPackageDialog = packageGo.AddComponent<BuyPackageDialog>();
		package.anim = packageGo.AddComponent<Animator>();
		package.pack_title_text = Text("packTitle", packageGo, 0, 2);
		package.pack_price_text = Text("packPrice", packageGo, 0, 1);
		package.exitButton = Button("exitButton", packageGo, 2.7f, 3.8f);
		// The buy button stands inside the package dialog but is held by the manager.
		manager.buyPackageButton = Button("buyPackageButton", packageGo, 0, -1);

		// The diamond shop is built first because the coin shop takes it as its extra dialog.
		manager.purchaseDiamondDialog = Shop("purchaseDiamondDialog", hud, ShopItem.ItemType.diamond, null);
		manager.purchaseCoinDialog = Shop("purchaseCoinDialog", hud, ShopItem.ItemType.coin, manager.purchaseDiamondDialog);
		BuildSocialDialogs(manager, hud);
	}

	/// <summary>
	/// The grid starts at x -2.25 with cells 1.5 wide, the same spacing as the map's level columns.
	/// </summary>
	static PurchaseDialog Shop(string name, GameObject parent, ShopItem.ItemType type, PurchaseDialog extra)
	{
		GameObject go = Dialog(name, parent);
		PurchaseDialog shop = go.AddComponent<PurchaseDialog>();
		shop.ItemType = type;
		shop.extraDialog = extra;
		shop.parentGrid = Make("grid", go, -2.25f, 2).AddComponent<UIGrid>();
		shop.parentGrid.cellWidth = 1.5f;
		// Clicking "closeShopButton" through Host runs the shop's own HideDialog.
		NguiButton("closeShopButton", go, shop, "HideDialog");
		return shop;
	}
}
