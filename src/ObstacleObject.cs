/*
 * Places an obstacle on the game board by converting its column and row into a local position.
 * Update recalculates the position every frame, and ExecuteInEditMode makes this happen in the
 * editor as well. DestoryObstacleObject starts a coroutine that destroys the object one frame
 * later.
 */
using UnityEngine;
using System.Collections;

[ ExecuteInEditMode ]
public class ObstacleObject : MonoBehaviour 
{
	public	Obstacle	obstacle = new Obstacle();

	/// <summary>
	/// Board extent in local units. One cell is this size divided by the board's column or row
	/// count.
	/// </summary>
	public readonly static Vector2	BoardSize			=	new Vector2( 5.83f, 6.9f );
	public readonly static Vector2	OriginPos			=	new Vector2( 0.0f, 0.0f );

	public Vector2	GetCellPosition	(	int col, int row	)
	{
		Vector2	origin	=	Vector2.zero;

		// With no board, the obstacle snaps to the local origin.
		if (GamePlaySetting.gameBoard == null) {
			return Vector2.zero;
		}

		int	board_cols	=	GamePlaySetting.gameBoard.cols;
		int board_rows	=	GamePlaySetting.gameBoard.rows;
		
		origin.x		=	BoardSize.x / board_cols * obstacle.col;
		origin.y		=	BoardSize.y / board_rows * obstacle.row;

		// On a 7-column board, column 2 sits at 5.83/7*2 ≈ 1.666. Boards with any other column
		// count are shifted left by 0.07.
		if( board_cols == 7 )
		{
			origin.x		=	BoardSize.x / board_cols * col;
			origin.y		=	BoardSize.y / board_rows * row;	
		}
		else
		{
			origin.x		=	BoardSize.x / board_cols * col - 0.07f;
			origin.y		=	BoardSize.y / board_rows * row;
		}

		return origin;
	}

	public void		UpdateCell( )
	{
		transform.localPosition	=	GetCellPosition (	obstacle.col, obstacle.row	);
	}

	// Use this for initialization
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateCell( );
	}

	public	void	DestoryObstacleObject	(	)
	{
		StartCoroutine	(	DestroyObstacleRoutine	(	)	);
	}

	public IEnumerator	DestroyObstacleRoutine	(	)
	{
		// Waiting one frame lets the object's current-frame work finish before it is destroyed.
		yield return null;

		Destroy		(	this.gameObject	);
	}
}
