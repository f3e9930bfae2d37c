/*
 * Runs the dialog shown when a bonus round ends. ShowDialog fills in the coin and diamond totals
 * and picks a happy or sad face. The player then either ends, which returns to level select with
 * an end status, or replays. GameManager.isDisableLevelSelect stays true while the dialog is open,
 * and HideDialog clears it.
 */
using UnityEngine;

public class BonusGameOverDialog : MonoBehaviour {

	// coin and diamond
	public UILabel coinLabel;
	public UILabel diamondLabel;
	public GameObject sadObject;
	public GameObject happyObject;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowDialog(int coin, int diamond)
	{
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		gameObject.SetActive(true);
		coinLabel.text = coin.ToString();
		diamondLabel.text = diamond.ToString();
		// 250 coins or more shows the happy face; for example, 249 shows the sad one.
		if (coin >= 250)
		{
			sadObject.SetActive(false);
			happyObject.SetActive(true);
		}
		else
		{
			sadObject.SetActive(true);
			happyObject.SetActive(false);
		}
	}
	
	public void HideDialog()
	{
		gameObject.SetActive(false);		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
	}
	
	public void OnEndGame()
	{
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.end_bonus_play_status;
		Singleton<GameManager>.Instance.LoadScene("StartScene", "LevelSelectScene");
	}
	
	public void OnReplayGame()
	{
		SoundManager.StopAllMusic();
		// With no hearts left, replay sends the player back to level select with a retry status
		// instead of spending a heart.
		if (GameSetting.heart <= 0)
		{
			SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
			Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.retry_bonus_play_status;
			Singleton<GameManager>.Instance.LoadScene("StartScene", "LevelSelectScene");
			return;
		}
		
		LevelManager.Instance().LoadBonusLevelData(GameSetting.curBonusPack);
		
		Singleton<GameManager>.Instance.LoseHeart();
		Application.LoadLevel("BonusPlayScene");
		
		gameObject.SetActive(false);
	}
	
}
