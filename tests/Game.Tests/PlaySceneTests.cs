using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>
/// A level played in the play scene as the example builds it, entered from the map and driven by
/// the example's own input. Level 1 lays out four lines of one colour, each short of its fourth
/// flower at column 6, and plants nothing; level 2 plants flowers after a move without a line.
/// </summary>
public class PlaySceneTests : GameTest
{
	readonly Host host = new Host(false);

	public PlaySceneTests()
	{
		Scenes.Register();
		Game.LoadProfileDataFromLocal();
	}

	static GamePlayManager Play
	{
		get { return GamePlayManager.Instance; }
	}

	/// <summary>From the map: the level's dialog, then its play button, then frames until play starts.</summary>
	void Start(int level, bool untilPlay = true)
	{
		GameSetting.maxLevel = System.Math.Max(GameSetting.maxLevel, level);
		Game.level_select_status = GameManager.LevelSelectStatus.enter_status;
		Engine.LoadScene("LevelSelectScene");
		host.Frame();
		host.Click("LevelElem_" + level);
		host.Click("playButton");
		host.Frame();
		if (untilPlay) Settle();
	}

	/// <summary>Frames until the level has loaded and a move, an item or a dialog has played out.</summary>
	void Settle()
	{
		GamePlayManager.GAME_STATE[] busy = { GamePlayManager.GAME_STATE.GS_LOADLEVEL, GamePlayManager.GAME_STATE.GS_TUTORIAL,
			GamePlayManager.GAME_STATE.GS_RULE_APPLY, GamePlayManager.GAME_STATE.GS_RULE_ITEM_APPLY };
		for (int i = 0; i < 600 && (busy.Contains(Play.state) || GamePlaySetting.isItemApplying); i++)
			host.Frame();
	}

	/// <summary>The middle of a cell in world coordinates.</summary>
	static Vector3 Cell(int col, int row)
	{
		Vector2 foot = FlowerObject.GetCellPosition(col, row);
		return Play.gameBoardView.flowerContainer.transform.TransformPoint(new Vector3(foot.x, foot.y + 0.45f, 0));
	}

	void Tap(int col, int row)
	{
		Vector3 at = Cell(col, row);
		host.Touch(at.x, at.y, true);
		host.Touch(at.x, at.y, false);
	}

	void Move(int fromCol, int fromRow, int toCol, int toRow)
	{
		Tap(fromCol, fromRow);
		Tap(toCol, toRow);
		Settle();
	}

	/// <summary>Level 1's pink flower steps down and up column 6 until the moves are spent.</summary>
	void SpendMoves()
	{
		for (int i = 0; i < 30 && GamePlaySetting.play_move_count > 0 && Play.state == GamePlayManager.GAME_STATE.GS_PLAY; i++)
		{
			if (Flower(6, 6) != null) Move(6, 6, 6, 5);
			else Move(6, 5, 6, 6);
		}
		host.Wait(2);
	}

	/// <summary>Three lines: red, white and yellow.</summary>
	void MeetLevel1Goals()
	{
		Move(6, 0, 3, 0);
		Move(6, 2, 3, 2);
		Move(6, 4, 3, 4);
	}

	static FlowerObject Flower(int col, int row)
	{
		return GamePlaySetting.gameBoard.GetCell(col, row).flowerObject;
	}

	/// <summary>The panel's colour goal.</summary>
	static LevelTargetElement Goal()
	{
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
		Transform child = parent.transform.Find(name);
		TextMeshPro mesh = child.GetComponent<TextMeshPro>();
		return mesh != null ? mesh.text : child.GetComponent<UILabel>().text;
	}

