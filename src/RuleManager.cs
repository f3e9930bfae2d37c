using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The match and score engine the play scenes run every move through. Each apply fills
/// GamePlaySetting.removeCellGroupList and match_result; the play managers then play the groups
/// out (remove, change, create) and apply again until nothing more matches.
/// </summary>
public class RuleManager : Singleton<RuleManager>
{
	/// <summary>
	/// The shortest line that is picked. GamePlaySetting.play_max_line starts from it, and the
	/// "Flowers" banner shows only for longer lines.
	/// </summary>
	public const int LINE_LENGTH = 4;

	RuleLevelDataContainer container;
	RuleLevelData rule;

	public void Initialize()
	{
		container = RuleLevelDataContainer.Load("RuleLevelData");
	}

	/// <summary>
	/// The rows are in rising level order, and a level plays by the last row at or below it. A
	/// bonus level plays by row 0, and its flowers appear as many at a time as Data_0 says.
	/// </summary>
	public void LoadLevel(int level, bool isBonus)
	{
		int key = isBonus ? 0 : level;
		foreach (RuleLevelData data in container.RuleLevelDataList)
		{
			if (data.level <= key)
				rule = data;
		}
		if (isBonus)
			GamePlaySetting.appearCount = XmlUtil<LevelData>.LoadDataFromXmlAsset<LevelData>(LevelManager.Instance().GetLevelDataAssetPath(0)).appearFlowerCount;
	}

	/// <summary>
	/// Picks every line of one color, at least LINE_LENGTH long, in the four directions. The board
	/// is scanned whole: any line on it was made by the last move or by the last flowers planted.
	/// With no line, the level's new flowers are planted instead.
	/// </summary>
	public void ApplyGameRule(bool isFirst)
	{
		Begin();
		GameBoard board = GamePlaySetting.gameBoard;
		GamePlaySetting.matchLines.Clear();
		for (int color = (int)Flower.ColorType.red; color <= (int)Flower.ColorType.yellow; color++)
		{
			foreach (MatchLine.LineType type in System.Enum.GetValues(typeof(MatchLine.LineType)))
			{
				for (int col = 0; col < board.cols; col++)
				{
					for (int row = 0; row < board.rows; row++)
					{
						MatchLine line = new MatchLine(type, col, row, 0);
						int stepCol, stepRow;
						line.GetLineDirection(out stepCol, out stepRow);
						// A line is counted once, from its first cell.
						if (IsColor(col - stepCol, row - stepRow, color))
							continue;
						while (IsColor(col + stepCol * line.count, row + stepRow * line.count, color))
							line.count++;
						// A line of "all" flowers only has no color of its own.
						if (line.count >= LINE_LENGTH && line.GetColor() != Flower.ColorType.none)
							GamePlaySetting.matchLines.Add(line);
					}
				}
			}
		}

		if (GamePlaySetting.matchLines.Count == 0)
		{
			Plant(board);
			return;
		}

		RemoveCellGroup group = NewGroup(RemoveCellGroup.RemoveCellGroup_SourceType.general, null);
		foreach (MatchLine line in GamePlaySetting.matchLines)
		{
			int[] cols, rows;
			line.GetMatchArray(out cols, out rows);
			for (int i = 0; i < line.count; i++)
			{
				GameCell cell = board.GetCell(cols[i], rows[i]);
				Flower flower = cell.flowerObject.flower;
				// A vine in a line is freed, not picked: it stays as a plain flower.
				if (flower.flowerKind == Flower.FlowerKind.vine)
					Change(group, flower, Flower.FlowerKind.general, flower.colorType, flower.bonusType);
				else
					Add(group, cell.col, cell.row);
				// Grass and thistle beside a line go with it; a rock stays.
				foreach (GameCell near in new GameCell[] { board.GetCell(cell.col - 1, cell.row), board.GetCell(cell.col + 1, cell.row), board.GetCell(cell.col, cell.row - 1), board.GetCell(cell.col, cell.row + 1) })
				{
					if (near != null && near.obstacleObject != null && near.obstacleObject.obstacle.obstacleType <= Obstacle.ObStacleType.thistle)
						Add(group, near.col, near.row);
				}
			}
			GamePlaySetting.get_max_line = System.Math.Max(GamePlaySetting.get_max_line, line.count);
			int directions = 1;
			foreach (MatchLine other in GamePlaySetting.matchLines)
			{
				if (other != line && line.IsCross(other))
					directions++;
			}
			GamePlaySetting.get_max_direction = System.Math.Max(GamePlaySetting.get_max_direction, directions);
		}

		// A stem flower picked takes its whole row and column with it, and so does any stem there.
		for (int i = 0; i < group.removeGameCellList.Count; i++)
		{
			GameCell cell = group.removeGameCellList[i];
			if (cell.flowerObject == null || cell.flowerObject.flower.flowerKind != Flower.FlowerKind.stem)
				continue;
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.stem_flower;
			group.col = cell.col;
			group.row = cell.row;
			for (int n = 0; n < board.cols; n++)
				Add(group, n, cell.row);
			for (int n = 0; n < board.rows; n++)
				Add(group, cell.col, n);
		}

		Score(group, GamePlaySetting.matchLines.Count);
		GamePlaySetting.play_max_line = System.Math.Max(GamePlaySetting.play_max_line, GamePlaySetting.get_max_line);
		GamePlaySetting.play_max_direction = System.Math.Max(GamePlaySetting.play_max_direction, GamePlaySetting.get_max_direction);
		GamePlaySetting.match_result = GamePlaySetting.MatchResult_Type.IsMatched;
	}

