/*
 * Shows one level goal with its progress and plays a one-time completion effect when the progress
 * reaches the goal. SetGoalValue and UpdateCurrentValue both refresh the label, and only
 * UpdateCurrentValue can trigger completion.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Start also runs in the editor, so the check marks are hidden while editing the scene.
/// </summary>
[ExecuteInEditMode]
public class GoalSlotElement : MonoBehaviour {

	public enum GoalType {
		red_flower_goal,
		pink_flower_goal,
		white_flower_goal,
		yellow_flower_goal,
		combo_goal,
		line_goal,
		flower_goal,
	};

	public GoalType goalType;
	public int goalValue;
	public int currentValue;
	/// <summary>
	/// Set once completion fires, so the effect plays only the first time the goal is reached;
	/// Start clears it.
	/// </summary>
	public bool isCompleted;
	
	
	public TMPro.TextMeshPro goalText;
	public GameObject checkParticle;
	public GameObject checkObject;
	public GameObject flowerEffectSlot;
	// Use this for initialization
	void Start () {
		isCompleted = false;
		if( checkParticle != null ) {
			checkParticle.SetActive( false );
		}
		if( checkObject != null ) {
			checkObject.SetActive( false );
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	public void SetGoalValue( int value ) {
		goalValue = value;
		// The four coloured flower goals show progress as current/goal, e.g. 3/10; every other
		// type shows only the goal value.
		if( goalType == GoalType.red_flower_goal ||
			goalType == GoalType.white_flower_goal||
			goalType == GoalType.pink_flower_goal||
			goalType == GoalType.yellow_flower_goal ) {
			if( goalText != null ) {
				goalText.text = currentValue.ToString() + "/" + goalValue.ToString();
			}
		}
		else {
			if( goalText != null ) {
				goalText.text = goalValue.ToString();
			}
		}
	}
	
	public void UpdateCurrentValue( int value ) {
		currentValue = value;
		if( goalType == GoalType.red_flower_goal ||
			goalType == GoalType.white_flower_goal||
			goalType == GoalType.pink_flower_goal||
			goalType == GoalType.yellow_flower_goal ) {
			if( goalText != null ) {
				goalText.text = currentValue.ToString() + "/" + goalValue.ToString();
			}
		}
		else {
			if( goalText != null ) {
				goalText.text = goalValue.ToString();
			}
		}
		
		// A goal of zero or less never completes, even when currentValue is zero or more.
		if( currentValue >= goalValue && goalValue > 0 && isCompleted == false)
        {
            StartCoroutine(CompleteEffect());
            isCompleted = true;
		}
	}

    /// <summary>
    /// The check particle plays first and the check mark appears one second later.
    /// </summary>
    IEnumerator CompleteEffect()
    {
        if (checkParticle != null)
        {
            checkParticle.SetActive(true);
        }

        yield return new WaitForSeconds(1f);

        checkObject.SetActive(true);
        yield return null;
    }
}
