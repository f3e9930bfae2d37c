/*
 * Plays pack 1's bonus level through the real scene flow. Start wins levels 1 to 20 so the map's
 * bonus is open, taps it, and frames until the tip gives way to play. Clear and Lay replace the
 * random board with a known one, working through the bonus board view and the shared game board.
 * EndByTime zeroes the remaining time so the next frame ends the round. The tests then check the
 * tip and clock, scoring a line, the game-over dialog, replay with and without hearts, and
 * pausing.
 */
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Pack 1's bonus level played in the bonus scene as the example builds it, entered from the map
/// and driven by the example's own input. The rules fill the board at random, so a test that needs
/// a line lays its own flowers. The clock is the real one; a test ends the time by setting it.
/// </summary>
public class BonusPlaySceneTests : GameTest
{
	readonly Host host = new Host(false);
	readonly LevelPlayer player;

	public BonusPlaySceneTests()
	{
		// Registers the scenes that Start loads by name and loads the profile from the test's
		// empty prefs folder, so each test begins from the same hearts and coins.
		Scenes.Register();
		Game.LoadProfileDataFromLocal();
		player = new LevelPlayer(host);
	}

	static BonusPlayManager Bonus
	{
		get { return BonusPlayManager.Instance; }
	}

	static bool Shown(string name)
	{
		return Host.Find(name) != null;
	}

	/// <summary>Pack 1 won, its bonus level tapped on the map; then frames until the tip is over.</summary>
	void Start(bool untilPlay = true)
	{
		GameSetting.maxLevel = 20;
		// Every level of pack 1 is saved as won with score 100 and one star. Winning level 20 is
		// what opens the pack's bonus level on the map, as LevelSelectSceneTests checks.
		for (int level = 1; level <= 20; level++) Game.SaveLevelPlayRecord(level, 100, 1);
		Game.level_select_status = GameManager.LevelSelectStatus.enter_status;
		Engine.LoadScene("LevelSelectScene");
		// One frame builds the map before the click looks for LevelElem_Bonus, and the frame after
		// the click lets the bonus scene load.
		host.Frame();
		host.Click("LevelElem_Bonus");
		host.Frame();
		// With untilPlay false the caller can still see the tip and the flowers appearing. Until
		// fails the test if play is not reached within 600 frames.
		if (untilPlay) player.Until(() => Bonus.state == BonusPlayManager.GAME_STATE.GS_PLAY);
	}

	static void Clear()
	{
		// Empties all 49 cells of the 7 by 7 board, so a test lays only the flowers it needs.
		for (int col = 0; col < 7; col++)
			for (int row = 0; row < 7; row++) GamePlaySetting.gameBoard.DestroyCell(col, row);
	}

	/// <summary>A red flower of that kind laid at each cell, given as column, row.</summary>
	static void Lay(Flower.FlowerKind kind, Flower.BonusType bonus, params int[] cells)
	{
		// cells holds column, row pairs, so Lay(k, b, 0, 0, 1, 0) lays two flowers, at (0,0) and
		// (1,0). An odd count would read past the end of the array.
		for (int i = 0; i < cells.Length; i += 2)
		{
			Flower flower = new Flower { col = cells[i], row = cells[i + 1], colorType = Flower.ColorType.red, flowerKind = kind, bonusType = bonus };
			// The piece is made by the bonus scene's own board view, placed at its cell, then
			// registered in the shared board, so both the rules and the view see it.
			FlowerObject piece = Bonus.gameBoardView.CreateFlowerObject(flower, false);
			piece.UpdateCell();
			GamePlaySetting.gameBoard.AddFlowerObject(piece, flower.col, flower.row);
		}
	}

	void EndByTime()
	{
		// The round ends on the next frame instead of after the real minute runs out.
		GamePlaySetting.play_time_remind = 0;
		host.Frame();
	}

