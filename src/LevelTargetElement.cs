/*
 * Displays one level goal on a TextMeshPro label and shows a check mark once the goal is met. A
 * one-off particle spawns at effectSlot when the mark switches from hidden to shown.
 * UpdateTargetValue works out completion by comparing the counts, and CompleteTargetWithValue
 * takes it as a flag. Both yield one frame after firing the particle and only then activate the
 * mark.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LevelTargetElement : MonoBehaviour {

	public enum LevelTargetType
	{
		none = 0,
		red_flower_target = 1,
		pink_flower_target = 2,
		white_flower_target = 3,
		yellow_flower_target = 4,
		max_combo_target = 5,
		max_flowers_target = 6,
		max_lines_target = 7,
		remove_all_grass = 8,
		remove_all_vine = 9,
		remove_all_thistle = 10
	};

	public LevelTargetType levelTargetType = LevelTargetType.none;
	public TMPro.TextMeshPro targetValue = null;
	public GameObject completeCheck = null;
	public GameObject effectSlot = null;
    /// <summary>
    /// When set, the label shows only the goal number, and CompleteTargetWithValue always leaves
    /// the check mark hidden.
    /// </summary>
    public bool isFirstTarget = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public IEnumerator UpdateTargetValue( int goalValue, int curValue )
	{
		string final_result = "";

        // With goal 10 and current 4, this shows "10" when isFirstTarget is set and "4/10"
        // otherwise.
        if (isFirstTarget == true)
		{
			final_result = goalValue.ToString ();
		}
		else 
		{
			final_result = curValue.ToString () + "/" + goalValue.ToString();
		}

		if( targetValue != null )
		{
			targetValue.text = final_result;
		}
		
		// A goal of zero or less is never met here, whatever curValue is.
		if( curValue >= goalValue && goalValue > 0 )
		{
			if( completeCheck != null )
			{
				// Checking activeSelf first means the particle fires only on the change from unmet
				// to met, not on every refresh of an already met goal.
				if( completeCheck.activeSelf == false )
				{
					FireParticle();
					yield return null;
				}
				
				completeCheck.SetActive( true );
			}
		}
		else
		{
			if( completeCheck != null )
			{
				completeCheck.SetActive( false );
			}
		}
		
		yield return null;
	}

	public IEnumerator CompleteTargetWithValue( int goalValue, bool isCompleted )
	{
			// Forcing the flag to false means a first target ends with its check mark hidden,
			// whatever the caller passed.
			if (isFirstTarget == true)
			{
				isCompleted = false;
			}

			if( targetValue != null )
			{
				targetValue.text = goalValue.ToString();
			}

			if( isCompleted == true )
			{
				if( completeCheck != null )
				{
					if( completeCheck.activeSelf == false )
					{
						FireParticle();
						yield return null;
					}
					
					completeCheck.SetActive( true );
				}
			}
			else
			{
				if( completeCheck != null )
				{
					completeCheck.SetActive( false );
				}
			}
			
			yield return null;
	}

	void  FireParticle()
	{
		// The prefab is loaded from Resources on each call. If it is missing or effectSlot is
		// unset, nothing spawns and no error is raised.
		GameObject levelParticlePrefab = (GameObject)Resources.Load("Prefabs/Particles/complete_target_particle");
		if (levelParticlePrefab != null && effectSlot != null)
		{
			GameObject particle = (GameObject)Instantiate(levelParticlePrefab);
			particle.transform.position = effectSlot.transform.position;
			// The particle is instantiated without a parent, so its position is in world space and
			// its scale is set explicitly to one.
			particle.transform.localScale = Vector3.one;
			particle.transform.localRotation = Quaternion.identity;
		}
	}
}