	/// <summary>
	/// One group for an item, or for a bomb or pollen sac flower moved onto cell. cell is null for
	/// more_flower_after_end, which picks every flower of the color most on the board.
	/// </summary>
	public void ApplyGameRule_UseItem(GameCell cell, GameItem.ItemType itemType, Flower.ColorType colorType)
	{
		Begin();
		GameBoard board = GamePlaySetting.gameBoard;
		RemoveCellGroup group = NewGroup(RemoveCellGroup.RemoveCellGroup_SourceType.general, cell);
		Flower target = (cell != null && cell.flowerObject != null) ? cell.flowerObject.flower : null;
		switch (itemType)
		{
		case GameItem.ItemType.bomb:
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.item_bomb;
			foreach (GameCell near in Around(cell))
				Add(group, near.col, near.row);
			break;
		case GameItem.ItemType.pollen_sac:
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.item_pollen_sac;
			foreach (GameCell near in Around(cell))
			{
				if (near.flowerObject != null && near.flowerObject.flower.colorType != colorType)
					Change(group, near.flowerObject.flower, near.flowerObject.flower.flowerKind, colorType, near.flowerObject.flower.bonusType);
			}
			break;
		case GameItem.ItemType.bomb_item:
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.item_bomb;
			if (target != null)
				AddColor(group, target.colorType);
			break;
		case GameItem.ItemType.remove_one_flower:
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.item_magic;
			Add(group, cell.col, cell.row);
			break;
		case GameItem.ItemType.scissor_flower:
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.item_scissor;
			for (int col = 0; col < board.cols; col++)
				Add(group, col, cell.row);
			break;
		case GameItem.ItemType.count_plus_item:
			// Plain and score flowers of the target's color step up their score bonus, as
			// FlowerObject.IncreaseCountPlus does: none, +1, +2, +3.
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.item_score;
			foreach (FlowerObject flowerObject in board.GetAllFlowerObjects())
			{
				Flower flower = flowerObject.flower;
				if (target != null && flower.colorType == target.colorType && (flower.flowerKind == Flower.FlowerKind.general || flower.flowerKind == Flower.FlowerKind.score))
					Change(group, flower, Flower.FlowerKind.score, flower.colorType, (Flower.BonusType)System.Math.Min(System.Math.Max((int)flower.bonusType + 1, (int)Flower.BonusType.score_bonus_1), (int)Flower.BonusType.score_bonus_3));
			}
			break;
		case GameItem.ItemType.more_flower_after_end:
			group.sourceType = RemoveCellGroup.RemoveCellGroup_SourceType.item_more_flower_after_end;
			int[] counts = new int[(int)Flower.ColorType.yellow + 1];
			foreach (FlowerObject flowerObject in board.GetAllFlowerObjects())
				counts[(int)flowerObject.flower.colorType]++;
			int most = (int)Flower.ColorType.red;
			for (int color = most + 1; color < counts.Length; color++)
			{
				if (counts[color] > counts[most])
					most = color;
			}
			AddColor(group, (Flower.ColorType)most);
			break;
		}
		Score(group, 1);
		GamePlaySetting.match_result = GamePlaySetting.HaveRemoveOrChangeList(GamePlaySetting.removeCellGroupList) ? GamePlaySetting.MatchResult_Type.IsMatched : GamePlaySetting.MatchResult_Type.Nothing;
	}

	public GameItem.BoostItemType GenerateRandomBoostItem()
	{
		return (GameItem.BoostItemType)Random.Range(0, (int)GameItem.BoostItemType.item_max);
	}

	void Begin()
	{
		// A new list, so a caller still walking the last one is not disturbed.
		GamePlaySetting.removeCellGroupList = new List<RemoveCellGroup>();
		GamePlaySetting.get_scores = GamePlaySetting.get_coin = GamePlaySetting.get_diamond = 0;
		GamePlaySetting.get_max_line = GamePlaySetting.get_max_direction = 0;
	}

