/*
 * Fills a UIProgressBar each frame with CurScore as a fraction of MaxScore; SetCurScore only
 * stores the score, and the next Update shows it.
 */
using UnityEngine;

public class ScoreProgressBar : MonoBehaviour {
	
	public UIProgressBar scoreProgress;
	public UISprite[] starSprites;
	public int ProgressWidth = 450;
	public int MaxScore = 10000;
	public int Star1Score = 700;
	public int Star2Score = 800;
	
	public int CurScore = 100;
	// Use this for initialization
	void Start () {
		
		DeployStars();
	}
	
	// deploy the star
	public void DeployStars()
	{
	}
	
	// Update is called once per frame
	void Update () {
		UpdateProgress();
	}
	
	public void UpdateProgress()
	{
		float progressValue = 0.0f;
		
		// Clamps at a full bar; for example, 100 of 10000 gives 0.01 and 12000 gives 1.
		if (CurScore >= MaxScore)
		{
			 progressValue = 1.0f;
		}
		else
		{
				progressValue = (float)CurScore / (float)MaxScore;
		}
		
		scoreProgress.value = progressValue;
	}
	
	public void SetCurScore(int score)
	{
		CurScore = score;
	}
}
