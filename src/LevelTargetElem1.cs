/*
 * Shows one level goal as "current/goal" text on a UILabel and switches between a complete mark
 * and a fail mark. Both methods are coroutines that finish after one frame. UpdateTargetValue
 * works out completion from the two counts. CompleteTargetWithValue shows only the goal number and
 * takes completion from its caller.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelTargetElem1 : MonoBehaviour {

	public LevelTargetElement.LevelTargetType levelTargetType = LevelTargetElement.LevelTargetType.none;
	public UILabel targetValue = null;
	public GameObject completeCheck = null;
	public GameObject failCheck = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public IEnumerator UpdateTargetValue( int goalValue, int curValue )
	{
		string final_result = curValue.ToString () + "/" + goalValue.ToString();
		
		if( targetValue != null )
		{
			targetValue.text = final_result;

			Util.Log (final_result);
		}

		// A goal of zero or less never counts as met, so 0/0 shows the fail mark, while 5/5 or 7/5
		// shows the complete mark.
		if( curValue >= goalValue && goalValue > 0 )
		{
			completeCheck.SetActive( true );
			failCheck.SetActive( false );
		}
		else
		{
			completeCheck.SetActive( false );
			failCheck.SetActive( true );
		}
		
		yield return null;
	}

	public IEnumerator CompleteTargetWithValue( int goalValue, bool isCompleted )
	{
		if (targetValue != null) {
			targetValue.text = goalValue.ToString ();
		}

		if( isCompleted == true )
		{
			completeCheck.SetActive( true );
			failCheck.SetActive( false );
		}
		else
		{
			completeCheck.SetActive( false );
			failCheck.SetActive( true );
		}
		
		yield return null;
	}
}
