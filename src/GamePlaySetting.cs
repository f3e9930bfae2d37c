/*
 * Holds the state of the round being played as static fields shared across the game: the board,
 * pending remove groups, score and combo counters, move and time limits, per-colour flower tallies
 * and boost flags. ResetGamePlayInformation zeroes the per-round counters and should run before a
 * level's limits are loaded, because it clears play_move_count and play_time_remind. The list
 * helpers filter GameCell or RemoveCellGroup lists into flowers, obstacles and counts without
 * touching shared state. DecreaseMoveLimit, UpdateCombo and ApplyBoostItemWhenPlayStart adjust the
 * counters in place.
 */
using UnityEngine;
using System.Collections.Generic;

public class GamePlaySetting
{
	public enum MatchResult_Type
	{
		IsMatched,
		IsNotMatched,
		Nothing
	};
	
	//gameBoard related..
	public static GameBoard gameBoard=GameBoard.CreateGameBoard(7,7);
	public static List<MatchLine> matchLines=new List<MatchLine>();
	public static List<RemoveCellGroup> removeCellGroupList=new List<RemoveCellGroup>();

    public static MatchResult_Type match_result;
    
	//Play Result related..
	public static bool isHeroMode=false;
	public static bool isUsedBoost = false;
	public static bool isItemApplying = false;
	public static bool isWaitingPlay = false;
	public static bool isUsedLastItem=false; //if stored item was last one...
	
	public static int play_max_combo=0;
	public static int play_combo=0;
	public static int play_score=0;
	public static int play_bonus=0;
	public static int play_coin=0;
	public static int play_diamond=0;
	public static int play_max_line=4;
	public static int play_max_direction=1;
	
	
	public static int get_scores = 0;
	public static int get_bonus=0;
	public static int get_max_line=0;
	public static int get_max_direction=1;
	public static int get_elem_count=0;
	public static int get_coin=0;
	public static int get_diamond=0;
	
	//time & movecount..
	public static readonly int BONUS_PLAY_TIME = 60000;
	public static System.DateTime startTime = System.DateTime.Now;
	public static int play_move_count=0;
	public static int play_time_remind=0; //milli sec...
	public static int bonus_play_time = BONUS_PLAY_TIME;
	public static bool isStopTimer=false;
	public static bool isPaused = false;
	public static bool isNoRemoveMoving=false;
	
	//boost item...
	public static GameItem.BoostItemType boostItem = GameItem.BoostItemType.more_move;
	
	//1:red 2:pink 3:white 4:yellow
	public static int[] play_flower_count = new int[4];
	/// <summary>
	/// One slot for each GameItem.ItemType value below item_max, indexed by the enum's integer
	/// value; ResetGamePlayInformation leaves it untouched.
	/// </summary>
	public static int[] play_item_use_count = new int[(int)GameItem.ItemType.item_max];
	
	public static int appearCount=3;
	public static bool  more_flower_after_end=false;
	
	public static int end_reply_count=0;
	
	
	/// <summary>
	/// Maps each of the four colours to its slot in play_flower_count; any other colour, such as
	/// none, yields 0.
	/// </summary>
	public static int GetFlowerCount(Flower.ColorType colorType)
	{
		int resultCount=0;
		switch(colorType)
		{
		case Flower.ColorType.red:
			resultCount = play_flower_count[0];
			break;
		case Flower.ColorType.pink:
			resultCount = play_flower_count[1];
			break;
		case Flower.ColorType.white:
			resultCount = play_flower_count[2];
			break;
		case Flower.ColorType.yellow:
			resultCount = play_flower_count[3];
			break;
		}
		return resultCount;
	}
	
	/// <summary>
	/// Adds count to the colour's tally using the same slot mapping as GetFlowerCount; other
	/// colours are ignored, and a negative count lowers the tally.
	/// </summary>
	public static void AddFlowerCount(Flower.ColorType colorType, int count)
	{
		switch(colorType)
		{
		case Flower.ColorType.red:
			play_flower_count[0]+=count;
			break;
		case Flower.ColorType.pink:
			play_flower_count[1]+=count;
			break;
		case Flower.ColorType.white:
			play_flower_count[2]+=count;
			break;
		case Flower.ColorType.yellow:
			play_flower_count[3]+=count;
			break;
		}
	}
		
	
	/// <summary>
	/// Clears per-round results only: isUsedBoost, boostItem, isItemApplying, isWaitingPlay,
	/// matchLines, play_item_use_count and bonus_play_time keep their values, so the chosen boost
	/// survives into ApplyBoostItemWhenPlayStart. play_max_line goes back to 4, matching its
	/// initializer.
	/// </summary>
	public static void ResetGamePlayInformation()
	{
		removeCellGroupList.Clear();
		isHeroMode=false;
		isUsedLastItem = false;
		isNoRemoveMoving = false;
		end_reply_count = 0;
		
		play_max_combo=0;
		play_combo=0;
		play_score=0;
		play_bonus=0;
		play_coin=0;
		play_diamond=0;
		play_max_line=4;
		play_max_direction=1;
		
		get_scores = 0;
		get_bonus=0;
		get_max_line=0;
		get_max_direction=0;
		get_elem_count=0;
		get_coin=0;
		get_diamond=0;
		
		play_move_count=0;
		play_time_remind=0;
		isStopTimer=false;
		isPaused = false;
		
		for (int i=0;i<4;i++)
		{
			play_flower_count[i]=0;
		}
	}
	
	
	/// <summary>
	/// Lowers the remaining moves by one, clamped at 0; while isNoRemoveMoving is set the move is
	/// free and nothing changes.
	/// </summary>
	public static void DecreaseMoveLimit()
	{
		if (isNoRemoveMoving)
			return;
		play_move_count--;
		if (play_move_count<=0)
		{
			play_move_count=0;
		}
	}
		