	RemoveCellGroup NewGroup(RemoveCellGroup.RemoveCellGroup_SourceType sourceType, GameCell cell)
	{
		RemoveCellGroup group = new RemoveCellGroup();
		group.sourceType = sourceType;
		if (cell != null)
		{
			group.col = cell.col;
			group.row = cell.row;
		}
		GamePlaySetting.removeCellGroupList.Add(group);
		return group;
	}

	/// <summary>
	/// The level's new flowers on random plantable cells, fewer when fewer cells are free (the
	/// board is then full and LevelManager ends the game). Seeds on the board become buds and buds
	/// bloom.
	/// </summary>
	void Plant(GameBoard board)
	{
		RemoveCellGroup group = NewGroup(RemoveCellGroup.RemoveCellGroup_SourceType.create, null);
		List<GameCell> free = new List<GameCell>();
		for (int col = 0; col < board.cols; col++)
		{
			for (int row = 0; row < board.rows; row++)
			{
				GameCell cell = board.GetCell(col, row);
				if (cell.IsPlantable())
					free.Add(cell);
				else if (cell.flowerObject != null && cell.flowerObject.flower.flowerKind >= Flower.FlowerKind.flower_bud)
				{
					Flower flower = cell.flowerObject.flower;
					Change(group, flower, flower.flowerKind == Flower.FlowerKind.flower_seed ? Flower.FlowerKind.flower_bud : Flower.FlowerKind.general, flower.colorType, flower.bonusType);
				}
			}
		}
		for (int i = 0; i < GamePlaySetting.appearCount && free.Count > 0; i++)
		{
			int n = Random.Range(0, free.Count);
			group.newFlowerList.Add(NewFlower(free[n].col, free[n].row));
			free.RemoveAt(n);
		}
		GamePlaySetting.match_result = GamePlaySetting.MatchResult_Type.IsNotMatched;
	}

	/// <summary>
	/// A flower by the level's chances: its color by the color weights; with rule_bonus_chance in
	/// 100 a fairy, lucky, coin or score flower by their weights (coin and score values by theirs);
	/// else a bud or a seed by their chances in 100, else a plain flower. The lucky box boosts
	/// raise these.
	/// </summary>
	Flower NewFlower(int col, int row)
	{
		Flower flower = Singleton<FlowerGenerator>.Instance.GenerateFlower(col, row);
		flower.colorType = Flower.ColorType.red + Pick(rule.rule_color_red_chance, rule.rule_color_pink_chance, rule.rule_color_white_chance, rule.rule_color_yellow_chance);
		int bonus = rule.rule_bonus_chance * (Boost(GameItem.BoostItemType.bonus_appear_chance_twice) ? 2 : 1);
		int chance = Random.Range(0, 100);
		if (chance < bonus)
		{
			Flower.FlowerKind[] kinds = { Flower.FlowerKind.fairy, Flower.FlowerKind.lucky, Flower.FlowerKind.coin, Flower.FlowerKind.score };
			flower.flowerKind = Boost(GameItem.BoostItemType.all_coin_flower) ? Flower.FlowerKind.coin : kinds[Pick(
				rule.rule_fairy_chance + Raise(GameItem.BoostItemType.fairy_chance_inc_1, GameItem.BoostItemType.fairy_chance_inc_2),
				rule.rule_lucky_chance,
				rule.rule_coin_chance + Raise(GameItem.BoostItemType.coin_chance_inc_1, GameItem.BoostItemType.coin_chance_inc_2),
				rule.rule_score_chance + Raise(GameItem.BoostItemType.score_chance_1, GameItem.BoostItemType.score_chance_2))];
			bool max = Boost(GameItem.BoostItemType.max_bonus_appear);
			if (flower.flowerKind == Flower.FlowerKind.coin)
				flower.bonusType = Flower.BonusType.coin_bonus_100 - (max ? 0 : Pick(rule.rule_coin100_chance, rule.rule_coin50_chance, rule.rule_coin20_chance, rule.rule_coin10_chance));
			else if (flower.flowerKind == Flower.FlowerKind.score)
				flower.bonusType = Flower.BonusType.score_bonus_3 - (max ? 0 : Pick(rule.rule_score3_chance, rule.rule_score2_chance, rule.rule_score1_chance));
		}
		else if (chance - bonus < rule.rule_f_bud_chance)
			flower.flowerKind = Flower.FlowerKind.flower_bud;
		else if (chance - bonus < rule.rule_f_bud_chance + rule.rule_f_seed_chance)
			flower.flowerKind = Flower.FlowerKind.flower_seed;
		return flower;
	}

