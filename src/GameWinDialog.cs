/*
 * Shows the end-of-level win screen and reports the player's choice through RESULT, which stays
 * Wait until a button handler sets Continue, Replay or Exit and hides the dialog. ShowDialog
 * blocks level selection, sets up the share controls and the best friend's photo, then starts a
 * coroutine that fills in the labels and plays the star reveal. isLoading is set on show and
 * cleared when that coroutine ends or on hide, so a show request made while it is set does nothing
 * but reset RESULT to Wait. SetFriendInfo keeps at most one friend subscribed to photo updates.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameWinDialog : MonoBehaviour {
	
	/// <summary>
	/// Read by callers to learn the choice; ShowDialog resets it to Wait, and only OnContinueGame,
	/// OnReplayGame and OnExitGame change it.
	/// </summary>
	public DialogResultType RESULT = DialogResultType.Wait;
	public GameObject shineParticleObject;
	public GameObject[] activeStars;
	public UILabel levelText;
	public UILabel scoreText;
	public UIButton facebookShareButton;
	
	public UILabel bestscoreText;
	public UILabel earnedCoinText;
	public GameObject facebookSharePanel;
	public GameObject[] particles;
	
	public UITexture photoTex;
	bool isLoading = false;
	
	public enum DialogResultType
	{
		Wait,
		Replay,
		Continue,
		Exit,
	};
	
	/// <summary>
	/// The friend whose PhotTextureUpdated event is currently hooked to UserPhotoUpdated, kept so
	/// the hook can be removed when another friend replaces it.
	/// </summary>
	FriendInfo bestFriend;

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void ShowDialog(int level, int score, int best_score, int best_combo, int coin, int stars, FriendInfo bestFriendInfo, bool isLevelUp)
	{
		// A show request during the star reveal is dropped, so the labels and animation already
		// running are left as they are.
		if( isLoading )
		{
			RESULT = DialogResultType.Wait;
			return;
		}
		
		this.gameObject.SetActive( true );
		isLoading = true;

		
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		RESULT = DialogResultType.Wait;
		
		Debug.Log( "best score is" + best_score.ToString() + ", score = " + score.ToString() + ", " + GameSetting.friendInfoList.Count.ToString());
		
		// Fires only on a level-up to a multiple of five: levels 5, 10, 15 pass, while level 7 or
		// a replay of level 10 without isLevelUp do not.
		if( isLevelUp && level%5 == 0 && level >= 5 )
		{
			UniRate.Instance.LogEvent( true );
		}
		
		facebookSharePanel.gameObject.SetActive( true );
		if( Singleton<FacebookManager>.Instance.IsLoggedIn() )
		{
			facebookShareButton.gameObject.SetActive( true );
		}
		else
		{
			facebookShareButton.gameObject.SetActive( false );
		}
		// Runs before the coroutine starts, so the photo is in place while the labels are still
		// being filled in.
		SetFriendInfo( bestFriendInfo );
		
		StartCoroutine( ShowDialogCoroutine( level, score, best_score, best_combo, coin, stars ) );
	}
	
	private void UserPhotoUpdated(Texture userPhotoTexture)
	{
        // Anything that is not a Texture2D, including null, falls back to the default photo loaded
        // from Resources.
        Texture2D texture = userPhotoTexture as Texture2D;		
        if (texture == null)
        {
            photoTex.mainTexture = Resources.Load("Images/LevelPack/UserPhoto") as Texture2D;
        }
        else
        {
            photoTex.mainTexture = texture;
        }
	}
	
	public void SetFriendInfo( FriendInfo friendInfo )
	{
		// Unhooking the old friend first stops a late photo update from that friend overwriting
		// the new friend's picture.
		if( bestFriend != null )
			bestFriend.PhotTextureUpdated -= UserPhotoUpdated;
		bestFriend = friendInfo;
		
		if( Singleton<FacebookManager>.Instance.IsLoggedIn() == false )
		{
			photoTex.gameObject.SetActive( false );
		}
		else
		{
			photoTex.gameObject.SetActive( true );
		}
		
		if( friendInfo == null )
			return;
		
        if (friendInfo.user_photo_texture == null)
        {
            photoTex.mainTexture = Resources.Load("Images/LevelPack/UserPhoto") as Texture2D;
        }
        else
        {
            photoTex.mainTexture = friendInfo.user_photo_texture;
        }

        // Subscribing after the initial texture is set lets a photo that arrives later replace the
        // default one.
        friendInfo.PhotTextureUpdated += UserPhotoUpdated;
	}
	
	/// <summary>
	/// Stars light up in order, half a second apart, and each one's particle effect follows it.
	/// isLoading is cleared at the end, or by HideDialog, which lets ShowDialog run again.
	/// </summary>
	private IEnumerator ShowDialogCoroutine( int level, int score, int best_score, int best_combo, int earned_coin, int stars)
	{
		SoundManager.StopAllMusic();
		SoundManager.PlaySound( (int)SoundIndex.SoundIdx.game_win_effect );
		
		levelText.text = "Level " + level.ToString();
		Util.Log( levelText.text );
		scoreText.text = score.ToString();
		
		earnedCoinText.text = earned_coin.ToString();
		bestscoreText.text = best_score.ToString();
		shineParticleObject.SetActive( false );
		// Everything starts hidden so a reopened dialog does not show the stars and particles left
		// lit from the previous win; activeStars and particles each need at least three entries.
		for(int i=0;i<3;i++)
		{
			activeStars[i].SetActive( false );
			particles[i].SetActive( false );
		}
		activeStars[0].SetActive( false );
		activeStars[1].SetActive( false );
		activeStars[2].SetActive( false );
		
        yield return new WaitForSeconds(0.5f);
		
		shineParticleObject.SetActive( true );
		
        // Only the first stars entries light up: stars of 0 shows none, and values above 3 still
        // show three.
        for(int i=0;i<3;i++)
		{
            if (i < stars)
            {
                activeStars[i].SetActive(true);

                yield return new WaitForSeconds(0.5f);

                particles[i].SetActive(true);

                yield return null;
            }
		}

		yield return new WaitForSeconds(1f);
		
		SoundManager.PlayMusic( (int)SoundIndex.MusicIdx.background_music, true );	
		
		
		isLoading = false;
	}
	
	public void HideDialog()
	{
		// Hiding stops the star animation, so it cannot clear isLoading itself.
		isLoading = false;
		this.gameObject.SetActive( false );
		for(int i=0;i<3;i++)
		{
			activeStars[i].SetActive( false );
		}
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		// Leaving the dialog also restores level selection, undoing the block set in ShowDialog.
		Singleton<AdManager>.Instance.HideBannerAds();
	}
	
	
	public void OnContinueGame()
	{
		RESULT = DialogResultType.Continue;
		HideDialog();
	}
	
	public void OnReplayGame()
	{
		RESULT = DialogResultType.Replay;
		HideDialog();
	}
	
	public void OnExitGame()
	{
		RESULT = DialogResultType.Exit;
		HideDialog();
	}

	public void ShareFacebook()
	{
		if( Singleton<FacebookManager>.Instance.IsLoggedIn() )
		{
			Singleton<FacebookManager>.Instance.FBShare();
		}
	}	
}
