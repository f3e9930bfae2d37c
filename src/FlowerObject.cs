/*
 * Presents one Flower record as a board piece. It places itself at the local position for the
 * record's column and row, and shows the coin, plus, diamond or vine child that matches the
 * record's kind. It also drives Animator parameters for selecting, appearing, swinging and dying.
 * Update calls UpdateCell on every frame, and ExecuteInEditMode lets it run in the editor too, so
 * the view follows whatever the record holds. Placement needs GamePlaySetting.gameBoard, and until
 * that is set the object stays where it is.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class FlowerObject : MonoBehaviour {

	public enum FlowerStatus
	{
		normal,
		select
	}
	
	public enum AnimationStatus
	{
		none,
		swing,
		select,
		selected
	}
	
	public FlowerStatus status;
	public AnimationStatus animStatus;
	public Animator anim;
	
	public GameObject selectedObject;
	public GameObject selectedByItem;
	
	public GameObject coinParent;
	public GameObject plusParent;
	public GameObject diamondParent;
	public GameObject vineObject;
	
	public TMPro.TextMeshPro coinText;
	public TMPro.TextMeshPro plusText;

	/// <summary>
	/// Replaced by GameBoardView.CreateFlowerObject with the record from the level data, so changes
	/// made through this field reach that same record.
	/// </summary>
	public Flower flower = new Flower();
	
	/// <summary>
	/// Each of these strings must match a parameter name in the controller assigned to anim.
	/// </summary>
	public static readonly string isSwingParam = "isSwing";
	public static readonly string isSelectParam = "isSelect";
	public static readonly string statusParam = "status";
	public static readonly string isAppearParam = "isAppear";
	
	public static readonly string isDead = "dead";
	public static readonly string dead_status_name = "DeadStatus";
	/// <summary>
	/// Hashed and compared with the animator's current state in DestroyFlowerRoutine.
	/// </summary>
	public static readonly string end_status_name = "EndStatus";
	
	/// <summary>
	/// The full board extent in the container's local units; a cell's size is this divided by the
	/// column or row count.
	/// </summary>
	public static readonly Vector2 BoardSize = new Vector2(5.83f, 6.9f);
	
	/// <summary>
	/// Column 0 and row 0 sit at the origin, so each cell is centred on a multiple of the cell
	/// size. With 7 columns, column 3 gives x = 5.83 / 7 * 3 ≈ 2.499, and with 8 rows, row 2 gives
	/// y = 6.9 / 8 * 2 = 1.725. Any other column count also shifts x left by 0.07, so 8 columns and
	/// column 3 give 5.83 / 8 * 3 - 0.07 ≈ 2.116.
	/// </summary>
	public static Vector2 GetCellPosition(int col, int row)
	{
		Vector2 pos = Vector2.zero;
		if( (GamePlaySetting.gameBoard == null) )
		{
			return Vector2.zero;
		}
		
		int cols = GamePlaySetting.gameBoard.cols;
		int rows = GamePlaySetting.gameBoard.rows;

		if( cols == 7 )	
		{
			pos.x = (BoardSize.x / cols) * col;
			pos.y = (BoardSize.y /rows) * row;
		}
		else
		{
			pos.x = (BoardSize.x / cols) * col - 0.07f;
			pos.y = (BoardSize.y /rows) * row;
		}

		return pos;
	}
	
	public void MoveCell(int c, int r)
	{
		flower.col = c;
		flower.row = r;	
		
		UpdateCell();
	}
	
	/// <summary>
	/// The coin and plus labels are refreshed only when their parent object is assigned and shown.
	/// </summary>
	public void UpdateCell()
	{
		if( GamePlaySetting.gameBoard == null)
			return;
		transform.localPosition = GetCellPosition(flower.col, flower.row);

		if( flower.flowerKind == Flower.FlowerKind.coin )
		{
			if( coinParent != null )
			{
				coinParent.SetActive(true);
				UpdateCoinText();
			}
		}
		else
		{
			if( coinParent != null )
			{
				coinParent.SetActive(false);
			}			
		}

		if( flower.flowerKind == Flower.FlowerKind.score )
		{
			if( plusParent != null )
			{
				plusParent.SetActive(true);
				UpdatePlusText();
			}
		}
		else
		{
			if( plusParent != null )
			{
				plusParent.SetActive(false);
			}
		}
		
		UpdateDiamond();
		UpdateVine();
	}

	public void UpdateDiamond()
	{
		if( flower.flowerKind == Flower.FlowerKind.fairy )
		{
			if( diamondParent != null )
			{
				diamondParent.SetActive(true);
			}
		}
		else
		{
			if( diamondParent != null )
			{
				diamondParent.SetActive(false);
			}
		}
	}
	
	public void UpdateVine()
	{
		if( flower.flowerKind == Flower.FlowerKind.vine )
		{
			if( vineObject != null )
			{
				vineObject.SetActive(true);
			}
		}
		else
		{
			if( vineObject != null )
			{
				vineObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Bonus types other than the four coin values give an empty label. coinText is used without a
	/// null check.
	/// </summary>
	public void UpdateCoinText()
	{
		string text = string.Empty;
		switch( flower.bonusType )
		{
		case Flower.BonusType.coin_bonus_10:
			text = "10";
			break;
		case Flower.BonusType.coin_bonus_20:
			text = "20";
			break;
		case Flower.BonusType.coin_bonus_50:
			text = "50";
			break;
		case Flower.BonusType.coin_bonus_100:
			text = "100";
			break;
		}
		coinText.text = text;
	}
	
	public void UpdatePlusText()
	{
		string text = string.Empty;
		switch( flower.bonusType )
		{
		case Flower.BonusType.score_bonus_1:
			text = "+1";
			break;
		case Flower.BonusType.score_bonus_2:
			text = "+2";
			break;
		case Flower.BonusType.score_bonus_3:
			text = "+3";
			break;
		}
		plusText.text = text;
	}

	/// <summary>
	/// Steps the score bonus none → +1 → +2 → +3 and then stays at +3, while coin bonuses are left
	/// as they are. The kind is not changed, so the plus label appears only if the flower is
	/// already of the score kind.
	/// </summary>
	public void IncreaseCountPlus()
	{
		switch( flower.bonusType )
		{
		case Flower.BonusType.none:
			flower.bonusType = Flower.BonusType.score_bonus_1;
			break;
		case Flower.BonusType.score_bonus_1:
			flower.bonusType = Flower.BonusType.score_bonus_2;
			break;
		case Flower.BonusType.score_bonus_2:
			flower.bonusType = Flower.BonusType.score_bonus_3;
			break;
		case Flower.BonusType.score_bonus_3:
			flower.bonusType = Flower.BonusType.score_bonus_3;
			break;
		}		
		UpdateCell();
	}
	
	/// <summary>
	/// Neither marker is null-checked here or in the selection methods, so both must be assigned.
	/// </summary>
	void Start () 
	{
		selectedObject.SetActive(false);
		selectedByItem.SetActive(false);
	}
	
	void Update ()
	{
		UpdateCell();
	}
	
	/// <summary>
	/// Vine flowers ignore the call and keep their current state. Otherwise the status integer (1
	/// or 0) and the isSelect bool are set together, and status and the marker change at once.
	/// </summary>
	public void SelectFlower(bool isSelect)
	{
		if( flower.flowerKind == Flower.FlowerKind.vine )
		{
			isSelect = false;
			return;
		}
		
		if( isSelect ) 
		{
			if( anim != null ) 
				anim.SetInteger(statusParam, 1);
			if( anim != null )
				anim.SetBool(isSelectParam, true);
			status = FlowerStatus.select;
			selectedObject.SetActive(true);
		}
		else
		{
			if( anim != null )
				anim.SetInteger(statusParam, 0);
			if( anim != null )
				anim.SetBool(isSelectParam, false);
			status = FlowerStatus.normal;
			selectedObject.SetActive(false);
		} 
	}
	
	public void DoAppearEffect()
	{
		StartCoroutine(Appear());	
	}
	
	/// <summary>
	/// Holds isAppear true for 0.2 seconds, then clears it.
	/// </summary>
	IEnumerator Appear()
	{
		if( anim != null ) 
		anim.SetBool(isAppearParam, true);
		yield return new WaitForSeconds(0.2f);
		if( anim != null ) 
		anim.SetBool(isAppearParam, false);
	}
	
	
	public void FireSwing()
	{
		StartCoroutine( SwingRoutine() );
	}
	
	
	/// <summary>
	/// A second call within the 4 seconds starts another routine, and the first routine's reset
	/// still clears the flag at its own 4-second mark.
	/// </summary>
	IEnumerator SwingRoutine()
	{
		if( anim != null )
			anim.SetBool(isSwingParam, true);
		
		yield return new WaitForSeconds(4.0f);
		
		if( anim != null ) 
			anim.SetBool(isSwingParam, false);
		
		yield return null;
	}
	
	
	public bool IsSwing()
	{
		if( anim != null )
			return anim.GetBool(isSwingParam);	
		return false;
	}	
	
	/// <summary>
	/// Works like SelectFlower, but on selection it waits 0.1 seconds before status and the marker
	/// change, and it has no vine check.
	/// </summary>
	IEnumerator SelectEnumerator(bool isSelect)
	{	
		if( isSelect ) 
		{
			if( anim != null )
				anim.SetInteger(statusParam, 1);
			if( anim != null )
				anim.SetBool(isSelectParam, true);
			yield return new WaitForSeconds(0.1f);
			status = FlowerStatus.select;
			selectedObject.SetActive(true);
		}
		else
		{
			if( anim != null ) 
				anim.SetInteger(statusParam, 0);
			if( anim != null )
				anim.SetBool(isSelectParam, false);
			status = FlowerStatus.normal;
			selectedObject.SetActive(false);
		}
		
		yield return null;
	}
	
	public void SelectByItem()
	{
		selectedByItem.SetActive(true);	
	}
	
	public void DeselectByItem()
	{
		selectedByItem.SetActive(false);	
	}
	
	public bool CanMoveable()
	{
		if( flower.flowerKind == Flower.FlowerKind.vine )
			return false;
		return true;
	}
	
	
	public void DestroyFlower()
	{
		
		StartCoroutine( DestroyFlowerRoutine() );
	}
	
	/// <summary>
	/// Sets the dead flag, waits until the animator's current state on layer 0 is the end state,
	/// so that the death animation plays, then destroys the object.
	/// </summary>
	public IEnumerator DestroyFlowerRoutine()
	{
		if( anim != null )
		{
			anim.SetBool(isDead, true);
			// Polls once per frame; if the controller never enters the end state, the object is
			// never destroyed.
			while( anim.GetCurrentAnimatorStateInfo(0).nameHash != Animator.StringToHash(end_status_name) )
			{
				yield return null;
			}
		}
		// Without an animator, the object is destroyed at once.
		Destroy(this.gameObject);		
	}
	
	/// <summary>
	/// Returns null and keeps this piece when the new record is null, lies in another cell, or
	/// matches this one in kind, colour and bonus. Otherwise the new piece plays its appear pulse
	/// and is positioned by its own UpdateCell. This piece is destroyed even if creation returned
	/// null. The new object is not registered with GamePlaySetting.gameBoard here.
	/// </summary>
	public FlowerObject ChangeItemType(GameBoardView view, Flower newFlower)
	{
		if( newFlower == null )
			return null;
		
		if( (newFlower.col != flower.col) || (newFlower.row != flower.row) )
			return null;
		if( (newFlower.flowerKind == flower.flowerKind) 
		   && (newFlower.colorType == flower.colorType) 
		   && (newFlower.bonusType == flower.bonusType) )
			return null;
		
		FlowerObject newObject = view.CreateFlowerObject(newFlower, false);
		if( newObject != null )
		{
			newObject.DoAppearEffect();
		}
		
		Destroy(this.gameObject);
		return newObject;
	}
	
}