	/// <summary>
	/// Extends the current combo run and raises play_max_combo when the run beats it, e.g. combo 3
	/// with max 2 makes the max 3. isSuperCombo is never changed, so every path returns false.
	/// </summary>
	public static bool UpdateCombo()
	{
		bool isSuperCombo=false;
		
		play_combo++;
		
		if (play_max_combo < play_combo)
		{
			play_max_combo = play_combo;
			return isSuperCombo;
		}
		return isSuperCombo;
	}
	
	public static void ResetCombo()
	{
		play_combo = 0;
	}

	public static List<FlowerObject> GetFlowerObjectsFromRemoveCells(List<GameCell> removeGameCellList)
	{
		List<FlowerObject> resultList= new List<FlowerObject>();
		foreach (GameCell cell in removeGameCellList)
		{
			if (cell!=null && cell.flowerObject!=null)
			{
				resultList.Add(cell.flowerObject);
			}
		}
		return resultList;
	}
	
	public static int GetNonCreateFlowerGroupCount()
	{
		int resultCount=0;
		foreach (RemoveCellGroup group in removeCellGroupList)
		{
			if (group.sourceType!=RemoveCellGroup.RemoveCellGroup_SourceType.create)
				resultCount++;
		}
		return resultCount;
	}
	
	
	/// <summary>
	/// Keeps cells holding a flower whose colour is not none and drops null or empty cells;
	/// GetFlowerList applies the same filter but returns the Flower data instead of the cell.
	/// </summary>
	public static List<GameCell> GetDeletingCells(List<GameCell> deletingCells)
	{
		List<GameCell> returnList=new List<GameCell>();
		foreach (GameCell cell in deletingCells)
		{
			if (cell!=null && cell.flowerObject!=null 
                && cell.flowerObject.flower.colorType!= Flower.ColorType.none)
			{
				returnList.Add(cell);
			}
		}
		return returnList;
	}
	
	public static List<Flower> GetFlowerList(List<GameCell> deletingCells)
	{
		List<Flower> returnList=new List<Flower>();
		foreach (GameCell cell in deletingCells)
		{
			if (cell!=null && cell.flowerObject!=null 
                && cell.flowerObject.flower.colorType!= Flower.ColorType.none)
			{
				returnList.Add(cell.flowerObject.flower);
			}
		}
		return returnList;
	}
	
	/// <summary>
	/// Unlike the flower filters, any obstacle is kept whatever its type.
	/// </summary>
	public static List<Obstacle> GetObstacleList(List<GameCell> deletingCells)
	{
		List<Obstacle> returnList= new List<Obstacle>();
		foreach (GameCell cell in deletingCells)
		{
			if (cell!=null && cell.obstacleObject!=null)
			{
				returnList.Add(cell.obstacleObject.obstacle);
			}
		}
		return returnList;
	}
	
	
	/// <summary>
	/// True as soon as one group removes cells or changes flowers; an empty group list gives false.
	/// </summary>
	public static bool HaveRemoveOrChangeList(List<RemoveCellGroup> groupList)
	{
		foreach (RemoveCellGroup group in groupList)
		{
			if(group.removeGameCellList.Count>0)
			{
				return true;
			}

            if (group.changeFlowerList.Count > 0)
            {
                return true;
            }
		}
		return false;
	}
	
	
	/// <summary>
	/// Adds one move for more_move or 3000 ms for more_time on top of the loaded limit, so it must
	/// run after the level's limits are set, as LevelManager.LoadAll does.
	/// </summary>
	public static void ApplyBoostItemWhenPlayStart()
	{
		if (isUsedBoost==true  )
		{
			if (boostItem==GameItem.BoostItemType.more_move)
			{
				play_move_count++;
			}
			else if (boostItem==GameItem.BoostItemType.more_time)
			{
				play_time_remind+=3000;
			}
		}
	}
}
