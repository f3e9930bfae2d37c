/*
 * Builds the playing board from LevelData and maps touches back to cells. LoadGameBoard first
 * replaces GamePlaySetting.gameBoard, because the create methods read its column and row counts.
 * It then scales this object to the screen's aspect ratio and instantiates flower and obstacle
 * prefabs under their containers, registering each one with the board. The touch methods invert
 * FlowerObject's cell layout using BoardSize and the scale set by ModifyResolution. In editor mode
 * the create methods return null, so nothing is placed.
 */
using UnityEngine;

public class GameBoardView : MonoBehaviour
{
	public GameObject flowerContainer;
	
	public GameObject obstacleContainer;
	public SpriteRenderer panelSprite;
	
	public BoxCollider2D tableCollider;
	
	private float COL_INTERVAL = 1f;
	private float ROW_INTERVAL = 1f;
	
	/// <summary>
	/// Stays 1 until ModifyResolution runs; the touch methods multiply BoardSize by this value.
	/// </summary>
	private float boardScale = 1.0f;

	public float GetBoardScale()
	{
		return boardScale;
	}
	
	
	/// <summary>
	/// Walks the children from the last index down, because detaching each child shrinks
	/// childCount. DestroyImmediate is used in editor mode because Destroy is not allowed outside
	/// play mode.
	/// </summary>
	public void ClearAllElements(bool isEditor)
	{
		for( int i=flowerContainer.transform.childCount-1; i>=0; i-- )
		{
			GameObject destroyObject = flowerContainer.transform.GetChild(i).gameObject;
			destroyObject.transform.parent = null;
			if( destroyObject == null ) continue;
			if( isEditor )
				DestroyImmediate(destroyObject);
			else
				DestroyObject(destroyObject);			
		}
		
		for( int i=obstacleContainer.transform.childCount-1; i>=0; i-- )
		{
			GameObject destroyObject = obstacleContainer.transform.GetChild(i).gameObject;
			destroyObject.transform.parent = null;			
			if( isEditor )
				DestroyImmediate(destroyObject);
			else
				DestroyObject(destroyObject);			
		}		
	}
	
	public void LoadGameBoard(LevelData levelData, bool isEditor)
	{
		GamePlaySetting.gameBoard = GameBoard.CreateGameBoard(levelData.cols, levelData.rows);
		
		panelSprite.sprite = Resources.Load(LevelManager.Instance().GetLevelPaneSpritePath(levelData.levelPaneType), typeof(Sprite)) as Sprite;
		ModifyResolution();
		
		foreach( Flower flower in levelData.flowers )
		{
			FlowerObject elem = CreateFlowerObject(flower, isEditor);
			if( elem != null )
			{
				GamePlaySetting.gameBoard.AddFlowerObject(elem, flower.col, flower.row);	
			}
		}
		
		foreach( Obstacle obstacle in levelData.obstacles )
		{
			ObstacleObject elem = CreateObstacleObject(obstacle, isEditor);
			if( elem != null )
			{
				GamePlaySetting.gameBoard.AddObstacleObject(elem, obstacle.col, obstacle.row);	
			}
		}
	}
	
	/// <summary>
	/// ratio is height over width. A 1920×1080 portrait screen gives 1.78, which is above 1.5, so
	/// the scale stays 0.95. A 1024×768 portrait screen gives 1.33, so the scale becomes 1.33 / 1.5
	/// * 0.95 ≈ 0.84.
	/// </summary>
	public void ModifyResolution()
	{
		// NOTE: Modifying the scale of board 
		
		float ratio = (float)Screen.height / (float)Screen.width;
		
		float subtractScaleRatio = 1.5f;
		float finalMaxScale = 0.95f;
		
		Debug.Log( ratio.ToString() );
		
		if( ratio <= subtractScaleRatio )
		{
			finalMaxScale = (ratio / subtractScaleRatio) * finalMaxScale;			
		}
		
		transform.localScale = new Vector3(finalMaxScale, finalMaxScale, 1.0f);
		boardScale = finalMaxScale;	
	}
	
