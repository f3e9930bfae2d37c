/*
 * Loads a level's XML data and turns it into play state: LoadAll resets GamePlaySetting, sets the
 * move or time limit, applies any boost, then rebuilds the board view. During play, IsEndGame and
 * CheckGameOverType decide from GamePlaySetting's counters and the board whether the round is
 * over. The IsOvercome methods each check one goal in levelData, and a goal that is zero or
 * switched off passes. Bonus levels take their clock from the fixed BONUS_PLAY_TIME instead of
 * level data, and SaveAll works in reverse, collecting flowers and obstacles from the view and
 * writing them back to the file.
 */
using UnityEngine;
using System.IO;

public class LevelManager 
{
	public static LevelManager instance;
    public LevelData levelData;
    
	/// <summary>
	/// Creates the shared instance on first call and gives it an empty LevelData, so levelData is
	/// non-null until a load replaces it.
	/// </summary>
	public static LevelManager Instance()
	{
		if (instance == null)
		{
			instance = new LevelManager();
			instance.Initialze();
		}
		
		return instance;
	}
	
   	/// <summary>
   	/// A positive timeLimit in seconds becomes milliseconds, e.g. 90 gives 90000; otherwise the
   	/// level is move-limited. The unused limit stays at the 0 set by ResetGamePlayInformation.
   	/// </summary>
   	private void LoadMainLimit()
	{
		int timeLimit=levelData.timeLimit;
		int moveLimit=levelData.moveLimit;
		
		if (timeLimit > 0)
		{
			GamePlaySetting.play_time_remind = timeLimit * 1000;
		}
		else
		{
			GamePlaySetting.play_move_count = moveLimit;
		}
	}
	
	/// <summary>
	/// Time-limited levels ignore the move count and move-limited ones ignore the time; a full
	/// board ends either kind. With no level data the game counts as ended.
	/// </summary>
	public bool IsEndGame()
	{
		if (levelData==null)
			return true;
	
		int timeLimit=levelData.timeLimit;
		int moveLimit=levelData.moveLimit;
		
			
		if (timeLimit <=0)
		{
			//check movecount			
			if (GamePlaySetting.play_move_count<=0)
			{
				return true;
			}
		}
		else
		{
			//check timeLimit
			if (GamePlaySetting.play_time_remind<=0)
			{
				return true;
			}
		}
				
		if (GamePlaySetting.gameBoard.IsFullBoard())
		{
			return true;
		}
		
		return false;
	}
	

	/// <summary>
	/// Same checks in the same order as IsEndGame, so running out of moves or time is reported
	/// ahead of a full board; with no level data it reports none rather than an ended game.
	/// </summary>
	public GameSetting.GameOverType CheckGameOverType()
	{
		if (levelData==null)
			return GameSetting.GameOverType.none;
	
		int timeLimit=levelData.timeLimit;
		int moveLimit=levelData.moveLimit;
		
			
		if (timeLimit <=0)
		{
			//check movecount			
			if (GamePlaySetting.play_move_count<=0)
			{
				return GameSetting.GameOverType.OutOfMove;
			}
		}
		else
		{
			//check timeLimit
			if (GamePlaySetting.play_time_remind<=0)
			{
				return GameSetting.GameOverType.OutOfTime;
			}
		}
				
		if (GamePlaySetting.gameBoard.IsFullBoard())
		{
			return GameSetting.GameOverType.FullBoard;
		}
		
		return GameSetting.GameOverType.none;
	}
	
	
	/// <summary>
	/// Every goal must pass, and each check returns true when its goal is unset, so a level with no
	/// goals passes at once.
	/// </summary>
	public bool IsOvercomeLimit()
	{
		if (IsOvercomeFlowerGoals()==false)
			return false;
	
		if (IsOvercomeGoalScore()==false)
			return false;
		
		if (IsOvercomeMaxCombo()==false)
			return false;
		
		if (IsOvercomeMaxCountPerLine()==false)
			return false;
		
		if (IsOvercomeMaxDirection()==false)
			return false;
		
		if (IsOvercomeVineRemove()==false)
			return false;
		
		if (IsOvercomeGrassRemove()==false)
			return false;
        
        if (IsOvercomethistleRemove() == false)
            return false;
        
        return true;
	}
    
