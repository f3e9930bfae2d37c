/*
 * Plays whole levels in the play scene and checks the game state, the board's view containers, the
 * dialogs and the saved profile values that result. Every test first starts a level through the
 * shared LevelPlayer, after which LevelPlayer.Play is the scene's current manager and the helpers
 * Goal, Shown and Text read from it. Input goes two ways: through the player as board cells (taps,
 * moves, settling), or through the host as world-space touches, button clicks, key presses and
 * waits. The asserts read static state such as GamePlaySetting and GameSetting, so the order of
 * steps within a test matters: move count, score and wallet carry over from each step to the next.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// A level played in the play scene as the example builds it, entered from the map and driven by
/// the example's own input (LevelPlayer). Level 2 plants flowers after a move without a line.
/// </summary>
public class PlaySceneTests : GameTest
{
	/// <summary>
	/// Built with false, so its frames are not paced to real time; the social tests use the true
	/// form for that.
	/// </summary>
	readonly Host host = new Host(false);
	readonly LevelPlayer player;

	/// <summary>
	/// xUnit makes a new instance for every test, so scenes are registered and the profile is
	/// reloaded before each one, and only then is the player built on the shared host.
	/// </summary>
	public PlaySceneTests()
	{
		Scenes.Register();
		Game.LoadProfileDataFromLocal();
		player = new LevelPlayer(host);
	}

	static GamePlayManager Play
	{
		// Read on every use rather than cached, so it always names the manager of the level
		// started most recently.
		get { return LevelPlayer.Play; }
	}

	/// <summary>The panel's colour goal.</summary>
	static LevelTargetElement Goal()
	{
		// The panel spreads its goals over three slot layouts, and only slots that have a child
		// hold a placed goal. The <= test takes every type up to yellow_flower_target, in the
		// enum's order, as a colour goal. First throws if no such goal is placed.
		GameObject[][] layouts = { Play.targetPanel.levelTarget1, Play.targetPanel.levelTarget2, Play.targetPanel.levelTarget3 };
		return layouts.SelectMany(slots => slots).Where(slot => slot.transform.childCount > 0)
			.Select(slot => slot.transform.GetChild(0).GetComponent<LevelTargetElement>())
			.First(goal => goal.levelTargetType <= LevelTargetElement.LevelTargetType.yellow_flower_target);
	}

	static bool Shown(string name)
	{
		return Host.Find(name) != null;
	}

	static string Text(GameObject parent, string name)
	{
		// Dialogs mix TextMeshPro and UILabel text, so the TextMeshPro on the named child is tried
		// first and the UILabel is the fallback.
		Transform child = parent.transform.Find(name);
		TextMeshPro mesh = child.GetComponent<TextMeshPro>();
		return mesh != null ? mesh.text : child.GetComponent<UILabel>().text;
	}

	[Fact]
	public void LevelStartsWithItsSubTargetsThenShowsItsBoardGoalsAndLimit()
	{
		// Unlike the one-argument starts elsewhere, the checks that follow this start show that
		// play has not begun yet.
		player.Start(4, false);
		Assert.True(Shown("levelSubTargetDialog"));
		Assert.Equal("Please remove all grasses.", Text(Play.levelSubDialog.gameObject, "description"));
		Assert.NotEqual(GamePlayManager.GAME_STATE.GS_PLAY, Play.state);

		// 4.5 s is long enough here for the sub-target dialog to close and for the state to reach
		// GS_PLAY.
		host.Wait(4.5f);
		Assert.Equal(GamePlayManager.GAME_STATE.GS_PLAY, Play.state);
		Assert.False(Shown("levelSubTargetDialog"));
		LevelData level = LevelManager.Instance().levelData;
		// Each flower and each obstacle in the level data has exactly one child in its view
		// container.
		Assert.Equal(level.flowers.Count, Play.gameBoardView.flowerContainer.transform.childCount);
		Assert.Equal(level.obstacles.Count, Play.gameBoardView.obstacleContainer.transform.childCount);
		Assert.Equal("MOVE", Play.limitType.text);
		Assert.Equal(level.moveLimit.ToString(), Play.limitValue.text);
		Assert.Equal("4", Play.currentLevel.text);
		Assert.Equal(GameSetting.coin.ToString(), Play.currentCoin.text);
		Assert.Equal(GameSetting.diamond.ToString(), Play.currentDiamond.text);
		Assert.Equal("0/" + level.scoreGoal.goalValue, Play.scoreProgressBar.scoreValue.text);
		Assert.Equal(LevelTargetElement.LevelTargetType.red_flower_target, Goal().levelTargetType);
	}

	[Fact]
	public void Level3ShowsItsTutorialUntilATapThenPlays()
	{
		player.Start(3, false);
		player.Until(() => Shown("Tutorial3(Clone)"));
		// A further second with the tutorial still up shows that it waits for a tap rather than
		// timing out.
		host.Wait(1);
		Assert.True(Shown("Tutorial3(Clone)"));
		Assert.Equal(GamePlayManager.GAME_STATE.GS_TUTORIAL, Play.state);

		// (0, 4.5) is a world point off the board; the same point serves later as an off-board
		// drop.
		host.Tap(0, 4.5f);
		Assert.False(Shown("Tutorial3(Clone)"));
		Assert.Equal(GamePlayManager.GAME_STATE.GS_PLAY, Play.state);
	}

	[Fact]
	public void AFlowerMovesToAReachableEmptyCellByTapOrDragAndAnUnreachableCellIsMarkedAndRefused()
	{
		player.Start(1);
		// Level 1 starts with 10 moves (see the paused test), so one move leaves 9.
		player.Move(6, 6, 5, 1);
		Assert.NotNull(LevelPlayer.Flower(5, 1));
		Assert.Null(LevelPlayer.Flower(6, 6));
		Assert.Equal(9, GamePlaySetting.play_move_count);

		// (6,1) is now walled in by red, white and pink.
		player.Tap(0, 0);
		Assert.True(Play.markerContainer.transform.childCount > 0);
		player.Tap(6, 1);
		player.Settle();
		Assert.Null(LevelPlayer.Flower(6, 1));
		Assert.NotNull(LevelPlayer.Flower(0, 0));
		Assert.Equal(0, Play.markerContainer.transform.childCount);
		Assert.Equal(9, GamePlaySetting.play_move_count);

		Vector3 from = LevelPlayer.Cell(6, 2), over = LevelPlayer.Cell(5, 3), to = LevelPlayer.Cell(5, 4);
		// The third argument is true on press, null while moving and false on release. The path
		// markers show only while the press is held, and the release moves the flower and takes
		// the count from 9 to 8.
		host.Touch(from.x, from.y, true);
		host.Touch(over.x, over.y, null);
		host.Touch(to.x, to.y, null);
		Assert.True(Play.pathMarkerContainer.transform.childCount > 0);
		host.Touch(to.x, to.y, false);
		player.Settle();
		Assert.NotNull(LevelPlayer.Flower(5, 4));
		Assert.Null(LevelPlayer.Flower(6, 2));
		Assert.Equal(8, GamePlaySetting.play_move_count);
	}

	[Fact]
	public void ALineOfOneColourIsPickedScoredAndCountedTowardsItsGoalAndLinesInARowMakeACombo()
	{
		player.Start(1);
		FlowerObject picked = LevelPlayer.Flower(0, 0);
		// Moving (6,0) to (3,0) completes a red line of four that includes (0,0) and (3,0): at 10
		// points a flower that is 40, shown against the level's 105 goal.
		player.Tap(6, 0);
		player.Tap(3, 0);
		player.Until(() => LevelPlayer.Flower(0, 0) == null);
		// Unity's overloaded == reports a destroyed object as null, so picked is still alive a
		// frame after its cell empties and only later compares equal to null.
		host.Frame();
		Assert.False(picked == null, "a picked flower plays its death animation before it goes");
		player.Until(() => picked == null);
		player.Settle();
		Assert.Null(LevelPlayer.Flower(3, 0));
		Assert.Equal(40, GamePlaySetting.play_score);
		Assert.Equal("40/105", Play.scoreProgressBar.scoreValue.text);
		Assert.Equal(4, GamePlaySetting.GetFlowerCount(Flower.ColorType.red));
		Assert.True(Goal().completeCheck.activeSelf);
		Assert.False(Play.currentCombo.gameObject.activeSelf);

		// A second line on the very next move doubles the line's 40 to reach 80 and shows x2. The
		// count also falls from 9 to 8, so a move that makes a line still costs a move.
		player.Move(6, 2, 3, 2);
		Assert.Equal(80, GamePlaySetting.play_score);
		Assert.Equal("x2", Play.currentCombo.text);
		Assert.True(Play.currentCombo.gameObject.activeSelf);
		Assert.Equal(8, GamePlaySetting.play_move_count);
	}

	[Fact]
	public void AMoveWithoutALinePlantsNewFlowers()
	{
		player.Start(2);
		int flowers = GamePlaySetting.gameBoard.GetAllFlowerObjects().Count;
		// Level 2 plants appearCount flowers after a move that makes no line; the planted flowers
		// appear in both the model and the view, and no points are scored.
		player.Move(3, 0, 3, 1);
		Assert.Equal(flowers + GamePlaySetting.appearCount, GamePlaySetting.gameBoard.GetAllFlowerObjects().Count);
		Assert.Equal(flowers + GamePlaySetting.appearCount, Play.gameBoardView.flowerContainer.transform.childCount);
		Assert.Equal(0, GamePlaySetting.play_score);
	}

	[Theory]
	[InlineData("continueButton")]
	[InlineData("replayButton")]
	[InlineData("exitButton")]
	public void MetGoalsShowTheCompleteDialogThenHeroModeUntilTheMovesEndThenTheWinWhoseButtonsReturnToTheMap(string button)
	{
		// Meeting the goals turns on hero mode and shows the complete dialog, which is gone 4.5 s
		// later. Spending the remaining moves then leads to the win dialog.
		player.Start(1);
		player.MeetLevel1Goals();
		host.Frame();
		Assert.True(Shown("levelCompleteDialog"));
		Assert.True(GamePlaySetting.isHeroMode);
		host.Wait(4.5f);
		Assert.False(Shown("levelCompleteDialog"));

		player.SpendMoves();
		host.Wait(4);
		GameObject win = Play.gameWinDialog.gameObject;
		Assert.True(win.activeSelf);
		Assert.Equal("Level 1", Text(win, "levelText"));
		Assert.Equal("120", Text(win, "score"));
		Assert.Equal("120", Text(win, "bestScore"));
		// From the profile's 200 coins, the 30 earned give 230. Hearts stay at 5 and maxLevel
		// rises to 2, which unlocks level 2.
		Assert.Equal("30", Text(win, "earnedCoins"));
		Assert.Equal(1, Play.gameWinDialog.activeStars.Count(star => star.activeSelf));
		Assert.Equal(230, GameSetting.coin);
		Assert.Equal(5, GameSetting.heart);
		Assert.Equal(2, GameSetting.maxLevel);
		Assert.Equal(120, GameSetting.GetRecordedData(1).score);

		host.Click(button);
		host.Wait(5);
		Assert.Equal("LevelSelectScene", Engine.SceneName);
		Assert.False(LevelSelectManager.Instance.GetLevelItem(2).isLocked);
		// continue opens the map's level dialog on level 2, replay opens it on level 1, and exit
		// opens no dialog.
		string dialog = button == "exitButton" ? null : "Level " + (button == "continueButton" ? 2 : 1);
		Assert.Equal(dialog, Shown("levelSelectDialog") ? Text(LevelSelectManager.Instance.levelSelectDialog.gameObject, "levelText") : null);
	}

	[Theory]
	[InlineData("replayButton")]
	[InlineData("exitButton")]
	public void MovesSpentWithGoalsUnmetOfferMoreMovesForDiamondsThenTheGameOverWithGoalsMetAndMissed(string button)
	{
		player.Start(1);
		player.SpendMoves();
		GameObject more = Play.moreMoveDialog.gameObject;
		Assert.True(more.activeSelf);
		Assert.Equal(MoreMoveDialog.EXTRA_MOVE_TEXT, Text(more, "message"));
		// The first extra moves cost 1 diamond: buying them gives 3 moves and takes diamonds from
		// 10 to 9.
		Assert.Equal("1", Text(more, "price"));
		host.Click("playOnButton");
		host.Wait(1.5f);
		Assert.False(more.activeSelf);
		Assert.Equal(3, GamePlaySetting.play_move_count);
		Assert.Equal(9, GameSetting.diamond);

		// Too few diamonds: Play On is disabled and nothing is bought.
		player.Move(6, 0, 3, 0);
		GameSetting.diamond = 0;
		player.SpendMoves();
		Assert.Equal("4", Text(more, "price"));
		host.Click("playOnButton");
		host.Wait(1.5f);
		Assert.True(more.activeSelf);
		Assert.Equal(0, GamePlaySetting.play_move_count);

		host.Click("endGameButton");
		host.Wait(1.5f);
		GameObject over = Play.gameOverDialog.gameObject;
		Assert.True(over.activeSelf);
		// The 40 points against 105 count as a loss, yet the red goal shows as met. The loss takes
		// hearts from 5 to 4.
		Assert.Equal("40", Text(over, "score"));
		Assert.Equal("/105", Text(over, "goalScore"));
		LevelTargetElem1 red = Play.gameOverDialog.targetGrid.GetChild(0).GetComponent<LevelTargetElem1>();
		Assert.True(red.completeCheck.activeSelf);
		Assert.False(red.failCheck.activeSelf);
		Assert.Equal(4, GameSetting.heart);

		host.Click(button);
		host.Wait(1);
		Assert.Equal("LevelSelectScene", Engine.SceneName);
		// Only replay opens the map's level dialog.
		Assert.Equal(button == "replayButton", Shown("levelSelectDialog"));
	}

	[Fact]
	public void AnItemDraggedOntoTheBoardActsAndIsSpentAndItsPlusButtonBuysOneWithCoinsOrOpensTheCoinShop()
	{
		// With 1000 coins and no scissors held, the plus button can buy one scissor, which costs
		// all 1000 coins.
		GameSetting.coin = 1000;
		while (GameSetting.GetItemCount(GameItem.ItemType.scissor_flower) > 0) GameSetting.UseItem(GameItem.ItemType.scissor_flower);
		player.Start(2);
		player.Move(3, 0, 3, 1);
		int flowers = GamePlaySetting.gameBoard.GetAllFlowerObjects().Count;
		Vector3 button = Host.Find("item1").transform.position, target = LevelPlayer.Cell(5, 0);
		// Dragging item1 onto (5,0) removes that one flower and takes remove_one_flower from its
		// starting 5 to 4, so item1 is that item.
		host.Touch(button.x, button.y, true);
		host.Touch(target.x, target.y, null);
		host.Touch(target.x, target.y, false);
		player.Settle();
		Assert.Null(LevelPlayer.Flower(5, 0));
		Assert.Equal(flowers - 1, GamePlaySetting.gameBoard.GetAllFlowerObjects().Count);
		Assert.Equal(4, GameSetting.GetItemCount(GameItem.ItemType.remove_one_flower));

		host.Click("plusButton2");
		Assert.Equal(1, GameSetting.GetItemCount(GameItem.ItemType.scissor_flower));
		Assert.Equal(0, GameSetting.coin);
		// The plus button hides while a scissor is held. It returns a frame after the scissors are
		// used up, and with 0 coins a click on it opens the coin shop instead of buying.
		Assert.False(Shown("plusButton2"));

		while (GameSetting.GetItemCount(GameItem.ItemType.scissor_flower) > 0) GameSetting.UseItem(GameItem.ItemType.scissor_flower);
		host.Frame();
		host.Click("plusButton2");
		Assert.Equal(0, GameSetting.GetItemCount(GameItem.ItemType.scissor_flower));
		Assert.True(Shown("purchaseCoinDialog"));
	}

	[Fact]
	public void AnItemThatHitsNothingOrIsDroppedOffTheBoardIsNotSpent()
	{
		player.Start(2);
		player.Move(3, 0, 3, 1);
		Vector3 button = Host.Find("item1").transform.position;
		// Scans the 7×7 board row by row, taking i % 7 as column and i / 7 as row; for example, i
		// = 9 is cell (2,1).
		GameCell free = Enumerable.Range(0, 49).Select(i => GamePlaySetting.gameBoard.GetCell(i % 7, i / 7)).First(cell => cell.flowerObject == null);
		Vector3 empty = LevelPlayer.Cell(free.col, free.row);
		host.Touch(button.x, button.y, true);
		host.Touch(empty.x, empty.y, false);
		player.Settle();
		host.Touch(button.x, button.y, true);
		host.Touch(0, 4.5f, false);
		player.Settle();
		// A drop on an empty cell and a drop off the board both leave the count at 5, and no
		// dragged item object remains.
		Assert.Equal(5, GameSetting.GetItemCount(GameItem.ItemType.remove_one_flower));
		Assert.Null(Object.FindObjectOfType<GameItemMoving>());
	}

	[Fact]
	public void PauseByButtonOrEscapeStopsPlayMutesAndResumesOrExitsToTheMap()
	{
		player.Start(1);
		host.Key("escape");
		Assert.True(Shown("pauseDialog"));
		Assert.True(GamePlaySetting.isPaused);
		// While paused, taps move nothing: the count is still level 1's starting 10.
		player.Tap(6, 0);
		player.Tap(3, 0);
		Assert.Equal(10, GamePlaySetting.play_move_count);

		host.Click("musicMuteButton");
		host.Click("soundMuteButton");
		Assert.True(GameSetting.isMuteMusic);
		Assert.True(GameSetting.isMuteSoundEffect);
		host.Click("resumeButton");
		Assert.False(Shown("pauseDialog"));
		Assert.False(GamePlaySetting.isPaused);

		host.Click("pauseButton");
		Assert.True(Shown("pauseDialog"));
		host.Click("exitButton");
		host.Wait(1);
		Assert.Equal("LevelSelectScene", Engine.SceneName);
	}

	[Fact]
	public void ATimedLevelCountsDownAndAtZeroOffersMoreTimeForDiamonds()
	{
		player.Start(5);
		Assert.Equal("TIME", Play.limitType.text);
		// The remaining time is held in milliseconds and is already counting down when play
		// starts.
		Assert.InRange(GamePlaySetting.play_time_remind, 1, LevelManager.Instance().levelData.timeLimit * 1000);
		GamePlaySetting.play_time_remind = 0;
		host.Wait(1.5f);
		Assert.Equal(MoreMoveDialog.EXTRA_TIME_TEXT, Text(Play.moreMoveDialog.gameObject, "message"));
		host.Click("playOnButton");
		host.Wait(1.5f);
		Assert.Equal(GamePlayManager.GAME_STATE.GS_PLAY, Play.state);
		// Buying more time returns the game to play with over 19 s left after the 1.5 s wait.
		Assert.True(GamePlaySetting.play_time_remind > 19000);
	}
}