	/// <summary>
	/// Returns null for null data, a missing prefab, editor mode, a failed instantiation, or a
	/// prefab without FlowerObject. The position is left at the origin for FlowerObject.UpdateCell
	/// to set. The record is assigned by reference, not copied.
	/// </summary>
	public FlowerObject CreateFlowerObject(Flower elem, bool isEditor)
	{
		if( elem == null ) return null;
		GameObject newElement = null;
		GameObject flowerPrefab = LevelManager.Instance().GetFlowerPrefab(elem);
		if( flowerPrefab == null )
			return null;
		
		if( isEditor )
		{
			return null;			
		}
		else
		{
			newElement = (GameObject)Instantiate(flowerPrefab, Vector3.zero, Quaternion.identity);
			if( newElement == null ) return null;

			newElement.transform.parent = flowerContainer.transform;
			// Boards with 7 columns keep unit scale and boards with 8 rows shrink to 0.8. Any
			// other size keeps the scale Unity computed when reparenting.
			if( GamePlaySetting.gameBoard.cols == 7 )
			{
				newElement.transform.localScale = Vector3.one;
			}
			else if( GamePlaySetting.gameBoard.rows == 8 )
			{
				newElement.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}

			newElement.transform.localRotation = Quaternion.identity;			
		}

		FlowerObject flowerObject = newElement.GetComponent<FlowerObject>();
		if( flowerObject == null )
			return null;
		flowerObject.flower = elem;
		
		return flowerObject;
	}
	
	/// <summary>
	/// Follows the same steps and failure cases as CreateFlowerObject, for obstacles.
	/// </summary>
	public ObstacleObject CreateObstacleObject(Obstacle elem, bool isEditor)
	{
		if( elem == null ) return null;
		GameObject newElement = null;
		
		GameObject obstaclePrefab = LevelManager.Instance().GetObstaclePrefab(elem);
		if( obstaclePrefab == null )
			return null;
		
		
		if( isEditor )
		{
			return null;			
		}
		else		
		{
			newElement = (GameObject)Instantiate(obstaclePrefab, Vector3.zero, Quaternion.identity);
			if( newElement == null ) return null;
			
			newElement.transform.parent = obstacleContainer.transform;
			if( GamePlaySetting.gameBoard.cols == 7 )
			{
				newElement.transform.localScale = Vector3.one;
			}
			else if( GamePlaySetting.gameBoard.rows == 8 )
			{
				newElement.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			}			
			newElement.transform.localRotation = Quaternion.identity;		
		}
		
		ObstacleObject obstacleObject = newElement.GetComponent<ObstacleObject>();
		if( obstacleObject == null )
			return null;
		obstacleObject.obstacle = elem;
		
		return obstacleObject;
	}
	
	/// <summary>
	/// Works in the flower container's frame. Cells are centred on multiples of the cell width, so
	/// half a cell width is added to x before dividing. With 7 columns at scale 0.95, the width is
	/// about 5.54 and half a cell is 0.40. A local x of 1.0 becomes 1.40, and 1.40 * 7 / 5.54 ≈
	/// 1.76 gives column 1. Rows get no such shift. Negative results give null, and indexes past
	/// the board go to GetCell unchanged.
	/// </summary>
	public GameCell GetTouchedCell(Vector3 pos)
	{
		Vector3 adjustPos = Camera.main.ScreenToWorldPoint(pos);
		
		adjustPos -= flowerContainer.transform.position;
		if( GamePlaySetting.gameBoard == null )
			return null;

		int cols = GamePlaySetting.gameBoard.cols;
		int rows = GamePlaySetting.gameBoard.rows;
				
		float boardWidth = FlowerObject.BoardSize.x * GetBoardScale();
		float boardHeight = FlowerObject.BoardSize.y * GetBoardScale();
		
		adjustPos.x += boardWidth/(cols*2);
		
		if( (adjustPos.x < 0) || (adjustPos.y < 0) )
			return null;
		
		int c = (int)((adjustPos.x) * cols / boardWidth);
		int r = (int)((adjustPos.y) * rows / boardHeight);		
		
		return GamePlaySetting.gameBoard.GetCell(c, r);
	}
	
	
	
	/// <summary>
	/// Same mapping as GetTouchedCell, for a point that is already in world space.
	/// </summary>
	public GameCell GetTouchedCellFromWorldPos(Vector3 pos)
	{
		Vector3 adjustPos = pos;
		
		adjustPos -= flowerContainer.transform.position;
		if( GamePlaySetting.gameBoard == null )
			return null;
		
		int cols = GamePlaySetting.gameBoard.cols;
		int rows = GamePlaySetting.gameBoard.rows;
		
		float boardWidth = FlowerObject.BoardSize.x * GetBoardScale();
		float boardHeight = FlowerObject.BoardSize.y * GetBoardScale();
		
		adjustPos.x += boardWidth/(cols*2);
		
		if( (adjustPos.x < 0) || (adjustPos.y < 0) )
			return null;
		
		int c = (int)((adjustPos.x) * cols / boardWidth);
		int r = (int)((adjustPos.y) * rows / boardHeight);		
		
		return GamePlaySetting.gameBoard.GetCell(c, r);
	}	
}