    /// <summary>
    /// Only runs when the level asks for every thistle to be removed; it scans each cell by column
    /// and row and fails on the first thistle still present. The grass and vine checks below follow
    /// the same pattern, the vine check looking at flower kind instead of obstacle type.
    /// </summary>
    public bool IsOvercomethistleRemove()
    {
        GameCell cell = null;

        if (levelData==null)
        return true;

        if (!levelData.IsRemoveAllthistle)
            return true;
        
        for (int i=0; i<GamePlaySetting.gameBoard.cols; i++)
        {
            for (int j=0; j<GamePlaySetting.gameBoard.rows; j++)
            {
                cell = GamePlaySetting.gameBoard.GetCell(i, j);
                if (cell==null)
                    continue;
                
                if (cell.obstacleObject==null)
                    continue;
                
                if (cell.obstacleObject.obstacle.obstacleType ==  Obstacle.ObStacleType.thistle)
                {
                    return false;
                }
            }
        }
        return true;
    }
	
	public bool IsOvercomeGrassRemove()
	{
		GameCell cell=null;
		
		if (levelData==null)
			return true;
		
		if (levelData.IsRemoveAllGrass)
		{
			for (int i=0; i<GamePlaySetting.gameBoard.cols; i++)
			{
				for (int j=0; j<GamePlaySetting.gameBoard.rows; j++)
				{
					cell = GamePlaySetting.gameBoard.GetCell(i,j);
					if (cell==null)
						continue;
					
					if (cell.obstacleObject==null)
						continue;
					
					if (cell.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.grass)
					{
						return false;
					}
				}
			}
		}
		
		return true;
	}
	
	public bool IsOvercomeVineRemove()
	{
		GameCell cell=null;
		
		if (levelData==null)
			return true;
		
		if (levelData.IsRemoveAllVine)
		{
			for (int i=0; i<GamePlaySetting.gameBoard.cols; i++)
			{
				for (int j=0; j<GamePlaySetting.gameBoard.rows; j++)
				{
					cell = GamePlaySetting.gameBoard.GetCell(i,j);
					if (cell==null)
						continue;
					
					if (cell.flowerObject==null)
						continue;
					
					if (cell.flowerObject.flower.flowerKind == Flower.FlowerKind.vine)
					{
						return false;
					}
				}
			}
		}
		
		return true;
	}

	/// <summary>
	/// Goals with a value of 0 or less are skipped; e.g. a red goal of 10 with 8 red flowers
	/// collected fails.
	/// </summary>
	public bool IsOvercomeFlowerGoals()
	{
		if (levelData==null)		
			return true;
		
		if (levelData.flowerGoals.Count<=0)
			return true;
		
		foreach (FlowerGoal flowerGoal in levelData.flowerGoals)
		{
			int playCount=GamePlaySetting.GetFlowerCount(flowerGoal.colorType);
			int goalCount=flowerGoal.goalValue;
			if (playCount < goalCount && goalCount > 0)
			{
				return false;
			}
		}		
		return true;
	}
	
	public bool IsOvercomeGoalScore()
	{
		if (levelData==null)
			return true;
	

		if (levelData.scoreGoal.goalValue <=0)
			return true;
		
		int playScore=GamePlaySetting.play_score;
		if (levelData.scoreGoal.goalValue > playScore)
		{
			return false;
		}
		return true;
	}
	
	/// <summary>
	/// Thresholds are tested from the highest down; with star values 1000, 3000 and 5000, a score
	/// of 3500 gives 2 stars. The result does not depend on the score goal being met.
	/// </summary>
	public int GetCurrentStar()
	{
		int playScore=GamePlaySetting.play_score;
		if (levelData==null)
			return 0;
		
		if (levelData.scoreGoal==null)
			return 0;
		
		if (playScore >= levelData.scoreGoal.star3Value)
			return 3;
		else if (playScore >= levelData.scoreGoal.star2Value)
			return 2;
		else if (playScore >= levelData.scoreGoal.star1Value)
			return 1;
		else
			return 0;
	}
	
	
	/// <summary>
	/// play_max_line starts at 4 after a reset, so a line goal of 4 or less passes before any line
	/// is made.
	/// </summary>
	public bool IsOvercomeMaxCountPerLine()
	{
		if (levelData==null)
			return true;
	
		if (levelData.lineGoal.count <=0)
			return true;
		
		int max_line=GamePlaySetting.play_max_line;
		if (max_line < levelData.lineGoal.count)
		{
			return false;
		}
		return true;	
	}
	
