/*
 * Moves an item cursor with the pointer and mirrors it horizontally over column 6. On use, it
 * records the item through GameSetting.UseItem, plays its start animation and removes itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameItemMoving : MonoBehaviour 
{
	public Animator anim;
	public GameItem.ItemType item_type;
	
	public GameObject hit_hand;
	
	void Start () 
	{
	}
	
	void Update()
	{
	}
		
	public void StartMoving(Vector3 pos)
	{
		transform.position = pos;
	}
	
	public void Move(Vector3 pos, GameCell cell)
	{
		// A null cell and any column other than 6 both give normal scale.
		transform.position = pos;
		
		if( cell == null )
		{
			transform.localScale = new Vector3(1, 1, 1);	
		}
		else if( cell.col == 6 )
		{
			transform.localScale = new Vector3(-1, 1, 1);	
		}
		else 
		{
			transform.localScale = Vector3.one;
		}
	}
	
	public Vector3 GetHandOffset()
	{
		return hit_hand.transform.localPosition;
	}
	
	
	public void UseItem()
	{
		GameSetting.UseItem(item_type);
		StartCoroutine( UseItemRoutine() );
	}
	
	public void CancelItem()
	{
		Destroy(this.gameObject);	
	}
	
	/// <summary>
	/// Keeps start set for 0.5 seconds, then waits one more frame before destroying the object.
	/// </summary>
	IEnumerator UseItemRoutine()
	{
		anim.SetBool("start", true);
		yield return new WaitForSeconds(0.5f);
		anim.SetBool("start", false);
		yield return null;
		Destroy(this.gameObject);
	}
}
