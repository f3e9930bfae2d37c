/*
 * Routes goal updates to a fixed list of goal slots, each read through its first child. ResetGoals
 * removes the children of every slot. UpdateComboGoal, UpdateLineGoal and UpdateFlowerGoal pass a
 * value to the first slot whose first child has a GoalSlotElement of the matching goal type.
 * UpdatePositions and UpdateGoal have empty bodies.
 */
using UnityEngine;

public class LevelTargetPanel : MonoBehaviour {

	public GameObject[] goalSlotList = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void UpdatePositions( Vector3[] positions )
	{
	}
	/// <summary>
	/// With isEditor true, every child is skipped and nothing is destroyed. Otherwise every child
	/// of every slot is destroyed.
	/// </summary>
	public void    ResetGoals( bool isEditor )
	{
		for( int level_goal_index = 0; level_goal_index < goalSlotList.Length; level_goal_index++ )
		{
			GameObject goal_slot = goalSlotList[level_goal_index];
			// Children are walked from last to first, so the indices of the children not yet
			// visited stay valid during the loop.
			for( int child_index = goal_slot.transform.childCount - 1; child_index >= 0; child_index -- )
			{
				if( isEditor == true )
                {
					continue;
                }

				Object.Destroy( goal_slot.transform.GetChild( child_index ).gameObject );
			}
		}
	}
	public void		UpdateGoal()
	{
	}
	public void		UpdateComboGoal( int value )
	{
		// Slots that are null or have no children are passed over without error.
		for( int level_goal_index = 0; level_goal_index < goalSlotList.Length; level_goal_index++ )
		{
			GameObject goal_slot = goalSlotList[level_goal_index];
			if( goal_slot != null && goal_slot.transform.childCount >= 1 )
			{
				// Only the first child of each slot is inspected, so a goal element at any other
				// child index is never found.
				GoalSlotElement slot_element = goal_slot.transform.GetChild( 0 ).gameObject.GetComponent<GoalSlotElement>();
				
				if( slot_element != null && slot_element.goalType == GoalSlotElement.GoalType.combo_goal )
				{
					slot_element.UpdateCurrentValue( value );
					// The break stops at the first match, so if two slots hold combo goals, only
					// the earlier one in goalSlotList gets the value.
					break;
				}
			}
		}
	}
	public void		UpdateLineGoal( int value )
	{
		for( int level_goal_index = 0; level_goal_index < goalSlotList.Length; level_goal_index++ )
		{
			GameObject goal_slot = goalSlotList[level_goal_index];
			if( goal_slot != null && goal_slot.transform.childCount >= 1 )
			{
				GoalSlotElement slot_element = goal_slot.transform.GetChild( 0 ).gameObject.GetComponent<GoalSlotElement>();
				
				if( slot_element != null && slot_element.goalType == GoalSlotElement.GoalType.line_goal )
				{
					slot_element.UpdateCurrentValue( value );	
					// The same first-match rule applies as for combo goals.
					break;				
				}
			}
		}
	}
	public void		UpdateFlowerGoal( int value )
	{
		for( int level_goal_index = 0; level_goal_index < goalSlotList.Length; level_goal_index++ )
		{
			GameObject goal_slot = goalSlotList[level_goal_index];
			if( goal_slot != null && goal_slot.transform.childCount >= 1 )
			{
				GoalSlotElement slot_element = goal_slot.transform.GetChild( 0 ).gameObject.GetComponent<GoalSlotElement>();
				
				if( slot_element != null && slot_element.goalType == GoalSlotElement.GoalType.flower_goal )
				{
					slot_element.UpdateCurrentValue( value );
					break;
				}
			}
		}
	}
}
