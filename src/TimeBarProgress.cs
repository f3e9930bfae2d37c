/*
 * Every frame, scales a bar in x by the share of the bonus time already used and prints the
 * remaining time, divided by 1000, through LevelManager's formatter. Passing init true shows an
 * empty bar and the full time instead.
 */
using UnityEngine;
using TMPro;

public class TimeBarProgress : MonoBehaviour {

	public Transform progressTrans;
	public TextMeshPro timeValue;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		UpdateProgressBar(false);
	}

	public void UpdateProgressBar (bool init)
	{
		if(init){
			progressTrans.localScale = new Vector3(0.0f, 1, 1);
			timeValue.text = LevelManager.Instance().TimeLimitToString(GamePlaySetting.bonus_play_time/1000);
		}else{
			float timeValueUsed = GamePlaySetting.bonus_play_time - GamePlaySetting.play_time_remind;
			
			// Clamped to 0..1, e.g. 60000 total and 15000 left gives 0.75.
			float progressValue = timeValueUsed / GamePlaySetting.bonus_play_time;
			
			if(progressValue >= 1.0f){
				progressValue = 1.0f;
			}else if(progressValue <= 0.0f){
				progressValue = 0.0f;
			}
			
			progressTrans.localScale = new Vector3(progressValue, 1, 1);
			timeValue.text = LevelManager.Instance().TimeLimitToString(GamePlaySetting.play_time_remind/1000);
		}
	}
}
