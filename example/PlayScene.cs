/*
 * Builds the play scene and its bonus variant and registers the prefabs the board and dialogs load
 * by resource path. RegisterPlay pairs each path with a factory, looping over every flower colour
 * and kind, every obstacle type, every play item and every goal type, so adding an enum value adds
 * its prefab path. BuildPlayScene makes the camera, places the board in world space and hangs
 * everything else from the camera object: the top bar, the score bar, the item buttons, the
 * banners and the dialogs, all filled into GamePlayManager's fields. Dialogs and banners start
 * inactive.
 */
using System;
using UnityEngine;

/// <summary>
/// The play scene and the prefabs it loads. The board stands in the middle of the camera's view,
/// with the goals, the limit and the score bar above it and the four item buttons below.
/// </summary>
public static partial class Scenes
{
	/// <summary>Where the board's first cell stands: column x = BoardLeft + 0.79·col, row foot y = BoardFoot + 0.94·row.</summary>
	const float BoardLeft = -2.37f, BoardFoot = -3.75f;

	/// <summary>
	/// This order sets the item buttons' order, item1 to item4, from left to right.
	/// </summary>
	static readonly GameItem.ItemType[] playItems =
		{ GameItem.ItemType.remove_one_flower, GameItem.ItemType.scissor_flower, GameItem.ItemType.count_plus_item, GameItem.ItemType.bomb_item };

	static void RegisterPlay()
	{
		Engine.RegisterScene("PlayScene", BuildPlayScene);
		Engine.RegisterScene("BonusPlayScene", BuildBonusPlayScene);
		// Every colour gets a flower prefab for each kind, named kind_colour, and three path
		// markers and an effect named after that colour.
		foreach (Flower.ColorType color in Enum.GetValues(typeof(Flower.ColorType)))
		{
			foreach (Flower.FlowerKind kind in Enum.GetValues(typeof(Flower.FlowerKind)))
			{
				string name = kind + "_" + color;
				Engine.RegisterPrefab("Prefabs/FlowerPrefab/" + name, () => FlowerPiece(name));
			}
			string marker = color + "_marker";
			// Markers are bare PathMarker pieces; the bomb and pollen sac markers differ only in
			// their name prefix.
			Engine.RegisterPrefab("Prefabs/GameEnv/Play/" + marker, () => Piece<PathMarker>(marker));
			foreach (string kind in new[] { "bomb_", "pollen_sac_" })
				Engine.RegisterPrefab("Prefabs/GameEnv/Play/" + kind + marker, () => Piece<PathMarker>(kind + marker));
			Engine.RegisterPrefab("Prefabs/FlowerPrefab/effect_" + color, () => Make("effect_" + color, null, 0, 0));
		}
		foreach (Obstacle.ObStacleType type in Enum.GetValues(typeof(Obstacle.ObStacleType)))
			Engine.RegisterPrefab("Prefabs/ObstaclePrefab/" + type, () => Piece<ObstacleObject>(type.ToString()));
		Engine.RegisterPrefab("Prefabs/GameEnv/Play/UnReachMarker", () => Piece<UnReachedMarker>("UnReachMarker"));
		Engine.RegisterPrefab("Prefabs/Effect/ScoreEffectPanel", ScoreEffectPanel);
		// Level 3's tutorial: a blank panel that stays until a tap.
		Engine.RegisterPrefab("Tutorial/Tutorial3", () => Piece<Tutorial>("Tutorial3"));
		foreach (GameItem.ItemType item in playItems)
			Engine.RegisterPrefab("Prefabs/ItemPrefab/" + item + "_move", () => ItemMoving(item + "_move"));
		foreach (LevelTargetElement.LevelTargetType type in Enum.GetValues(typeof(LevelTargetElement.LevelTargetType)))
		{
			LevelTargetElement.LevelTargetType targetType = type;
			// The "_elem" goal rows reuse the level map's TargetElem with another suffix; "_elem1"
			// rows are built by TargetElem1 below.
			Engine.RegisterPrefab("Prefabs/LevelTargetElem/" + type + "_elem", () => TargetElem(targetType, "_elem"));
			Engine.RegisterPrefab("Prefabs/LevelTargetElem/" + type + "_elem1", () => TargetElem1(targetType));
		}
	}