	[Fact]
	public void TheBonusLevelShowsItsTipThenPlaysOnTheBoardTheRulesFillWhileTheTimeRuns()
	{
		Start(false);
		player.Until(() => Shown("tipDialog"));
		// Time.time is taken when the tip first shows, to measure how long it stays up.
		float shownAt = Time.time;
		Assert.Equal("BonusPlayScene", Engine.SceneName);
		Assert.True(Shown("tipDialog"));
		Assert.Equal(BonusPlayManager.GAME_STATE.GS_APPEAR_FLOWER, Bonus.state);
		// While the tip shows, the rules have already laid five flowers, both in the board and as
		// children of the view's container.
		Assert.Equal(5, GamePlaySetting.gameBoard.GetAllFlowerObjects().Count);
		Assert.Equal(5, Bonus.gameBoardView.flowerContainer.transform.childCount);
		// A short real wait plus a frame shows that the clock does not run while the tip is up:
		// the full play time and 01:00 remain.
		Thread.Sleep(50);
		host.Frame();
		Assert.Equal(GamePlaySetting.BONUS_PLAY_TIME, GamePlaySetting.play_time_remind);
		Assert.Equal("01:00", Bonus.timeBarProgress.timeValue.text);

		player.Until(() => Bonus.state == BonusPlayManager.GAME_STATE.GS_PLAY);
		Assert.Equal(BonusPlayManager.GAME_STATE.GS_PLAY, Bonus.state);
		Assert.False(Shown("tipDialog"));
		// The tip stays for between 3 and 3.5 seconds of game time.
		Assert.InRange(Time.time - shownAt, 3f, 3.5f);
		// After 1.1 s of real time, the remaining time must have fallen without reaching zero, and
		// the time bar still has width.
		Thread.Sleep(1100);
		host.Frame();
		Assert.InRange(GamePlaySetting.play_time_remind, 1, 59000);
		Assert.NotEqual("01:00", Bonus.timeBarProgress.timeValue.text);
		Assert.True(Bonus.timeBarProgress.progressTrans.localScale.x > 0);
	}

