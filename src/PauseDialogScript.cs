/*
 * Pause dialog that shows a bottom banner ad and blocks level selection while open. It forwards
 * resume and exit to GamePlayManager, or to BonusPlayManager when no GamePlayManager instance
 * exists. The mute toggles write to both SoundManager and GameSetting. Opening the dialog reloads
 * settings, so the toggles and SoundManager start from the same values.
 */
using UnityEngine;

public class PauseDialogScript : MonoBehaviour {

	public UIToggle musicMuteButton = null;
	public UIToggle soundMuteButton = null;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void		ShowDialog			(			)
	{
		Singleton<AdManager>.Instance.ShowBannerAds( AdManager.BannerPosition.BOTTOM );

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	true;

		gameObject.SetActive (true);

		UpdateSoundCheck ();
	}

	public void		HideDialog			(			)
	{
		Singleton<AdManager>.Instance.HideBannerAds( );

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	false;

		gameObject.SetActive (false);
	}

	public void		ResumeButton_Clicked(			)
	{
		// A null GamePlayManager.Instance sends the call to BonusPlayManager instead.
		if (GamePlayManager.Instance == null) {
			BonusPlayManager.Instance.OnResumeGame ();
		} else {
			GamePlayManager.Instance.OnResumeGame();
		}

		// HideDialog runs after the manager call, so the ad and the level-select lock are cleared
		// on every resume.
		HideDialog ();
	}

	public void		ExitGame_Clicked	(			)
	{
		if (GamePlayManager.Instance == null) {
			BonusPlayManager.Instance.QuitGameButton();
		} else {
			GamePlayManager.Instance.QuitGameButton();
		}

		HideDialog ();
	}

	public void		OnMuteCheck	(	)
	{
		SoundManager.MuteMusic( musicMuteButton.value );
		GameSetting.MuteMusic (	musicMuteButton.value	);
		
		SoundManager.PlaySound	(	(int)SoundIndex.SoundIdx.click_soundeffect	);
	}
	
	public void		OnMuteSound	(	)
	{
		SoundManager.MuteSound(	soundMuteButton.value	);
		GameSetting.MuteSound(	soundMuteButton.value	);
		
		SoundManager.PlaySound	(	(int)SoundIndex.SoundIdx.click_soundeffect	);
	}

	public void		UpdateSoundCheck()
	{
		// Settings are loaded first, so the toggles and SoundManager are set from freshly loaded
		// values.
		GameSetting.LoadEnvSetting ();

		musicMuteButton.value = GameSetting.isMuteMusic;
		soundMuteButton.value = GameSetting.isMuteSoundEffect;

		SoundManager.MuteMusic(	GameSetting.isMuteMusic	);
		SoundManager.MuteSound(	GameSetting.isMuteSoundEffect	);
	}
}