	/// <summary>A board piece that is its one script and no more.</summary>
	static GameObject Piece<T>(string name) where T : Component
	{
		// Returns the object, not the component, since callers register it as a prefab.
		return Make(name, null, 0, 0).AddComponent<T>().gameObject;
	}

	/// <summary>A flower of one kind and colour: its selection marks and its coin and plus labels.</summary>
	static GameObject FlowerPiece(string name)
	{
		GameObject go = Make(name, null, 0, 0);
		// The tag is set before the script is added, so the script finds it in place from the
		// start.
		go.tag = "FlowerObject";
		FlowerObject flower = go.AddComponent<FlowerObject>();
		flower.anim = go.AddComponent<Animator>();
		// The death animation: once dead, the flower reaches its end state after 0.3 s.
		flower.anim.SetTransition(FlowerObject.isDead, FlowerObject.end_status_name, 0.3f);
		flower.selectedObject = Make("selected", go, 0, 0);
		flower.selectedByItem = Make("selectedByItem", go, 0, 0);
		// The coin, plus and diamond parents share one point 0.4 above the flower's centre.
		flower.coinParent = Make("coin", go, 0, 0.4f);
		flower.coinText = Text("coinText", flower.coinParent, 0, 0);
		flower.plusParent = Make("plus", go, 0, 0.4f);
		flower.plusText = Text("plusText", flower.plusParent, 0, 0);
		flower.diamondParent = Make("diamond", go, 0, 0.4f);
		flower.vineObject = Make("vine", go, 0, 0);
		return go;
	}

	static GameObject ScoreEffectPanel()
	{
		GameObject go = Make("ScoreEffectPanel", null, 0, 0);
		// The score text is a child at the panel's origin.
		go.AddComponent<ScoreEffect>().scoreText = Text("score", go, 0, 0);
		return go;
	}

	/// <summary>An item carried over the board; the hand's point is the one that aims.</summary>
	static GameObject ItemMoving(string name)
	{
		GameObject go = Make(name, null, 0, 0);
		GameItemMoving item = go.AddComponent<GameItemMoving>();
		item.anim = go.AddComponent<Animator>();
		// The hand is a child at the item's origin.
		item.hit_hand = Make("hand", go, 0, 0);
		return go;
	}

	/// <summary>A goal row of the game-over dialog, met or missed.</summary>
	static GameObject TargetElem1(LevelTargetElement.LevelTargetType type)
	{
		// Unlike TargetElem, both marks start active and share the point (0.3, 0); which one shows
		// is left to the element's script.
		GameObject go = Make(type + "_elem1", null, 0, 0);
		LevelTargetElem1 element = go.AddComponent<LevelTargetElem1>();
		element.levelTargetType = type;
		element.targetValue = Label("value", go, 0, -0.4f);
		element.completeCheck = Make("met", go, 0.3f, 0);
		element.failCheck = Make("missed", go, 0.3f, 0);
		return go;
	}

	/// <summary>A banner that shows for a second when an award is won.</summary>
	static GameObject Banner(string name, GameObject parent, out TMPro.TextMeshPro text)
	{
		// Made through Dialog, so the banner starts inactive; the out parameter hands its text
		// straight to the caller's field.
		GameObject go = Dialog(name, parent);
		text = Text("text", go, 0, 0);
		return go;
	}

	/// <summary>The board, placed so that the game's own cell mapping lands on its cells, with its containers.</summary>
	static GameBoardView Board(out GameObject markerContainer, out GameObject pathMarkerContainer)
	{
		// With the board at (BoardLeft, BoardFoot), cell column 2, row 1 lands at x = -2.37 + 1.58
		// = -0.79 and y = -3.75 + 0.94 = -2.81.
		GameObject board = Make("gameBoard", null, BoardLeft, BoardFoot);
		GameBoardView view = board.AddComponent<GameBoardView>();
		view.panelSprite = board.AddComponent<SpriteRenderer>();
		// The containers sit at the board's origin, so they add no offset of their own.
		view.flowerContainer = Make("flowers", board, 0, 0);
		view.obstacleContainer = Make("obstacles", board, 0, 0);
		markerContainer = Make("unreachableMarkers", board, 0, 0);
		pathMarkerContainer = Make("pathMarkers", board, 0, 0);
		return view;
	}

