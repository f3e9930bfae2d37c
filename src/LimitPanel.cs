/*
 * Shows the level's limit as a "Move" or "Time" caption plus a value string, on two TextMeshPro
 * labels.
 */
using UnityEngine;

public class LimitPanel : MonoBehaviour {

	public enum LimitType
	{
		moveLimit = 0,
		timeLimit = 1,
	};

	public TMPro.TextMeshPro limitType = null;
	public TMPro.TextMeshPro limitValue = null;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void SetLimit( LimitType type, string value )
	{
		if( type == LimitType.moveLimit )
		{
			limitType.text = "Move";
		}
		else if( type == LimitType.timeLimit )
		{
			limitType.text = "Time";
		}
		
		// The value is written unchanged for both limit types, so any formatting is up to the
		// caller.
		limitValue.text = value;
	}
}
