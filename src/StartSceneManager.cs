/*
 * Runs the start screen. Start sets screen options, initialises the Facebook and ad managers,
 * restores saved mute settings, starts the music and hooks up the login and play buttons. Each
 * frame it shows either the login or the logout button depending on Facebook state, shows the
 * loading screen while GameManager is loading data, and opens the quit dialog on Escape. Most
 * handlers do nothing while GameManager.isDisableLevelSelect is set or data is loading. Some set
 * that flag themselves while they work.
 */
using UnityEngine;

public class StartSceneManager : MonoBehaviour 
{

	public UIToggle		musicMuteButton				=	null;
	public UIToggle		soundMuteButton				=	null;
	public	UIButton	facebookLogoutButton		=	null;
	public GeneralButton facebookLoginButton		=	null;
	public GeneralButton playButton					=	null;
	public	GameObject	loginScreen					=	null;
	public	GameObject	connectFBScreen				=	null;

	public	HelpScript			helpDialog			=	null;
	public	GameObject			quitDialog			=	null;

	void Start () 
	{
		// Keeps the device screen awake and locks the display to portrait.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		Screen.orientation = ScreenOrientation.Portrait;

		// Caps the frame rate at 15, which also sets how often Update polls login state and
		// Escape.
		Application.targetFrameRate		=	15;
		Util.Log ( Application.targetFrameRate.ToString ( ) );

		Util.Log ("Enter to StartSceneManager.");

		Singleton<FacebookManager>.Instance.OnInit();

		Singleton<AdManager>.Instance.Init();

		// Starts hidden. UpdateProgressBar shows it each frame while data is loading.
		loginScreen.SetActive(false);

		Singleton<GameManager>.Instance.isDisableLevelSelect = false;

		ScreenManager.Instance.Update2DCameras (0, 0, Screen.width, Screen.height);

		UpdateSoundCheck();

		SoundManager.PlayMusic( (int)SoundIndex.MusicIdx.background_music, true);

		SetupHandler ( );
	}

	private void SetupHandler( )
	{
		// The handlers are added with +=, so a second call to SetupHandler would run each handler
		// twice per click.
		facebookLoginButton.onButtonHandler	+=	OnConnectFacebook;
		playButton.onButtonHandler			+=	OnPlay;
	}

	void Update () 
	{
		UpdateSceneInformation();

		UpdateProgressBar();

		CheckPressExitGameButton();

		// Together with UpdateSceneInformation, this keeps exactly one of the login and logout
		// buttons visible at a time.
		if( Singleton<FacebookManager>.Instance.IsLoggedIn() == true )
		{
			facebookLogoutButton.gameObject.SetActive(true);
		}
		else
		{
			facebookLogoutButton.gameObject.SetActive(false);
		}
	}

	private void		UpdateSceneInformation( )
	{
		if( Singleton<FacebookManager>.Instance.IsLoggedIn() == true )
		{
			facebookLoginButton.gameObject.SetActive(false);
		}
		else
		{
			facebookLoginButton.gameObject.SetActive(true);
		}

	}