	/// <summary>
	/// Index drawn by weight: weights 25, 25, 50 give the last index half the time.
	/// </summary>
	int Pick(params int[] weights)
	{
		int total = 0;
		foreach (int weight in weights)
			total += weight;
		int draw = Random.Range(0, total);
		for (int i = 0; i < weights.Length; i++)
		{
			draw -= weights[i];
			if (draw < 0)
				return i;
		}
		return 0;
	}

	bool Boost(GameItem.BoostItemType boostItem)
	{
		return GamePlaySetting.isUsedBoost && GamePlaySetting.boostItem == boostItem;
	}

	int Raise(GameItem.BoostItemType plus5, GameItem.BoostItemType plus10)
	{
		return Boost(plus5) ? 5 : (Boost(plus10) ? 10 : 0);
	}

	bool IsColor(int col, int row, int color)
	{
		FlowerObject flowerObject = GamePlaySetting.gameBoard.GetFlowerObject(col, row);
		// Buds and seeds have not bloomed, so they make no line.
		return flowerObject != null && flowerObject.flower.flowerKind < Flower.FlowerKind.flower_bud
			&& ((int)flowerObject.flower.colorType == color || flowerObject.flower.colorType == Flower.ColorType.all);
	}

	/// <summary>
	/// The cell and its eight neighbours on the board.
	/// </summary>
	List<GameCell> Around(GameCell cell)
	{
		List<GameCell> cells = new List<GameCell>();
		for (int col = cell.col - 1; col <= cell.col + 1; col++)
		{
			for (int row = cell.row - 1; row <= cell.row + 1; row++)
			{
				if (GamePlaySetting.gameBoard.GetCell(col, row) != null)
					cells.Add(GamePlaySetting.gameBoard.GetCell(col, row));
			}
		}
		return cells;
	}

	/// <summary>
	/// Empty cells and rocks are never taken.
	/// </summary>
	void Add(RemoveCellGroup group, int col, int row)
	{
		GameCell cell = GamePlaySetting.gameBoard.GetCell(col, row);
		if (cell != null && cell.IsRemovable() && !group.removeGameCellList.Contains(cell))
			group.removeGameCellList.Add(cell);
	}

	void AddColor(RemoveCellGroup group, Flower.ColorType colorType)
	{
		foreach (FlowerObject flowerObject in GamePlaySetting.gameBoard.GetAllFlowerObjects())
		{
			if (flowerObject.flower.colorType == colorType)
				Add(group, flowerObject.flower.col, flowerObject.flower.row);
		}
	}

	void Change(RemoveCellGroup group, Flower flower, Flower.FlowerKind flowerKind, Flower.ColorType colorType, Flower.BonusType bonusType)
	{
		Flower changed = Singleton<FlowerGenerator>.Instance.GenerateFlower(flower.col, flower.row);
		changed.flowerKind = flowerKind;
		changed.colorType = colorType;
		changed.bonusType = bonusType;
		group.changeFlowerList.Add(changed);
	}

	/// <summary>
	/// Counts the group's flowers for the color goals (a score flower counts its bonus too), and
	/// scores 10 a flower (a score flower 2 to 4) times the lines picked together. Coins and
	/// diamonds picked go to the wallet, which is saved; a lucky flower gives one more move, or 3 s.
	/// </summary>
	void Score(RemoveCellGroup group, int lines)
	{
		int flowers = 0;
		foreach (GameCell cell in group.removeGameCellList)
		{
			if (cell.flowerObject == null)
				continue;
			Flower flower = cell.flowerObject.flower;
			GamePlaySetting.AddFlowerCount(flower.colorType, cell.GetColorFlowerCount(flower.colorType));
			flowers += cell.GetFlowers();
			GamePlaySetting.get_coin += cell.GetCoin();
			GamePlaySetting.get_diamond += cell.GetDiamond();
			if (flower.flowerKind == Flower.FlowerKind.lucky)
			{
				LevelData levelData = LevelManager.Instance().levelData;
				if (levelData != null && levelData.timeLimit <= 0)
					GamePlaySetting.play_move_count++;
				else
					GamePlaySetting.play_time_remind += 3000;
			}
		}
		GamePlaySetting.get_scores = flowers * 10 * lines * (Boost(GameItem.BoostItemType.total_score_inc) ? 6 : 5) / 5;
		GamePlaySetting.play_score += GamePlaySetting.get_scores;
		GamePlaySetting.play_coin += GamePlaySetting.get_coin;
		GamePlaySetting.play_diamond += GamePlaySetting.get_diamond;
		GameSetting.coin += GamePlaySetting.get_coin;
		GameSetting.diamond += GamePlaySetting.get_diamond;
		if (GamePlaySetting.get_coin > 0 || GamePlaySetting.get_diamond > 0)
			Singleton<GameManager>.Instance.UpdateProfileData();
	}
}
