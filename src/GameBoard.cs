/*
 * Keeps a cols-by-rows grid of GameCell objects, indexed [col, row], that holds flower and
 * obstacle objects and answers placement, movement, color and selection queries about them. Most
 * accessors return false or null for out-of-range coordinates instead of throwing. FindNears runs
 * a breadth-first flood fill from one cell over cells a flower could pass through and records the
 * result in checkNear. IsCanGo and GetCheckNear read that result until the next FindNears or
 * ResetCheckNear. RandomSwing picks a few flowers at random and fires their swing.
 */
using System;
using System.Collections.Generic;

public class GameBoard
{
	public enum ReachableType
	{
		none,
		reachable,
		unreachable
	}

	public int rows = 7;
	public int cols = 7;
	private GameCell[,] gamecells;
	/// <summary>
	/// Per-cell result of the last FindNears; every entry is none after construction or
	/// ResetCheckNear.
	/// </summary>
	private GameBoard.ReachableType[,] checkNear;
	private UnityRandom unityRand = new UnityRandom(13432);
	
	public GameBoard()
	{
		this.rows = 7;
		this.cols = 7;
		this.InitializeBoard();
	}
	
	public GameBoard(int cols, int rows)
	{
		this.rows = rows;
		this.cols = cols;
		this.InitializeBoard();
	}
	
	public GameBoard.ReachableType GetCheckNear(int col, int row)
	{
		return this.checkNear[col, row];
	}
	
	public static GameBoard CreateGameBoard(int cols, int rows)
	{
		return new GameBoard(cols, rows);
	}
	
	private void InitializeBoard()
	{
		// Reseeds from the current millisecond (0 to 999), so the constant seed in the field
		// initializer is replaced on every construction.
		this.unityRand = new UnityRandom(DateTime.Now.Millisecond);
		this.gamecells = new GameCell[this.cols, this.rows];
		this.checkNear = new GameBoard.ReachableType[this.cols, this.rows];
		for (int i = 0; i < this.cols; i++)
		{
			for (int j = 0; j < this.rows; j++)
			{
				this.gamecells[i, j] = new GameCell();
				this.gamecells[i, j].col = i;
				this.gamecells[i, j].row = j;
				this.gamecells[i, j].flowerObject = null;
				this.gamecells[i, j].obstacleObject = null;
				this.checkNear[i, j] = GameBoard.ReachableType.none;
			}
		}
	}
	
	public void ResetCheckNear()
	{
		for (int i = 0; i < this.cols; i++)
		{
			for (int j = 0; j < this.rows; j++)
			{
				this.checkNear[i, j] = GameBoard.ReachableType.none;
			}
		}
	}
	
