using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The rules on boards laid in the play scene as the example builds it: level 1 (10 moves, no new
/// flowers) is entered from the map, then its board is replaced by one laid from tokens through the
/// scene's own GameBoardView. A rule test asserts on RuleManager's result alone; a test of what
/// follows from it plays a move, as the player does. A cell is a token:
/// "." empty, "#" rock, "%" grass, "^" thistle, else a color (r p w y, * for all) after an
/// optional kind letter (s stem, b bomb, o pollen sac, c coin, x score, f fairy, l lucky, v vine,
/// u bud, e seed).
/// </summary>
public class RuleTests : GameTest
{
	const string Kinds = "gnsbocxflvue", Colors = ".*rpwy";
	readonly Host host = new Host(false);
	readonly LevelPlayer player;

	static RuleManager Rules
	{
		get { return Singleton<RuleManager>.Instance; }
	}

	static GamePlayManager Play
	{
		get { return LevelPlayer.Play; }
	}

	public RuleTests()
	{
		Scenes.Register();
		Game.LoadProfileDataFromLocal();
		player = new LevelPlayer(host);
		player.Start(1);
	}

	void Lay(params string[] rows)
	{
		Lay((col, row) => row < rows.Length && col < rows[row].Split(' ').Length ? rows[row].Split(' ')[col] : ".");
	}

	/// <summary>The tokens as a level's board, loaded by the play scene's view in place of the level's.</summary>
	void Lay(Func<int, int, string> token)
	{
		LevelData data = new LevelData();
		for (int col = 0; col < 7; col++)
		{
			for (int row = 0; row < 7; row++)
			{
				string t = token(col, row);
				int obstacle = "%^#".IndexOf(t[0]);
				if (obstacle >= 0)
					data.obstacles.Add(new Obstacle((Obstacle.ObStacleType)obstacle, col, row));
				else if (t != ".")
				{
					Flower f = new Flower { col = col, row = row, colorType = (Flower.ColorType)Colors.IndexOf(t[t.Length - 1]) };
					f.flowerKind = (Flower.FlowerKind)(t.Length > 1 ? Kinds.IndexOf(t[0]) : 0);
					f.bonusType = f.flowerKind == Flower.FlowerKind.coin ? Flower.BonusType.coin_bonus_10 : f.flowerKind == Flower.FlowerKind.score ? Flower.BonusType.score_bonus_1 : Flower.BonusType.none;
					data.flowers.Add(f);
				}
			}
		}
		Play.gameBoardView.ClearAllElements(false);
		Play.gameBoardView.LoadGameBoard(data, false);
	}

	// No two neighbours share a color in any direction, so no flower put anywhere makes a line.
	static string Parity(int col, int row)
	{
		return "rpwy"[col % 2 + 2 * (row % 2)].ToString();
	}

	static RemoveCellGroup Group
	{
		get { return Assert.Single(GamePlaySetting.removeCellGroupList); }
	}

	static List<string> Cells(IEnumerable<GameCell> cells)
	{
		return cells.Select(c => c.col + "," + c.row).OrderBy(s => s).ToList();
	}

	static List<string> Cells(IEnumerable<Flower> flowers)
	{
		return flowers.Select(f => f.col + "," + f.row).OrderBy(s => s).ToList();
	}

	[Theory]
	[InlineData(1, 2, 1, 0)]
	[InlineData(2, 1, 0, 1)]
	[InlineData(1, 1, 1, 1)]
	[InlineData(5, 1, -1, 1)]
	public void LineOfTheMinimumLengthIsPickedInEachDirection(int col, int row, int stepCol, int stepRow)
	{
		List<string> line = Enumerable.Range(0, RuleManager.LINE_LENGTH).Select(i => (col + stepCol * i) + "," + (row + stepRow * i)).ToList();
		Lay((c, r) => line.Contains(c + "," + r) ? "r" : (c == 0 && r == 6 ? "p" : "."));

		Rules.ApplyGameRule(false);

		Assert.Equal(GamePlaySetting.MatchResult_Type.IsMatched, GamePlaySetting.match_result);
		Assert.Equal(RemoveCellGroup.RemoveCellGroup_SourceType.general, Group.sourceType);
		Assert.Equal(line.OrderBy(s => s).ToList(), Cells(Group.removeGameCellList));
		Assert.Empty(Group.newFlowerList);
		Assert.Equal(40, GamePlaySetting.play_score);
		Assert.Equal(4, GamePlaySetting.GetFlowerCount(Flower.ColorType.red));
	}

	[Fact]
	public void CrossingLinesCountForTheLineGoals()
	{
		Lay("r r r r r", "r", "r", "r");

		Rules.ApplyGameRule(false);

		Assert.Equal(8, Group.removeGameCellList.Count);
		Assert.Equal(160, GamePlaySetting.play_score);
		Assert.Equal(5, GamePlaySetting.play_max_line);
		Assert.Equal(2, GamePlaySetting.play_max_direction);
	}

	[Fact]
	public void APlantedFlowerThatMakesALineIsPickedInTheCascade()
	{
		// Level 2 plants three flowers. The move from (5,0) to (6,0) leaves two cells free, (5,0) and
		// (3,3), and (3,3) ends a line of three in each color, one per direction.
		player.Start(2);
		string[] arms = { "0,3 1,3 2,3 r", "3,0 3,1 3,2 p", "4,4 5,5 6,6 w", "2,4 1,5 0,6 y" };
		Lay((c, r) => (c == 3 && r == 3) || (c == 6 && r == 0) ? "." : (arms.FirstOrDefault(a => a.Split(' ').Contains(c + "," + r)) ?? Parity(c, r)).Split(' ').Last());

		player.Move(5, 0, 6, 0);

		Assert.Null(LevelPlayer.Flower(3, 3));
		Assert.Single(arms, arm => arm.Split(' ').Take(3).All(cell => LevelPlayer.Flower(cell[0] - '0', cell[2] - '0') == null));
		Assert.InRange(GamePlaySetting.gameBoard.GetAllFlowerObjects().Count, 0, 49 - RuleManager.LINE_LENGTH);
	}

	[Fact]
	public void AFullBoardEndsTheGameAndOffersToRemoveFlowersForDiamonds()
	{
		// Level 2 plants flowers: the move leaves one cell free, and the one flower planted fills it.
		player.Start(2);
		Lay((c, r) => c == 6 && r == 0 ? "." : Parity(c, r));

		player.Move(5, 0, 6, 0);
		player.Until(() => Play.moreMoveDialog.gameObject.activeSelf);

		Assert.True(GamePlaySetting.gameBoard.IsFullBoard());
		Assert.Equal(GameSetting.GameOverType.FullBoard, LevelManager.Instance().CheckGameOverType());
		Assert.Equal(MoreMoveDialog.RAND_REMOVE_TEXT, Play.moreMoveDialog.MessageLabel.text);
	}

	[Fact]
	public void StemFlowerTakesItsRowAndColumn()
	{
		Lay(". . p", ". . .", "r r sr r p", ". . #", ". . w");

		Rules.ApplyGameRule(false);

		Assert.Equal(RemoveCellGroup.RemoveCellGroup_SourceType.stem_flower, Group.sourceType);
		Assert.Equal(new[] { 2, 2 }, new[] { Group.col, Group.row });
		Assert.Equal(new List<string> { "0,2", "1,2", "2,0", "2,2", "2,4", "3,2", "4,2" }, Cells(Group.removeGameCellList));
	}

	[Fact]
	public void BonusFlowersPayWhenPicked()
	{
		GameSetting.coin = 0;
		GameSetting.diamond = 0;
		Lay("cr xr fr lr");

		Rules.ApplyGameRule(false);

		Assert.Equal(10, GamePlaySetting.get_coin);
		Assert.Equal(10, GameSetting.coin);
		Assert.Equal(1, GamePlaySetting.play_diamond);
		Assert.Equal(1, GameSetting.diamond);
		Assert.Equal(5, GamePlaySetting.GetFlowerCount(Flower.ColorType.red));
		Assert.Equal(50, GamePlaySetting.play_score);
		Assert.Equal(11, GamePlaySetting.play_move_count);
	}

	[Fact]
	public void VineInALineIsFreedNotPicked()
	{
		Lay("r vr r r");

		Rules.ApplyGameRule(false);

		Assert.Equal(new List<string> { "0,0", "2,0", "3,0" }, Cells(Group.removeGameCellList));
		Flower freed = Assert.Single(Group.changeFlowerList);
		Assert.Equal(new object[] { 1, 0, Flower.FlowerKind.general, Flower.ColorType.red }, new object[] { freed.col, freed.row, freed.flowerKind, freed.colorType });
	}

	[Fact]
	public void BudsAndSeedsMakeNoLineAndGrowWhenFlowersArePlanted()
	{
		Lay("r r r ur", "ep");

		Rules.ApplyGameRule(false);

		Assert.Equal(GamePlaySetting.MatchResult_Type.IsNotMatched, GamePlaySetting.match_result);
		Assert.Equal(new[] { "0,1 flower_bud", "3,0 general" }, Group.changeFlowerList.Select(f => f.col + "," + f.row + " " + f.flowerKind).OrderBy(s => s));
	}

	[Fact]
	public void GrassAndThistleBesideALineGoAndARockStays()
	{
		Lay(". % #", "r r r r ^", ". . #");

		Rules.ApplyGameRule(false);
		Assert.Equal(new List<string> { "0,1", "1,0", "1,1", "2,1", "3,1", "4,1" }, Cells(Group.removeGameCellList));

		Rules.ApplyGameRule_UseItem(GamePlaySetting.gameBoard.GetCell(0, 0), GameItem.ItemType.scissor_flower, Flower.ColorType.none);
		Assert.Equal(new List<string> { "1,0" }, Cells(Group.removeGameCellList));
	}

	// On the parity board: 16 red, 12 pink, 12 white, 9 yellow; red at even columns of even rows.
	[Theory]
	[InlineData(GameItem.ItemType.bomb, 3, 3, 9, RemoveCellGroup.RemoveCellGroup_SourceType.item_bomb)]
	[InlineData(GameItem.ItemType.bomb_item, 2, 4, 16, RemoveCellGroup.RemoveCellGroup_SourceType.item_bomb)]
	[InlineData(GameItem.ItemType.scissor_flower, 5, 4, 7, RemoveCellGroup.RemoveCellGroup_SourceType.item_scissor)]
	[InlineData(GameItem.ItemType.more_flower_after_end, -1, -1, 16, RemoveCellGroup.RemoveCellGroup_SourceType.item_more_flower_after_end)]
	public void ItemPicksItsCells(GameItem.ItemType item, int col, int row, int picked, RemoveCellGroup.RemoveCellGroup_SourceType sourceType)
	{
		Lay(Parity);

		Rules.ApplyGameRule_UseItem(GamePlaySetting.gameBoard.GetCell(col, row), item, Flower.ColorType.none);

		Assert.Equal(GamePlaySetting.MatchResult_Type.IsMatched, GamePlaySetting.match_result);
		Assert.Equal(sourceType, Group.sourceType);
		Assert.Equal(picked, Group.removeGameCellList.Count);
		Assert.Equal(10 * picked, GamePlaySetting.play_score);
		if (item == GameItem.ItemType.bomb_item || item == GameItem.ItemType.more_flower_after_end)
			Assert.All(Group.removeGameCellList, c => Assert.Equal(Flower.ColorType.red, c.flowerObject.flower.colorType));
	}

	[Fact]
	public void PollenSacPaintsAroundItAndCountPlusRaisesAColorsBonus()
	{
		Lay(Parity);

		Rules.ApplyGameRule_UseItem(GamePlaySetting.gameBoard.GetCell(3, 3), GameItem.ItemType.pollen_sac, Flower.ColorType.red);
		Assert.Equal(RemoveCellGroup.RemoveCellGroup_SourceType.item_pollen_sac, Group.sourceType);
		Assert.Empty(Group.removeGameCellList);
		Assert.Equal(new List<string> { "2,3", "3,2", "3,3", "3,4", "4,3" }, Cells(Group.changeFlowerList));
		Assert.All(Group.changeFlowerList, f => Assert.Equal(Flower.ColorType.red, f.colorType));

		Rules.ApplyGameRule_UseItem(GamePlaySetting.gameBoard.GetCell(1, 0), GameItem.ItemType.count_plus_item, Flower.ColorType.none);
		Assert.Equal(RemoveCellGroup.RemoveCellGroup_SourceType.item_score, Group.sourceType);
		Assert.Equal(12, Group.changeFlowerList.Count);
		Assert.All(Group.changeFlowerList, f => Assert.Equal(new object[] { Flower.FlowerKind.score, Flower.BonusType.score_bonus_1, Flower.ColorType.pink }, new object[] { f.flowerKind, f.bonusType, f.colorType }));
	}

	[Fact]
	public void EveryShippedLevelFileLoadsWithItsNumber()
	{
		for (int level = 0; level <= 100; level++)
		{
			LevelManager.Instance().LoadLevelData(level);
			LevelData data = LevelManager.Instance().levelData;
			Assert.Equal(level, data.level);
			Assert.True(data.moveLimit > 0 || data.timeLimit > 0);
			if (level > 0)
				Assert.InRange(data.flowerGoals.Count + (data.scoreGoal.goalValue > 0 ? 1 : 0), 1, 3);
		}
		Rules.LoadLevel(1, true);
		Assert.Equal(5, GamePlaySetting.appearCount);
	}
}
