/*
 * Asks the player to continue a finished game for a diamond price: extra moves, extra time, or
 * random flower removal. ShowDialog sets RESULT to Waiting, blocks level selection, shows a bottom
 * banner ad, and fills the price and message for the chosen type. The two buttons start a close
 * coroutine. After one second it hides the dialog, releases the lock, sets RESULT to Ok or Cancel
 * and hides the ad. RESULT is the only way the player's choice leaves this class.
 */
using UnityEngine;
using System.Collections;

public class MoreMoveDialog : MonoBehaviour 
{
	public enum MoreMoveDlgType
	{
		ask_more_extra_move,
		ask_more_extra_time,
		ask_more_remove_flower,
	}

	public enum DialogResult
	{
		Waiting = 0,
		Cancel,
		Ok
	}

	public UILabel	MessageLabel			=	null;
	public UILabel	MoreMovePriceLabel		=	null;
	public Animator anim					=	null;
	public UIButton playOnButton			=	null;

	/// <summary>
	/// This stays Waiting while the dialog is open and becomes Ok or Cancel only after the close
	/// wait has finished.
	/// </summary>
	public DialogResult		RESULT			{	set;	get;	}
	
	public static readonly string	EXTRA_MOVE_TEXT				=	"You can continue to play game with extra move.";
	public static readonly string	EXTRA_TIME_TEXT				=	"You can continue to play game with extra time.";
	public static readonly string	RAND_REMOVE_TEXT			=	"You can continue to play game by removing flowers randomly.";
	
	private MoreMoveDlgType			dialogType					=	MoreMoveDlgType.ask_more_extra_move;
	
	void Start () 
	{
	}
	
	void Update () 
	{
	}

	public	void					PlayOnButton				(	)
	{
		StartCoroutine	(	HideDialogCoroutine	(	DialogResult.Ok	)	);
	}
	
	public	void					EndGame						(	)
	{
		StartCoroutine	(	HideDialogCoroutine	(	DialogResult.Cancel	)	);
	}

	public	void					ShowDialog					(	MoreMoveDlgType dlg_type	)
	{
		RESULT						=	DialogResult.Waiting;

		// Only HideDialogCoroutine releases this lock, so the dialog has to be closed through
		// PlayOnButton or EndGame.
		Singleton<GameManager>.Instance.isDisableLevelSelect	=	true;

		Singleton<AdManager>.Instance.ShowBannerAds				(	AdManager.BannerPosition.BOTTOM	);
		
		dialogType					=	dlg_type;
		int		item_price			=	0;
		if( dlg_type == MoreMoveDlgType.ask_more_extra_move )
		{
			item_price				=	GameSetting.GetItemPriceForDiamond( GameItem.ItemType.more_move );
			
			// The price label is still filled when the item cannot be bought; only the play-on
			// button is disabled.
			if( GameSetting.CanPurchaseItemUsingDiamond( GameItem.ItemType.more_move ) == false )
			{
				playOnButton.isEnabled	=	false;
			}
			else
			{
				playOnButton.isEnabled	=	true;
			}
			
			MoreMovePriceLabel.text	=	item_price.ToString ();
			MessageLabel.text		=	EXTRA_MOVE_TEXT;
		}
		else if( dlg_type == MoreMoveDlgType.ask_more_extra_time )
		{
			item_price				=	GameSetting.GetItemPriceForDiamond( GameItem.ItemType.more_time );
						
			if( GameSetting.CanPurchaseItemUsingDiamond( GameItem.ItemType.more_time ) == false )
			{
				playOnButton.isEnabled	=	false;
			}
			else
			{
				playOnButton.isEnabled	=	true;
			}
			
			MoreMovePriceLabel.text	=	item_price.ToString ();
			MessageLabel.text		=	EXTRA_TIME_TEXT;
		}
		else if( dlg_type == MoreMoveDlgType.ask_more_remove_flower )
		{
			// The flower-removal offer is priced as the more_flower_after_end item.
			item_price				=	GameSetting.GetItemPriceForDiamond( GameItem.ItemType.more_flower_after_end );
						
			if( GameSetting.CanPurchaseItemUsingDiamond( GameItem.ItemType.more_flower_after_end ) == false )
			{
				playOnButton.isEnabled	=	false;
			}
			else
			{
				playOnButton.isEnabled	=	true;
			}
			
			MoreMovePriceLabel.text	=	item_price.ToString ();
			MessageLabel.text		=	RAND_REMOVE_TEXT;
		}

		gameObject.SetActive( true );
	}
	
	/// <summary>
	/// SetActive(false) stops this coroutine from resuming, but there is no later yield, so the
	/// lines after it still run in the same step. RESULT changes only once the dialog is already
	/// hidden.
	/// </summary>
	IEnumerator		HideDialogCoroutine		(	DialogResult result	)
	{
		
		anim.SetTrigger ("CloseTrigger");
		
		yield return new WaitForSeconds(1.0f);

		gameObject.SetActive( false );

		Singleton<GameManager>.Instance.isDisableLevelSelect	=	false;

		RESULT				=	result;

		Singleton<AdManager>.Instance.HideBannerAds				(	);
	}
}
