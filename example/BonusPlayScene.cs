/*
 * Builds the bonus play scene in code, filling a new BonusPlayManager's inspector fields with the
 * board, HUD buttons and texts, time bar, banners and dialogs. It also builds a game-over dialog
 * whose NGUI buttons call its handlers by name.
 */
using UnityEngine;

/// <summary>
/// The bonus play scene: the play scene's board and prefabs, a time bar over it, the coins and
/// diamonds won, the tip shown at the start and the dialog that ends the round.
/// </summary>
public static partial class Scenes
{
	static void BuildBonusPlayScene()
	{
		// MakeCamera must come first: it sets sceneCamera, which the HUD parent below and every
		// Button read.
		MakeCamera();
		// HUD objects are children of the camera, so their positions are local to it.
		GameObject hud = sceneCamera.gameObject;
		BonusPlayManager manager = Make("BonusPlayManager", null, 0, 0).AddComponent<BonusPlayManager>();
		manager.gameBoardView = Board(out manager.markerContainer, out manager.pathMarkerContainer);

		manager.gamePauseButton = Button("pauseButton", hud, 2.8f, 4.5f);
		manager.playGetCoin = Text("coins", hud, -1, 4.5f);
		manager.playGetDiamond = Text("diamonds", hud, 1, 4.5f);
		TimeBarProgress bar = manager.timeBarProgress = Make("timeBar", hud, -1.5f, 3.5f).AddComponent<TimeBarProgress>();
		// The progress transform and time text are children of the bar, placed relative to it.
		bar.progressTrans = Make("progress", bar.gameObject, 0, 0).transform;
		bar.timeValue = Text("time", bar.gameObject, 1.5f, 0);
		manager.getCoinEffect = Banner("coinBanner", hud, out manager.earnedCoin);
		manager.getComboEffect = Banner("comboBanner", hud, out manager.getComboText);
		manager.getLinesEffect = Banner("linesBanner", hud, out manager.getLineText);
		manager.getFlowerEffect = Banner("flowersBanner", hud, out manager.getFlowerEffectText);

		manager.tipDialog = Dialog("tipDialog", hud);
		manager.tipDialog.AddComponent<LevelTipDialog>().DialogAnim = manager.tipDialog.AddComponent<Animator>();
		manager.pauseDialog = PauseDialog(hud);

		GameObject overGo = Dialog("bonusGameOverDialog", hud);
		BonusGameOverDialog over = manager.gameOverDialog = overGo.AddComponent<BonusGameOverDialog>();
		over.coinLabel = Label("coins", overGo, -0.5f, 1);
		over.diamondLabel = Label("diamonds", overGo, 0.5f, 1);
		over.sadObject = Make("sad", overGo, 0, 2);
		over.happyObject = Make("happy", overGo, 0, 2);
		// These buttons sit at the dialog's centre, and each click runs the named method on the
		// BonusGameOverDialog.
		NguiButton("endButton", overGo, over, "OnEndGame");
		NguiButton("replayButton", overGo, over, "OnReplayGame");
	}
}