	static PauseDialogScript PauseDialog(GameObject parent)
	{
		GameObject go = Dialog("pauseDialog", parent);
		PauseDialogScript pause = go.AddComponent<PauseDialogScript>();
		// Host.Click on a toggle flips its value rather than tapping it.
		pause.musicMuteButton = Toggle("musicMuteButton", go, pause, "OnMuteCheck");
		pause.soundMuteButton = Toggle("soundMuteButton", go, pause, "OnMuteSound");
		NguiButton("resumeButton", go, pause, "ResumeButton_Clicked");
		NguiButton("exitButton", go, pause, "ExitGame_Clicked");
		return pause;
	}

	static void BuildPlayScene()
	{
		// As in the level map, the camera must exist before Button reads sceneCamera.
		MakeCamera();
		GameObject hud = sceneCamera.gameObject;
		GamePlayManager manager = Make("GamePlayManager", null, 0, 0).AddComponent<GamePlayManager>();

		// The out arguments write the two marker containers straight into the manager's fields.
		manager.gameBoardView = Board(out manager.markerContainer, out manager.pathMarkerContainer);
		manager.tutorialSlot = Make("tutorialSlot", hud, 0, 0);

		// The top bar's row stands at y 4.5, relative to the camera.
		manager.gamePauseButton = Button("pauseButton", hud, 2.8f, 4.5f);
		manager.currentLevel = Text("level", hud, -2.8f, 4.5f);
		manager.currentCoin = Text("coins", hud, -1, 4.5f);
		manager.currentDiamond = Text("diamonds", hud, 1, 4.5f);
		manager.currentCombo = Text("combo", hud, 2.8f, 3);
		manager.limitType = Text("limitType", hud, -2.8f, 3.8f);
		manager.limitValue = Text("limitValue", hud, -2.8f, 3.4f);
		manager.limitParticle = Make("limitParticle", manager.limitValue.gameObject, 0, 0);
		manager.targetPanel = Targets(hud, 0.3f, 3.7f);
		ScoreProgressBar1 bar = manager.scoreProgressBar = Make("scoreBar", hud, -1.5f, 3).AddComponent<ScoreProgressBar1>();
		bar.progressTrans = Make("progress", bar.gameObject, 0, 0).transform;
		bar.scoreValue = Text("score", bar.gameObject, 1.5f, 0);
		bar.starPositions = new GameObject[3];
		bar.starObjects = new GameObject[3];
		// Star positions stand at x 1, 2 and 3 along the bar, and each star is a child at its
		// position's origin.
		for (int i = 0; i < 3; i++)
		{
			bar.starPositions[i] = Make("starPosition" + (i + 1), bar.gameObject, i + 1, 0);
			bar.starObjects[i] = Make("star" + (i + 1), bar.starPositions[i], 0, 0);
		}
		for (int i = 0; i < playItems.Length; i++)
		{
			// Buttons stand at x -2.25, -0.75, 0.75 and 2.25, 4.4 below the camera; a collider
			// with no offset makes Host.Click tap the object's own position.
			GameObject go = Make("item" + (i + 1), hud, i * 1.5f - 2.25f, -4.4f);
			go.tag = "GameItem";
			go.AddComponent<BoxCollider2D>();
			PlayItemButton item = go.AddComponent<PlayItemButton>();
			item.item_type = playItems[i];
			item.backgroundImage = go.AddComponent<SpriteRenderer>();
			item.currentCount = Text("count", go, 0.3f, -0.3f);
			// Each plus button gets its own numbered name, so Host can find and click one in
			// particular.
			item.plusButton = Make("plusButton" + (i + 1), go, 0.35f, 0.35f);
			item.plusButton.tag = "PlusButton";
			// The plus button's collider is 0.3 by 0.3, centred 0.35 up and right of the item's
			// centre.
			item.plusButton.AddComponent<BoxCollider2D>().size = new Vector2(0.3f, 0.3f);
			item.PriceBar = Make("priceBar", go, 0, -0.35f);
			item.PriceText = Text("price", item.PriceBar, 0, 0);
		}
		manager.getCoinEffect = Banner("coinBanner", hud, out manager.earnedCoin);
		manager.getComboEffect = Banner("comboBanner", hud, out manager.getComboText);
		manager.getLinesEffect = Banner("linesBanner", hud, out manager.getLineText);
		manager.getFlowerEffect = Banner("flowersBanner", hud, out manager.getFlowerEffectText);

		GameObject subGo = Dialog("levelSubTargetDialog", hud);
		LevelSubTargetDialog sub = manager.levelSubDialog = subGo.AddComponent<LevelSubTargetDialog>();
		sub.Targets_Icons = new System.Collections.Generic.List<GameObject>();
		sub.icon_images = new System.Collections.Generic.List<Sprite>();
		// Icon groups of one, two and three icons are stored at index count - 1, each with a blank
		// 8 by 8 sprite; icons stand at x = i - 2, so a group of three covers -1, 0 and 1.
		for (int count = 1; count <= 3; count++)
		{
			GameObject icons = Make("targetIcons" + count, subGo, 0, 1);
			for (int i = 1; i <= count; i++) Make("TargetIcon_" + i, icons, i - 2, 0).AddComponent<SpriteRenderer>();
			sub.Targets_Icons.Add(icons);
			sub.icon_images.Add(Sprite.Create(new Texture2D(8, 8), new Rect(0, 0, 8, 8), Vector2.zero));
		}
		sub.description = Text("description", subGo, 0, 0);
		manager.levelCompleteDialogObject = Dialog("levelCompleteDialog", hud).AddComponent<LevelCompleteDialog>();

		GameObject moreGo = Dialog("moreMoveDialog", hud);
		MoreMoveDialog more = manager.moreMoveDialog = moreGo.AddComponent<MoreMoveDialog>();
		more.anim = moreGo.AddComponent<Animator>();
		more.MessageLabel = Label("message", moreGo, 0, 1);
		more.MoreMovePriceLabel = Label("price", moreGo, 0, 0);
		// Only the play-on button is kept in a field; the end-game button is reached through its
		// click list.
		more.playOnButton = NguiButton("playOnButton", moreGo, more, "PlayOnButton");
		NguiButton("endGameButton", moreGo, more, "EndGame");

		GameObject winGo = Dialog("gameWinDialog", hud);
		GameWinDialog win = manager.gameWinDialog = winGo.AddComponent<GameWinDialog>();
		win.levelText = Label("levelText", winGo, 0, 3);
		win.scoreText = Label("score", winGo, 0, 1);
		win.bestscoreText = Label("bestScore", winGo, 0, 0.5f);
		win.earnedCoinText = Label("earnedCoins", winGo, 0, 0);
		win.shineParticleObject = Make("shine", winGo, 0, 2);
		win.activeStars = new GameObject[3];
		win.particles = new GameObject[3];
		// Each star carries its particle object as a child at its origin.
		for (int i = 0; i < 3; i++)
		{
			win.activeStars[i] = Make("star" + (i + 1), winGo, i - 1, 2);
			win.particles[i] = Make("particle", win.activeStars[i], 0, 0);
		}
		win.facebookSharePanel = Make("sharePanel", winGo, 0, -1);
		win.facebookShareButton = NguiButton("shareButton", win.facebookSharePanel, win, "ShareFacebook");
		win.photoTex = Make("photo", winGo, 0, -0.5f).AddComponent<UITexture>();
		NguiButton("continueButton", winGo, win, "OnContinueGame");
		NguiButton("replayButton", winGo, win, "OnReplayGame");
		NguiButton("exitButton", winGo, win, "OnExitGame");

		GameObject overGo = Dialog("gameOverDialog", hud);
		GameOverDialog over = manager.gameOverDialog = overGo.AddComponent<GameOverDialog>();
		over.dialogAnim = overGo.AddComponent<Animator>();
		over.levelText = Label("levelText", overGo, 0, 3);
		over.getScoresLabel = Label("score", overGo, -0.5f, 1);
		over.goalScoresLabel = Label("goalScore", overGo, 0.5f, 1);
		over.targetGrid = Make("goals", overGo, -2, 0).AddComponent<UIGrid>();
		NguiButton("replayButton", overGo, over, "OnReplayDialog");
		NguiButton("exitButton", overGo, over, "OnExitDialog");

		manager.pauseDialog = PauseDialog(hud);

		// The inner call builds the diamond shop first, as the coin shop's extra dialog; the
		// manager keeps only the coin shop, so the diamond shop is reached through extraDialog.
		manager.purchaseCoinDialog = Shop("purchaseCoinDialog", hud, ShopItem.ItemType.coin, Shop("purchaseDiamondDialog", hud, ShopItem.ItemType.diamond, null));
	}
}
