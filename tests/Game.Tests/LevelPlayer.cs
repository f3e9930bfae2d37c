using System.Linq;
using UnityEngine;

/// <summary>
/// Plays a level in the play scene as the example builds it: entered from the map, moves given as
/// taps and drags on the board's cells. Level 1 lays out four lines of one colour, each short of its
/// fourth flower at column 6, and plants nothing.
/// </summary>
public class LevelPlayer
{
	readonly Host host;

	public LevelPlayer(Host host)
	{
		this.host = host;
	}

	public static GamePlayManager Play
	{
		get { return GamePlayManager.Instance; }
	}

	/// <summary>From the map: the level's dialog, then its play button, then frames until play starts.</summary>
	public void Start(int level, bool untilPlay = true)
	{
		GameSetting.maxLevel = System.Math.Max(GameSetting.maxLevel, level);
		Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.enter_status;
		Engine.LoadScene("LevelSelectScene");
		host.Frame();
		host.Click("LevelElem_" + level);
		host.Click("playButton");
		host.Frame();
		if (untilPlay) Settle();
	}

	/// <summary>Frames until the level has loaded and a move, an item or a dialog has played out.</summary>
	public void Settle()
	{
		GamePlayManager.GAME_STATE[] busy = { GamePlayManager.GAME_STATE.GS_LOADLEVEL, GamePlayManager.GAME_STATE.GS_TUTORIAL,
			GamePlayManager.GAME_STATE.GS_RULE_APPLY, GamePlayManager.GAME_STATE.GS_RULE_ITEM_APPLY };
		Until(() => !busy.Contains(Play.state) && !GamePlaySetting.isItemApplying);
	}

	/// <summary>Frames until it holds; the test fails if it does not within 600 (40 seconds at the game's 15 frames a second).</summary>
	public void Until(System.Func<bool> done)
	{
		for (int i = 0; i < 600 && !done(); i++) host.Frame();
		Xunit.Assert.True(done(), "the game did not reach the awaited state within 600 frames");
	}

	/// <summary>The middle of a cell in world coordinates, on the play or the bonus scene's board.</summary>
	public static Vector3 Cell(int col, int row)
	{
		Vector2 foot = FlowerObject.GetCellPosition(col, row);
		return Object.FindObjectOfType<GameBoardView>().flowerContainer.transform.TransformPoint(new Vector3(foot.x, foot.y + 0.45f, 0));
	}

	public void Tap(int col, int row)
	{
		Vector3 at = Cell(col, row);
		host.Tap(at.x, at.y);
	}

	public void Move(int fromCol, int fromRow, int toCol, int toRow)
	{
		Tap(fromCol, fromRow);
		Tap(toCol, toRow);
		Settle();
	}

	/// <summary>Level 1's pink flower steps down and up column 6 until the moves are spent.</summary>
	public void SpendMoves()
	{
		for (int i = 0; i < 30 && GamePlaySetting.play_move_count > 0 && Play.state == GamePlayManager.GAME_STATE.GS_PLAY; i++)
		{
			if (Flower(6, 6) != null) Move(6, 6, 6, 5);
			else Move(6, 5, 6, 6);
		}
		host.Wait(2);
	}

	/// <summary>Three lines: red, white and yellow.</summary>
	public void MeetLevel1Goals()
	{
		Move(6, 0, 3, 0);
		Move(6, 2, 3, 2);
		Move(6, 4, 3, 4);
	}

	public static FlowerObject Flower(int col, int row)
	{
		return GamePlaySetting.gameBoard.GetCell(col, row).flowerObject;
	}
}