	/// <summary>
	/// play_max_direction starts at 1 after a reset, so a direction goal of 1 passes from the
	/// start.
	/// </summary>
	public bool IsOvercomeMaxDirection()
	{
		if (levelData==null)
			return true;
		
		if (levelData.lineGoal.direction <=0)
			return true;
		
		int play_direction=GamePlaySetting.play_max_direction;
		
		if (play_direction < levelData.lineGoal.direction)
		{
			return false;
		}
		return true;	
	}
	
	public bool IsOvercomeMaxCombo()
	{
		if (levelData==null)
			return true;

		if (levelData.comboGoal.maxComboValue <=0)
			return true;
		
		int max_combo=GamePlaySetting.play_max_combo;
		if (max_combo < levelData.comboGoal.maxComboValue)
		{
			return false;
		}
		return true;	
	}
	
	/// <summary>
	/// The open rewards apply when the played level is the highest reached, and the pass rewards
	/// when an earlier level is replayed; a star count outside 0 to 3 earns 0.
	/// </summary>
	public int GetEarnedCoinAfterOver(int curLevel, int maxLevel, int star)
	{		
		int coin=0;
		if (levelData==null)
			return 0;
		if (curLevel == maxLevel)
		{
			switch(star)
			{
				case 0:
				coin=levelData.levelReward.openCompleteReward;
				break;
				
				case 1:
				coin=levelData.levelReward.openStar1Reward;
				break;
				
				case 2:
				coin=levelData.levelReward.openStar2Reward;
				break;
				
				case 3:
				coin=levelData.levelReward.openStar3Reward;
				break;
			}
		}
		else
		{
			switch(star)
			{
				case 0:
				coin=levelData.levelReward.passCompleteReward;
				break;
				
				case 1:
				coin=levelData.levelReward.passStar1Reward;
				break;

				case 2:
				coin=levelData.levelReward.passStar2Reward;
				break;
				
				case 3:
				coin=levelData.levelReward.passStar3Reward;
				break;
			}
		}
		
		return coin;
	}
	
	
	
	//====================================================================
	//Bonus
	private void LoadBonusLimit(int packNum)
	{
		// packNum does not affect the limit; every bonus pack restores bonus_play_time to
		// BONUS_PLAY_TIME (60000 ms) and starts the clock from it.
		GamePlaySetting.bonus_play_time = GamePlaySetting.BONUS_PLAY_TIME;
		int timeLimit=GamePlaySetting.bonus_play_time;
		
		if (timeLimit > 0)
		{
			GamePlaySetting.play_time_remind = timeLimit;
		}
	}
	
	/// <summary>
	/// Bonus rounds end only on time or a full board, since they have no move limit.
	/// </summary>
	public bool IsEndBonusLevel()
	{
		int timeLimit=GamePlaySetting.bonus_play_time;
		
		if (timeLimit > 0)
		{
			if (GamePlaySetting.play_time_remind<=0)
			{
				return true;
			}
		}		
		
		if (GamePlaySetting.gameBoard.IsFullBoard())
		{
			return true;
		}
		
		return false;
	}
		
	//====================================================================
	
	public void Initialze()
	{
        levelData = new LevelData();
	}
	
	/// <summary>
	/// Absolute file path with the .xml extension, used by SaveAll to write; GetLevelDataAssetPath
	/// gives the Resources-relative name without an extension, which loading uses.
	/// </summary>
	public string GetLevelDataPath(int level)
	{
		return Path.Combine(Application.dataPath, "Resources/LevelData/Data_"+level.ToString()+".xml");
	}
	
	public string GetLevelDataAssetPath(int level)
	{
		return "LevelData/Data_"+level.ToString();
	}
	
	public string GetLevelPaneSpritePath(LevelData.LevelPaneType paneType)
	{
		return "Images/PlayPanes/"+paneType.ToString();
	}
	