	/// <summary>
	/// This sets loginScreen every frame from IsLoadingData. A SetActive(true) from OnPlay or
	/// OnConnectFacebook therefore lasts past the next frame only if loading has begun by then.
	/// </summary>
	private void UpdateProgressBar( )
	{
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			loginScreen.gameObject.SetActive(true);
		}
		else
		{
			loginScreen.gameObject.SetActive(false);
		}
	}

	public void	OnExitGame				(								)
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			return;
		}
		
		SoundManager.PlaySound( (int)SoundIndex.SoundIdx.click_soundeffect );

		quitDialog.SetActive( true );
	}

	public void	QuitGameButton			(								)
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			return;
		}
		
		SoundManager.PlaySound( (int)SoundIndex.SoundIdx.click_soundeffect );

		// Quitting goes through StartAppAdManager.ExitGame, not directly through Application.
		Singleton<StartAppAdManager>.Instance.ExitGame ();
	}

	public void	CloseQuitDialog			(								)
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			return;
		}
		
		SoundManager.PlaySound( (int)SoundIndex.SoundIdx.click_soundeffect );
		
		quitDialog.SetActive( false );
	}

	public void	OnHelpDialog			(								)
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			return;
		}

		SoundManager.PlaySound( (int)SoundIndex.SoundIdx.click_soundeffect );

		helpDialog.OpenHelpDialog ();
	}

	public void CheckPressExitGameButton( )
	{
		// GetKeyDown is true only on the frame the key goes down, so a held key opens the quit
		// dialog once.
		if( Input.GetKeyDown("escape") )
		{
			OnExitGame ();
		}
	}

	public void OnMuteCheck()
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}

		// While data is loading, the toggle's value is inverted back, so no mute setting changes.
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			musicMuteButton.value = !musicMuteButton.value;
			return;
		}

		// The lock is set and cleared within this one synchronous call.
		Singleton<GameManager>.Instance.isDisableLevelSelect	=	true;

		SoundManager.MuteMusic( musicMuteButton.value );
		GameSetting.MuteMusic (	musicMuteButton.value	);

		SoundManager.PlaySound	(	(int)SoundIndex.SoundIdx.click_soundeffect	);

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	false;
	}

	public void OnMuteSound()
	{		
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			soundMuteButton.value = !soundMuteButton.value;
			return;
		}

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	true;
		
		SoundManager.MuteSound(	soundMuteButton.value	);
		GameSetting.MuteSound(	soundMuteButton.value	);

		SoundManager.PlaySound	(	(int)SoundIndex.SoundIdx.click_soundeffect	);

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	false;
	}

	/// <summary>
	/// 게임을 시작하는 코드
	/// </summary>
	public void OnPlay()
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}

		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			return;
		}

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	true;

		// A visible loading screen means a start is already under way, so the click is ignored.
		// Either branch releases the lock.
		if (!loginScreen.gameObject.activeSelf)
		{
			loginScreen.gameObject.SetActive(true);
			
			SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);

			// The lock is cleared before OnPlayGame is called, so the flag is false while that
			// call runs.
			Singleton<GameManager>.Instance.isDisableLevelSelect	=	false;

			Singleton<GameManager>.Instance.OnPlayGame();
		}
		else
		{
			Singleton<GameManager>.Instance.isDisableLevelSelect	=	false;
		}
	}
	/// <summary>
	/// 페쎄북화면을 켜는 코드
	/// </summary>
	public void OnConnectFacebook()
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}
		if( Singleton<GameManager>.Instance.IsLoadingData == true)
		{
			return;
		}

		// This uses the same loading-screen guard as OnPlay but never sets the lock.
		if (!loginScreen.gameObject.activeSelf)
		{
			loginScreen.gameObject.SetActive(true);
			
			Singleton<FacebookManager>.Instance.OnConnectFacebook ();
		}
	}

	/// <summary>
	/// Unlike the other handlers, logout checks only the lock and not IsLoadingData, so it can run
	/// while data is loading.
	/// </summary>
	public void OnLogoutFacebook()
	{
		if( Singleton<GameManager>.Instance.isDisableLevelSelect == true )
		{
			return;
		}

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	true;

		if ( Singleton<FacebookManager>.Instance.IsLoggedIn() )
		{
			Singleton<FacebookManager>.Instance.LogOutFacebook();
		}

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	false;
	}

	/// <summary>
	/// 소리체크
	/// </summary>
	public void UpdateSoundCheck()
	{
		// Settings are loaded first, so both toggles and SoundManager take the loaded mute values.
		GameSetting.LoadEnvSetting ();

		musicMuteButton.value = GameSetting.isMuteMusic;
		soundMuteButton.value = GameSetting.isMuteSoundEffect;

		SoundManager.MuteMusic (	GameSetting.isMuteMusic	);
		SoundManager.MuteSound (	GameSetting.isMuteSoundEffect	);
	}
}