	[Fact]
	public void LevelStartsWithItsSubTargetsThenShowsItsBoardGoalsAndLimit()
	{
		Start(4, false);
		Assert.True(Shown("levelSubTargetDialog"));
		Assert.Equal("Please remove all grasses.", Text(Play.levelSubDialog.gameObject, "description"));
		Assert.NotEqual(GamePlayManager.GAME_STATE.GS_PLAY, Play.state);

		host.Wait(4.5f);
		Assert.Equal(GamePlayManager.GAME_STATE.GS_PLAY, Play.state);
		Assert.False(Shown("levelSubTargetDialog"));
		LevelData level = LevelManager.Instance().levelData;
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
	public void AFlowerMovesToAReachableEmptyCellByTapOrDragAndAnUnreachableCellIsMarkedAndRefused()
	{
		Start(1);
		Move(6, 6, 5, 1);
		Assert.NotNull(Flower(5, 1));
		Assert.Null(Flower(6, 6));
		Assert.Equal(9, GamePlaySetting.play_move_count);

		// (6,1) is now walled in by red, white and pink.
		Tap(0, 0);
		Assert.True(Play.markerContainer.transform.childCount > 0);
		Tap(6, 1);
		Settle();
		Assert.Null(Flower(6, 1));
		Assert.NotNull(Flower(0, 0));
		Assert.Equal(0, Play.markerContainer.transform.childCount);
		Assert.Equal(9, GamePlaySetting.play_move_count);

		Vector3 from = Cell(6, 2), over = Cell(5, 3), to = Cell(5, 4);
		host.Touch(from.x, from.y, true);
		host.Touch(over.x, over.y, null);
		host.Touch(to.x, to.y, null);
		Assert.True(Play.pathMarkerContainer.transform.childCount > 0);
		host.Touch(to.x, to.y, false);
		Settle();
		Assert.NotNull(Flower(5, 4));
		Assert.Null(Flower(6, 2));
		Assert.Equal(8, GamePlaySetting.play_move_count);
	}

	[Fact]
	public void ALineOfOneColourIsPickedScoredAndCountedTowardsItsGoalAndLinesInARowMakeACombo()
	{
		Start(1);
		Move(6, 0, 3, 0);
		Assert.Null(Flower(0, 0));
		Assert.Null(Flower(3, 0));
		Assert.Equal(40, GamePlaySetting.play_score);
		Assert.Equal("40/105", Play.scoreProgressBar.scoreValue.text);
		Assert.Equal(4, GamePlaySetting.GetFlowerCount(global::Flower.ColorType.red));
		Assert.True(Goal().completeCheck.activeSelf);
		Assert.False(Play.currentCombo.gameObject.activeSelf);

		Move(6, 2, 3, 2);
		Assert.Equal(80, GamePlaySetting.play_score);
		Assert.Equal("x2", Play.currentCombo.text);
		Assert.True(Play.currentCombo.gameObject.activeSelf);
		Assert.Equal(8, GamePlaySetting.play_move_count);
	}

	[Fact]
	public void AMoveWithoutALinePlantsNewFlowers()
	{
		Start(2);
		int flowers = GamePlaySetting.gameBoard.GetFlowerCount();
		Move(3, 0, 3, 1);
		Assert.Equal(flowers + GamePlaySetting.appearCount, GamePlaySetting.gameBoard.GetFlowerCount());
		Assert.Equal(flowers + GamePlaySetting.appearCount, Play.gameBoardView.flowerContainer.transform.childCount);
		Assert.Equal(0, GamePlaySetting.play_score);
	}

	[Theory]
	[InlineData("continueButton")]
	[InlineData("replayButton")]
	[InlineData("exitButton")]
	public void MetGoalsShowTheCompleteDialogThenHeroModeUntilTheMovesEndThenTheWinWhoseButtonsReturnToTheMap(string button)
	{
		Start(1);
		MeetLevel1Goals();
		host.Frame();
		Assert.True(Shown("levelCompleteDialog"));
		Assert.True(GamePlaySetting.isHeroMode);
		host.Wait(4.5f);
		Assert.False(Shown("levelCompleteDialog"));

		SpendMoves();
		host.Wait(4);
		GameObject win = Play.gameWinDialog.gameObject;
		Assert.True(win.activeSelf);
		Assert.Equal("Level 1", Text(win, "levelText"));
		Assert.Equal("120", Text(win, "score"));
		Assert.Equal("120", Text(win, "bestScore"));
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
		string dialog = button == "exitButton" ? null : "Level " + (button == "continueButton" ? 2 : 1);
		Assert.Equal(dialog, Shown("levelSelectDialog") ? Text(LevelSelectManager.Instance.levelSelectDialog.gameObject, "levelText") : null);
	}

	[Theory]
	[InlineData("replayButton")]
	[InlineData("exitButton")]
	public void MovesSpentWithGoalsUnmetOfferMoreMovesForDiamondsThenTheGameOverWithGoalsMetAndMissed(string button)
	{
		Start(1);
		SpendMoves();
		GameObject more = Play.moreMoveDialog.gameObject;
		Assert.True(more.activeSelf);
		Assert.Equal(MoreMoveDialog.EXTRA_MOVE_TEXT, Text(more, "message"));
		Assert.Equal("1", Text(more, "price"));
		host.Click("playOnButton");
		host.Wait(1.5f);
		Assert.False(more.activeSelf);
		Assert.Equal(3, GamePlaySetting.play_move_count);
		Assert.Equal(9, GameSetting.diamond);

		// Too few diamonds: Play On is disabled and nothing is bought.
		Move(6, 0, 3, 0);
		GameSetting.diamond = 0;
		SpendMoves();
		Assert.Equal("4", Text(more, "price"));
		host.Click("playOnButton");
		host.Wait(1.5f);
		Assert.True(more.activeSelf);
		Assert.Equal(0, GamePlaySetting.play_move_count);

		host.Click("endGameButton");
		host.Wait(1.5f);
		GameObject over = Play.gameOverDialog.gameObject;
		Assert.True(over.activeSelf);
		Assert.Equal("40", Text(over, "score"));
		Assert.Equal("/105", Text(over, "goalScore"));
		LevelTargetElem1 red = Play.gameOverDialog.targetGrid.GetChild(0).GetComponent<LevelTargetElem1>();
		Assert.True(red.completeCheck.activeSelf);
		Assert.False(red.failCheck.activeSelf);
		Assert.Equal(4, GameSetting.heart);

		host.Click(button);
		host.Wait(1);
		Assert.Equal("LevelSelectScene", Engine.SceneName);
		Assert.Equal(button == "replayButton", Shown("levelSelectDialog"));
	}

	[Fact]
	public void AnItemDraggedOntoTheBoardActsAndIsSpentAndItsPlusButtonBuysOneWithCoinsOrOpensTheCoinShop()
	{
		GameSetting.coin = 1000;
		while (GameSetting.GetItemCount(GameItem.ItemType.scissor_flower) > 0) GameSetting.UseItem(GameItem.ItemType.scissor_flower);
		Start(2);
		Move(3, 0, 3, 1);
		int flowers = GamePlaySetting.gameBoard.GetFlowerCount();
		Vector3 button = Host.Find("item1").transform.position, target = Cell(5, 0);
		host.Touch(button.x, button.y, true);
		host.Touch(target.x, target.y, null);
		host.Touch(target.x, target.y, false);
		Settle();
		Assert.Null(Flower(5, 0));
		Assert.Equal(flowers - 1, GamePlaySetting.gameBoard.GetFlowerCount());
		Assert.Equal(4, GameSetting.GetItemCount(GameItem.ItemType.remove_one_flower));

		host.Click("plusButton2");
		Assert.Equal(1, GameSetting.GetItemCount(GameItem.ItemType.scissor_flower));
		Assert.Equal(0, GameSetting.coin);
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
		Start(2);
		Move(3, 0, 3, 1);
		Vector3 button = Host.Find("item1").transform.position;
		GameCell free = Enumerable.Range(0, 49).Select(i => GamePlaySetting.gameBoard.GetCell(i % 7, i / 7)).First(cell => cell.flowerObject == null);
		Vector3 empty = Cell(free.col, free.row);
		host.Touch(button.x, button.y, true);
		host.Touch(empty.x, empty.y, false);
		Settle();
		host.Touch(button.x, button.y, true);
		host.Touch(0, 4.5f, false);
		Settle();
		Assert.Equal(5, GameSetting.GetItemCount(GameItem.ItemType.remove_one_flower));
		Assert.Null(Object.FindObjectOfType<GameItemMoving>());
	}

	[Fact]
	public void PauseByButtonOrEscapeStopsPlayMutesAndResumesOrExitsToTheMap()
	{
		Start(1);
		host.Key("escape");
		Assert.True(Shown("pauseDialog"));
		Assert.True(GamePlaySetting.isPaused);
		Tap(6, 0);
		Tap(3, 0);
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
		Start(5);
		Assert.Equal("TIME", Play.limitType.text);
		Assert.InRange(GamePlaySetting.play_time_remind, 1, LevelManager.Instance().levelData.timeLimit * 1000);
		GamePlaySetting.play_time_remind = 0;
		host.Wait(1.5f);
		Assert.Equal(MoreMoveDialog.EXTRA_TIME_TEXT, Text(Play.moreMoveDialog.gameObject, "message"));
		host.Click("playOnButton");
		host.Wait(1.5f);
		Assert.Equal(GamePlayManager.GAME_STATE.GS_PLAY, Play.state);
		Assert.True(GamePlaySetting.play_time_remind > 19000);
	}
}