	public GameObject GetFlowerPrefab(Flower flower)
	{
		
		// Prefab names are built from the enum names as kind_colour; Resources.Load returns null
		// when no asset exists at that path.
		string file = flower.flowerKind.ToString()+"_"+flower.colorType.ToString();
		return (GameObject)Resources.Load("Prefabs/FlowerPrefab/"+file, typeof(GameObject));
	}
	
	public GameObject GetObstaclePrefab(Obstacle obstacle)
	{
		string file = obstacle.obstacleType.ToString();
		return (GameObject)Resources.Load("Prefabs/ObstaclePrefab/"+file, typeof(GameObject));
	}
	
	
	public string TimeLimitToString(int second)
	{
		// Splits seconds into two-digit minutes and seconds, e.g. 125 gives "02:05".
		int minute = second/60;
		int sec=second%60;
		
		return string.Format("{0:00}:{1:00}",minute,sec);
	}
	
	//====================================================================
	//Bonus
	
	public void LoadBonusLevelData(int packNum)
	{
		// The reset must come before LoadBonusLimit, because it zeroes play_time_remind and would
		// wipe the bonus clock.
		GamePlaySetting.ResetGamePlayInformation();
		
		GameSetting.curBonusPack = packNum;
		LoadBonusLimit(packNum);
		Singleton<RuleManager>.Instance.Initialize();
        Singleton<RuleManager>.Instance.LoadLevel(packNum, true);
	}
	
	//================================================
	//load and save........
	
	
	public void LoadLevelData(int level)
	{
		string file=GetLevelDataAssetPath(level);
		Util.Log("LevelData Path -> "+file);
		
		// Replaces levelData with the load result; LoadAll treats null as a failed load.
		levelData= XmlUtil<LevelData>.LoadDataFromXmlAsset<LevelData>(file);
	}
	
	public bool LoadAll(int level, GameBoardView gameBoardView, bool isEditor=false)
	{
		string file=GetLevelDataAssetPath(level);
		
		LoadLevelData(level);
		if (levelData==null)
			return false;
		
		// Order matters: the reset clears counters, LoadMainLimit sets the level's limit, and the
		// boost adds on top of it, so applying the boost first would let the limit overwrite its
		// bonus. The view is cleared before the new board is loaded into it.
		GamePlaySetting.ResetGamePlayInformation();
		LoadMainLimit();
		GamePlaySetting.ApplyBoostItemWhenPlayStart();
		gameBoardView.ClearAllElements(isEditor);
		gameBoardView.LoadGameBoard(levelData, isEditor);
		
		return true;
	}

	
	public bool SaveAll(int level, GameBoardView gameBoardView)
	{
		if (gameBoardView==null)
			return false;
		
		string file=GetLevelDataPath(level);
		
		//lets collect again..
				
		levelData.flowers.Clear();
		// Rebuilds the flower and obstacle lists from the children currently under the view's
		// containers, skipping children without the matching component, so edits made in the view
		// replace the loaded data.
		for (int i=0; i<gameBoardView.flowerContainer.transform.childCount; i++)
		{
			GameObject prefab = gameBoardView.flowerContainer.transform.GetChild(i).gameObject;
			FlowerObject flowerObject=prefab.GetComponent<FlowerObject>();
			if (flowerObject!=null)
			{
				levelData.flowers.Add(flowerObject.flower);
			}
		}
		
		levelData.obstacles.Clear();
		for (int i=0; i<gameBoardView.obstacleContainer.transform.childCount; i++)
		{
			GameObject prefab = gameBoardView.obstacleContainer.transform.GetChild(i).gameObject;
			ObstacleObject obstacleObject=prefab.GetComponent<ObstacleObject>();
			if (obstacleObject!=null)
			{
				levelData.obstacles.Add(obstacleObject.obstacle);
			}
		}
		// Writes to the path from GetLevelDataPath and returns the helper's success result.
		XmlUtil<LevelData> helper = new XmlUtil<LevelData>();
		return helper.SaveDataToXml(file, levelData);		
	}
	
	
	public bool HaveFlowerGoals()
	{
		if (levelData==null)
			return false;
		
		if (levelData.flowerGoals.Count>0)
			return true;
		
		return false;
	}
	
}