	[Fact]
	public void AMoveThatMakesALinePicksItAndShowsAndSavesTheCoinsAndDiamondsWonAndAMissPlantsFlowers()
	{
		Start();
		int coins = GameSetting.coin;
		Clear();
		// Three red coin flowers sit on row 0, columns 0 to 2, with a red fairy at (6,6). Moving
		// the fairy to (3,0) completes a red line of four.
		Lay(Flower.FlowerKind.coin, Flower.BonusType.coin_bonus_100, 0, 0, 1, 0, 2, 0);
		Lay(Flower.FlowerKind.fairy, Flower.BonusType.none, 6, 6);
		player.Tap(6, 6);
		player.Tap(3, 0);
		host.Wait(2);
		Assert.Empty(GamePlaySetting.gameBoard.GetAllFlowerObjects());
		// Each of the three coin flowers carries a 100 bonus, so 3 × 100 = 300. The reload shows
		// the coins were saved, not just shown.
		Assert.Equal("300", Bonus.playGetCoin.text);
		Assert.Equal("1", Bonus.playGetDiamond.text);
		Assert.Equal(coins + 300, GameSetting.coin);
		Game.LoadProfileDataFromLocal();
		Assert.Equal(coins + 300, GameSetting.coin);

		Clear();
		Lay(Flower.FlowerKind.fairy, Flower.BonusType.none, 0, 0);
		// This move makes no line: the fairy goes from (0,0) to (6,6), the miss plants flowers,
		// six are on the board counting the moved one, and play goes on.
		player.Tap(0, 0);
		player.Tap(6, 6);
		host.Wait(2);
		Assert.Equal(6, GamePlaySetting.gameBoard.GetAllFlowerObjects().Count);
		Assert.Equal(BonusPlayManager.GAME_STATE.GS_PLAY, Bonus.state);
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void TimeOutOrAFullBoardEndsTheRoundWithWhatWasWonAndEndReturnsToTheMap(bool timeOut)
	{
		Start();
		// The coins won are set directly, so both ways of ending must show 250 and the happy face.
		GamePlaySetting.play_coin = 250;
		if (timeOut) EndByTime();
		else
		{
			int[] cells = new int[98];
			// Pairs for all 49 cells, row by row: i = 8 gives column 1, row 1, and i = 48 gives
			// column 6, row 6.
			for (int i = 0; i < 49; i++) { cells[2 * i] = i % 7; cells[2 * i + 1] = i / 7; }
			Clear();
			Lay(Flower.FlowerKind.general, Flower.BonusType.none, cells);
			// A board with no empty cell ends the round on the next frame.
			host.Frame();
		}
		Assert.Equal(BonusPlayManager.GAME_STATE.GS_GAMEOVER, Bonus.state);
		Assert.True(Shown("bonusGameOverDialog"));
		Assert.Equal("250", Bonus.gameOverDialog.coinLabel.text);
		Assert.True(Bonus.gameOverDialog.happyObject.activeSelf);
		Assert.False(Bonus.gameOverDialog.sadObject.activeSelf);

		// End returns to the map flagged as after a bonus play, with level select enabled again.
		host.Click("endButton");
		host.Frame();
		Assert.Equal("LevelSelectScene", Engine.SceneName);
		Assert.Equal(GameManager.LevelSelectStatus.end_bonus_play_status, Game.level_select_status);
		Assert.False(Game.isDisableLevelSelect);
	}

	[Fact]
	public void ReplaySpendsAHeartAndPlaysAgainOrWithNoHeartsOffersHeartsOnTheMap()
	{
		Start();
		EndByTime();
		// Nothing was won, so the dialog shows 0 and the sad face.
		Assert.Equal("0", Bonus.gameOverDialog.coinLabel.text);
		Assert.True(Bonus.gameOverDialog.sadObject.activeSelf);
		host.Click("replayButton");
		host.Frame();
		// Entering the bonus took one heart and the replay another, so 5 − 2 = 3. The replay
		// restarts from the flowers appearing, with the full time.
		Assert.Equal(3, GameSetting.heart);
		Assert.Equal(BonusPlayManager.GAME_STATE.GS_APPEAR_FLOWER, Bonus.state);
		Assert.Equal(GamePlaySetting.BONUS_PLAY_TIME, GamePlaySetting.play_time_remind);

		player.Until(() => Bonus.state == BonusPlayManager.GAME_STATE.GS_PLAY);
		// With no hearts left, replay goes back to the map and offers hearts instead, after about
		// a second.
		GameSetting.heart = 0;
		EndByTime();
		host.Click("replayButton");
		host.Wait(1);
		Assert.Equal("LevelSelectScene", Engine.SceneName);
		Assert.True(Shown("buyHeartDialog"));
	}

	[Fact]
	public void PauseByButtonOrEscapeStopsTheClockAndResumesOrExitsToTheMap()
	{
		Start();
		host.Click("pauseButton");
		Assert.True(Shown("pauseDialog"));
		Assert.True(GamePlaySetting.isPaused);
		// While paused, a real wait and a frame leave the remaining time unchanged.
		int left = GamePlaySetting.play_time_remind;
		Thread.Sleep(50);
		host.Frame();
		Assert.Equal(left, GamePlaySetting.play_time_remind);
		host.Click("resumeButton");
		Assert.False(Shown("pauseDialog"));
		Assert.False(GamePlaySetting.isPaused);

		// Escape opens the same pause dialog, and exit leaves for the map with the same status as
		// the end button.
		host.Key("escape");
		Assert.True(Shown("pauseDialog"));
		host.Click("exitButton");
		host.Frame();
		Assert.Equal("LevelSelectScene", Engine.SceneName);
		Assert.Equal(GameManager.LevelSelectStatus.end_bonus_play_status, Game.level_select_status);
	}
}