	public void FindNears(int col, int row)
	{
		// Stale marks are cleared first; otherwise cells reached by an earlier search would stay
		// reachable and would never be enqueued again.
		this.ResetCheckNear();
		List<int> queue = new List<int>();
		// The start cell is marked before expanding so its neighbours never enqueue it again; it
		// counts as reachable whatever it holds.
		this.checkNear[col, row] = GameBoard.ReachableType.reachable;
		this.ExtendPoint(queue, col, row);
		while (queue.Count > 0)
		{
			// Taking from the front makes the list a FIFO queue, so cells are visited in
			// breadth-first order.
			int index = queue[0];
			queue.RemoveAt(0);
			int nextCol;
			int nextRow;
			this.IndexToCellPos(index, out nextCol, out nextRow);
			this.ExtendPoint(queue, nextCol, nextRow);
		}
		// Only empty cells that were never reached become unreachable; cells holding a flower or a
		// non-board obstacle keep none. For example, an empty cell walled off by flowers becomes
		// unreachable, while the flowers themselves stay none.
		for (int i = 0; i < this.cols; i++)
		{
			for (int j = 0; j < this.rows; j++)
			{
				if (this.checkNear[i, j] != GameBoard.ReachableType.reachable)
				{
					if (this.IsEmptyCell(i, j))
					{
						this.checkNear[i, j] = GameBoard.ReachableType.unreachable;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Row-major linear index: with cols = 7, cell (3, 2) becomes 3 + 2 * 7 = 17, and
	/// IndexToCellPos reverses it.
	/// </summary>
	public int GetIndex(int col, int row)
	{
		return col + row * this.cols;
	}
	
	private void IndexToCellPos(int index, out int col, out int row)
	{
		// For index 17 with cols = 7: col = 17 % 7 = 3 and row = 17 / 7 = 2.
		col = index % this.cols;
		row = index / this.cols;
	}
	
	/// <summary>
	/// Enqueues each in-bounds orthogonal neighbour that a flower can pass through and that is not
	/// yet reachable. It marks the neighbour when it is enqueued, so no cell enters the queue
	/// twice.
	/// </summary>
	private List<int> ExtendPoint(List<int> extPoint, int col, int row)
	{
		if (col + 1 < this.cols && this.IsPassThroughCell(col + 1, row) && this.checkNear[col + 1, row] != GameBoard.ReachableType.reachable)
		{
			extPoint.Add(this.GetIndex(col + 1, row));
			this.checkNear[col + 1, row] = GameBoard.ReachableType.reachable;
		}
		if (col - 1 >= 0 && this.IsPassThroughCell(col - 1, row) && this.checkNear[col - 1, row] != GameBoard.ReachableType.reachable)
		{
			extPoint.Add(this.GetIndex(col - 1, row));
			this.checkNear[col - 1, row] = GameBoard.ReachableType.reachable;
		}
		if (row + 1 < this.rows && this.IsPassThroughCell(col, row + 1) && this.checkNear[col, row + 1] != GameBoard.ReachableType.reachable)
		{
			extPoint.Add(this.GetIndex(col, row + 1));
			this.checkNear[col, row + 1] = GameBoard.ReachableType.reachable;
		}
		if (row - 1 >= 0 && this.IsPassThroughCell(col, row - 1) && this.checkNear[col, row - 1] != GameBoard.ReachableType.reachable)
		{
			extPoint.Add(this.GetIndex(col, row - 1));
			this.checkNear[col, row - 1] = GameBoard.ReachableType.reachable;
		}
		return extPoint;
	}
	
	/// <summary>
	/// Returns false only for out-of-range cells or cells the last FindNears marked unreachable;
	/// reachable and unmarked (none) cells both return true.
	/// </summary>
	public bool IsCanGo(int col, int row)
	{
		if (col < 0 || row < 0 || col >= this.cols || row >= this.rows)
		{
			return false;
		}
		if (this.checkNear[col, row] == GameBoard.ReachableType.unreachable)
		{
			return false;
		}
		if(this.checkNear[col,row] == GameBoard.ReachableType.reachable)
		{
			return true;
		}
		return true;
	}
	
	/// <summary>
	/// Delegates to GameCell.InsertFlowerObject, which replaces any flower already in the cell and
	/// fails only for a null object or one without flower data.
	/// </summary>
	public bool AddFlowerObject(FlowerObject flowerObject, int col, int row)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[col, row];
		return gameCell.InsertFlowerObject(flowerObject);
	}
	
	public bool AddObstacleObject(ObstacleObject obstacleObject, int col, int row)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[col, row];
		return gameCell.InsertObstacleObject(obstacleObject);
	}
	
	/// <summary>
	/// True for a cell with no flower and either no obstacle or a board obstacle; CanDeployFlower
	/// and IsEmptyCell apply the same test.
	/// </summary>
	public bool IsPassThroughCell(int col, int row)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[col, row];
		return gameCell.IsPassThroughCell();
	}
	
	/// <summary>
	/// Coordinates must be in bounds, or the array access throws IndexOutOfRangeException. A board
	/// obstacle without a flower still counts as empty.
	/// </summary>
	public bool IsEmptyCell(int col, int row)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[col, row];
		if (gameCell != null && gameCell.flowerObject == null && gameCell.obstacleObject == null)
		{
			return true;
		}
		if (gameCell != null && gameCell.flowerObject == null && gameCell.obstacleObject != null && gameCell.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.board)
		{
			return true;
		}
		return false;
	}
	
	public bool CanDeployFlower(int col, int row)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[col, row];
		return gameCell.CanDeployFlower();
	}
	
