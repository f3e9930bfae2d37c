/// <summary>
/// Models one board square that holds at most one flower object and one obstacle object, with the
/// rules GameBoard uses for placing, passing through and removing. Inserting copies the cell's col
/// and row into the object's data, and DestoryCell destroys both objects before clearing them. The
/// counting methods turn the flower's kind and bonus into collected amounts, coins and diamonds.
/// </summary>
public class GameCell
{
	public int col;
	public int row;
	public FlowerObject flowerObject;
	public ObstacleObject obstacleObject;
	
	public GameCell()
	{
		this.flowerObject = null;
		this.obstacleObject = null;
	}
	
	/// <summary>
	/// Replaces any flower already stored; only a null object or one without flower data is
	/// rejected.
	/// </summary>
	public bool InsertFlowerObject(FlowerObject flowerObject)
	{
		if (flowerObject == null)
		{
			return false;
		}
		if (flowerObject.flower == null)
		{
			return false;
		}
		flowerObject.flower.col = this.col;
		flowerObject.flower.row = this.row;
		this.flowerObject = flowerObject;
		return true;
	}
	
	public bool InsertObstacleObject(ObstacleObject obstacleObject)
	{
		if (obstacleObject == null)
		{
			return false;
		}
		if (obstacleObject.obstacle == null)
		{
			return false;
		}
		obstacleObject.obstacle.col = this.col;
		obstacleObject.obstacle.row = this.row;
		this.obstacleObject = obstacleObject;
		return true;
	}
	
	public void DestoryCell()
	{
		if (this.flowerObject != null)
		{
			this.flowerObject.DestroyFlower();
		}
		if (this.obstacleObject != null)
		{
			this.obstacleObject.DestoryObstacleObject();
		}
		// The references are cleared after the destroy calls, so the cell reads as empty
		// afterwards.
		this.flowerObject = null;
		this.obstacleObject = null;
	}
	
	public bool IsPassThroughCell()
	{
		return (this.flowerObject == null && this.obstacleObject == null) || (this.flowerObject == null && this.obstacleObject != null && this.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.board);
	}
	
	public bool CanDeployFlower()
	{
		return (this.flowerObject == null && this.obstacleObject == null) || (this.flowerObject == null && this.obstacleObject != null && this.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.board);
	}
	
	public bool CanDeployObstacle()
	{
		return this.flowerObject == null && this.obstacleObject == null;
	}
	
	public FlowerObject LeaveFlowerFromCell()
	{
		FlowerObject result = this.flowerObject;
		if (this.flowerObject == null)
		{
			return null;
		}
		this.flowerObject = null;
		return result;
	}
	
	/// <summary>
	/// Counts 1 for a flower of the given color, plus 1 to 3 more when it is a score flower with a
	/// score bonus. For example, a red score flower with score_bonus_2 gives 3 for red and 0 for
	/// any other color.
	/// </summary>
	public int GetColorFlowerCount(Flower.ColorType colorType)
	{
		if (this.flowerObject != null && this.flowerObject.flower.colorType == colorType)
		{
			int count = 1;
			if (this.flowerObject.flower.flowerKind == Flower.FlowerKind.score)
			{
				switch (this.flowerObject.flower.bonusType)
				{
				case Flower.BonusType.score_bonus_1:
					count++;
					break;
				case Flower.BonusType.score_bonus_2:
					count += 2;
					break;
				case Flower.BonusType.score_bonus_3:
					count += 3;
					break;
				}
			}
			return count;
		}
		return 0;
	}
	
	public int GetCoin()
	{
		// Only coin flowers pay; a coin flower without a coin bonus returns 0.
		if (this.flowerObject != null && this.flowerObject.flower.flowerKind == Flower.FlowerKind.coin)
		{
			switch (this.flowerObject.flower.bonusType)
			{
			case Flower.BonusType.coin_bonus_10:
				return 10;
			case Flower.BonusType.coin_bonus_20:
				return 20;
			case Flower.BonusType.coin_bonus_50:
				return 50;
			case Flower.BonusType.coin_bonus_100:
				return 100;
			default:
				return 0;
			}
		}
		return 0;
	}
	
	internal bool IsPlantable()
	{
		// Same test as CanDeployFlower: the cell is empty, or it has a board obstacle and no
		// flower.
		return this.IsEmpty() || (this.obstacleObject != null && this.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.board && this.flowerObject == null);
	}
	
	/// <summary>
	/// A rock cell is never removable, even when a flower sits on it; any other non-empty cell is.
	/// </summary>
	internal bool IsRemovable()
	{
		if (this.IsEmpty())
		{
			return false;
		}
		if (this.obstacleObject != null && this.obstacleObject.obstacle.obstacleType == Obstacle.ObStacleType.rock)
		{
			return false;
		}
		return true;
	}
	
	public bool IsEmpty()
	{
		return this.flowerObject == null && this.obstacleObject == null;
	}
	
	internal int GetDiamond()
	{
		if (this.flowerObject != null && this.flowerObject.flower.flowerKind == Flower.FlowerKind.fairy)
		{
			return 1;
		}
		return 0;
	}
	
	internal bool IsEmptyFlower()
	{
		return this.flowerObject == null;
	}
	
	/// <summary>
	/// Unlike GetColorFlowerCount, this ignores the flower kind, so a score bonus adds weight on
	/// any kind; score_bonus_3 gives 4.
	/// </summary>
	internal int GetFlowers()
	{
		if (this.flowerObject == null)
		{
			return 0;
		}
		switch (this.flowerObject.flower.bonusType)
		{
		case Flower.BonusType.score_bonus_1:
			return 2;
		case Flower.BonusType.score_bonus_2:
			return 3;
		case Flower.BonusType.score_bonus_3:
			return 4;
		default:
			return 1;
		}
	}
}
