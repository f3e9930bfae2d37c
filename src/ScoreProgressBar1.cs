/*
 * Shows score progress toward a level's star thresholds. UpdateProgressBar with init resets the
 * bar, the text and the stars. Later calls start a coroutine that scales the bar and turns on the
 * stars earned. The bar's x scale runs from 0 to 1, and reaching the third starPositions entry
 * means a full bar.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TMPro;

public class ScoreProgressBar1 : MonoBehaviour {

	public Transform progressTrans;
	public TextMeshPro scoreValue;
	public GameObject[] starPositions;
	public GameObject[] starObjects;

	int curScoreValue = 0;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void UpdateProgressBar(LevelData levelData, int curScore, bool init)
	{
		if (levelData == null)
		{
			return;
		}

		if (init)
		{
			curScoreValue = 0;
            progressTrans.localScale = new Vector3(0, 1, 1);
			DisplayScoreValue(levelData.scoreGoal.goalValue, curScoreValue);
            // disable stars
            foreach (GameObject starObject in starObjects)
            {
				starObject.SetActive(false);
            }
		}
		else
		{
            // A score lower than the last one shown is ignored, so the bar never moves backward.
            if (curScoreValue <= curScore)
            {
                curScoreValue = curScore;
                StartCoroutine(UpdateProgressBarRoutine(levelData, curScore));
            }
		}
	}

	public void DisplayScoreValue(int goalValue, int curValue)
	{
		// A goal of 0 or less shows just the score; otherwise the text reads like "120/500".
		if (goalValue <= 0)
		{
			scoreValue.text = curValue.ToString();
		}
		else
		{
			scoreValue.text = curValue.ToString() + "/" + goalValue.ToString();
		}
	}
	
	IEnumerator UpdateProgressBarRoutine(LevelData levelData, int curScore)
	{
        int[] scores = new int[4];
        scores[0] = levelData.scoreGoal.goalValue;
        scores[1] = levelData.scoreGoal.star1Value;
        scores[2] = levelData.scoreGoal.star2Value;
        scores[3] = levelData.scoreGoal.star3Value;

		DisplayScoreValue(scores[0], curScore);

        // select scores index
        int range_index = 0;
        // Walks from star 3 down to star 1 and keeps the highest threshold reached, so range_index
        // is the count of stars earned, from 0 to 3.
        for (int i = 2; i >= 0; i--)
        {
            if (scores[i+1] <= curScore)
            {
                range_index = i+1;
                break;
            }
        }

        // calculate x position
        if (range_index >= 3)
        {
            progressTrans.localScale = new Vector3(1, 1, 1);
        }
        else
        {
            float org_score = 0;
            float next_score = 0;
            float org_x = 0;
            float next_x = 0;

            // Below star 1, the bar interpolates from 0 to the first star position; otherwise it
            // interpolates between the reached star's position and the next one.
            if (range_index <= 0)
            {
                org_score = 0;
                next_score = scores[1];
                org_x = 0;
                next_x = starPositions[0].transform.localPosition.x;
            }
            else
            {
                org_score = scores[range_index];
                next_score = scores[range_index+1];
                org_x = starPositions[range_index - 1].transform.localPosition.x;
                next_x = starPositions[range_index].transform.localPosition.x;
            }

            // For example, with stars at 1000, 2000 and 3000 and positions at x 100, 200 and 300,
            // a score of 1500 gives range_index 1, last_x 150 and an x scale of 0.5.
            float last_x = org_x + (next_x - org_x) * ((curScore - org_score) / (next_score - org_score));
            Util.Log(last_x.ToString());
            progressTrans.localScale = new Vector3(last_x / starPositions[2].transform.localPosition.x, 1, 1);
        }

        // display star
        for (int i=0; i<3; i++)
        {
            // Each earned star not yet shown is turned on, one per frame; stars are only switched
            // off again by an init call.
            if (starObjects[i].activeSelf == false && (range_index-1) >= i)
            {
                starObjects[i].SetActive(true);
                yield return null;
            }
        }

		yield return null;
	}
}