	/// <summary>
	/// Stricter than CanDeployFlower: the cell must have neither a flower nor any obstacle, a board
	/// included.
	/// </summary>
	public bool CanDeployObstacle(int col, int row)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[col, row];
		return gameCell.CanDeployObstacle();
	}
	
	/// <summary>
	/// Returns true for any in-range cell, including one that is already empty.
	/// </summary>
	public bool DestroyCell(int col, int row)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[col, row];
		gameCell.DestoryCell();
		return true;
	}
	
	public FlowerObject GetFlowerObject(int col, int row)
	{
		if (this.gamecells == null)
		{
			return null;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return null;
		}
		GameCell gameCell = this.gamecells[col, row];
		return gameCell.flowerObject;
	}
	
	public bool MoveFlowerObject(int fromCol, int fromRow, int toCol, int toRow)
	{
		if (this.gamecells == null)
		{
			return false;
		}
		if (this.cols <= fromCol || this.rows <= fromRow || fromCol < 0 || fromRow < 0)
		{
			return false;
		}
		GameCell gameCell = this.gamecells[fromCol, fromRow];
		// Pollen sac and bomb flowers skip the destination check, so they can move onto a cell
		// that already holds a flower or obstacle. Every other flower needs CanDeployFlower to
		// pass at the destination.
		if (gameCell != null && gameCell.flowerObject != null && (gameCell.flowerObject.flower.flowerKind == Flower.FlowerKind.pollen_sac || gameCell.flowerObject.flower.flowerKind == Flower.FlowerKind.bomb))
		{
		}
		else if (!this.CanDeployFlower(toCol, toRow))
		{
			return false;
		}
		// The flower is detached from the source, its object position is updated, and then it is
		// inserted, which also writes the new col and row into its flower data.
		FlowerObject flowerObject = gameCell.LeaveFlowerFromCell();
		flowerObject.MoveCell(toCol, toRow);
		this.AddFlowerObject(flowerObject, toCol, toRow);
		return true;
	}
	
	public bool IsFlowerObject(int col, int row)
	{
		GameCell cell = this.GetCell(col, row);
		return cell != null && cell.flowerObject != null;
	}
	
	public bool IsSameFlowerColor(int startcol, int startrow, int endcol, int endrow)
	{
		GameCell startCell = this.GetCell(startcol, startrow);
		GameCell endCell = this.GetCell(endcol, endrow);
		if (startCell != null && endCell != null && startCell.flowerObject != null && endCell.flowerObject != null)
		{
			// The all color is a wildcard here and matches any color on the other flower;
			// otherwise the colors must be equal. Missing cells or flowers give false.
			if (startCell.flowerObject.flower.colorType == Flower.ColorType.all || endCell.flowerObject.flower.colorType == Flower.ColorType.all)
			{
				return true;
			}
			if (startCell.flowerObject.flower.colorType == endCell.flowerObject.flower.colorType)
			{
				return true;
			}
		}
		return false;
	}
	
	public GameCell GetCell(int col, int row)
	{
		if (this.gamecells == null)
		{
			return null;
		}
		if (this.cols <= col || this.rows <= row || col < 0 || row < 0)
		{
			return null;
		}
		return this.gamecells[col, row];
	}
	
	/// <summary>
	/// Returns false as soon as any cell could take a flower (no flower, and either no obstacle or
	/// only a board). A board with no cells counts as full.
	/// </summary>
	public bool IsFullBoard()
	{
		GameCell gameCell = null;
		for (int i = 0; i < this.cols; i++)
		{
			for (int j = 0; j < this.rows; j++)
			{
				gameCell = this.gamecells[i, j];
				if (gameCell != null)
				{
					if (gameCell.flowerObject == null && gameCell.obstacleObject == null)
					{
						return false;
					}
					if (gameCell.flowerObject == null && gameCell.obstacleObject != null && gameCell.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.board)
					{
						return false;
					}
				}
			}
		}
		return true;
	}
	
	/// <summary>
	/// Sums the GetFlowers weights: a plain flower counts 1, and score_bonus_1 to score_bonus_3
	/// count 2 to 4. For example, three plain flowers and one score_bonus_2 give 3 + 3 = 6.
	/// </summary>
	public int GetFlowerCount()
	{
		int flowerCount = 0;
		GameCell gameCell = null;
		for (int i = 0; i < this.cols; i++)
		{
			for (int j = 0; j < this.rows; j++)
			{
				gameCell = this.gamecells[i, j];
				if (gameCell != null)
				{
					flowerCount += gameCell.GetFlowers();
				}
			}
		}
		return flowerCount;
	}
	
	public List<FlowerObject> GetAllFlowerObjects()
	{
		GameCell gameCell = null;
		List<FlowerObject> list = new List<FlowerObject>();
		for (int i = 0; i < this.cols; i++)
		{
			for (int j = 0; j < this.rows; j++)
			{
				gameCell = this.gamecells[i, j];
				if (gameCell != null && gameCell.flowerObject != null)
				{
					list.Add(gameCell.flowerObject);
				}
			}
		}
		return list;
	}
	
	public void DeSelectAllFlowersByItem()
	{
		GameCell gameCell = null;
		for (int i = 0; i < this.cols; i++)
		{
			for (int j = 0; j < this.rows; j++)
			{
				gameCell = this.gamecells[i, j];
				if (gameCell != null && gameCell.flowerObject != null)
				{
					gameCell.flowerObject.DeselectByItem();
				}
			}
		}
	}
	
	/// <summary>
	/// Every selection is cleared first, so a missing or out-of-range cell leaves nothing selected.
	/// </summary>
	public void SelectOneFlower(int col, int row)
	{
		GameCell cell = this.GetCell(col, row);
		this.DeSelectAllFlowersByItem();
		if (cell != null && cell.flowerObject != null)
		{
			cell.flowerObject.SelectByItem();
		}
	}
	
	/// <summary>
	/// row must be in range, because it is used as an array index directly.
	/// </summary>
	public void SelectOneRow(int row)
	{
		GameCell gameCell = null;
		this.DeSelectAllFlowersByItem();
		for (int i = 0; i < this.cols; i++)
		{
			gameCell = this.gamecells[i, row];
			if (gameCell != null && gameCell.flowerObject != null)
			{
				gameCell.flowerObject.SelectByItem();
			}
		}
	}
	
	/// <summary>
	/// Matches by exact color equality, so all is not a wildcard here; the chosen flower itself is
	/// selected too.
	/// </summary>
	public void SelectSameFlowers(int col, int row)
	{
		this.DeSelectAllFlowersByItem();
		GameCell cell = this.GetCell(col, row);
		GameCell gameCell = null;
		if (cell != null && cell.flowerObject != null)
		{
			for (int i = 0; i < this.cols; i++)
			{
				for (int j = 0; j < this.rows; j++)
				{
					gameCell = this.gamecells[i, j];
					if (gameCell != null && gameCell.flowerObject != null && gameCell.flowerObject.flower.colorType == cell.flowerObject.flower.colorType)
					{
						gameCell.flowerObject.SelectByItem();
					}
				}
			}
		}
	}
	
	public void RandomSwing()
	{
		List<FlowerObject> allFlowerObjects = this.GetAllFlowerObjects();
		// Boards with four or more flowers swing a random count from Range(2, 4); smaller boards
		// swing every flower, and an empty board returns just below.
		int swingCount = (allFlowerObjects.Count >= 4) ? ((int)this.unityRand.Range(2, 4)) : allFlowerObjects.Count;
		if (allFlowerObjects.Count < 1)
		{
			return;
		}
		for (int i = 0; i < swingCount; i++)
		{
			// Range excludes its maximum, so every flower left in the list may be picked.
			int pick = (int)this.unityRand.Range(0, allFlowerObjects.Count);
			allFlowerObjects[pick].FireSwing();
			// Removing the pick keeps a flower from swinging twice in one call. For example, 3
			// flowers give 3 picks, drawn from lists of 3, 2 and 1.
			allFlowerObjects.RemoveAt(pick);
		}
	}
}
