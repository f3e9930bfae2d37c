/*
 * In-game item button that refreshes its count, icon and availability from GameSetting every
 * frame, then polls the mouse for a press and release on its plus button. With none of the item
 * left, it shows the coin price and a dimmed icon. Releasing after pressing the plus button buys
 * one item with coins if the player can afford it. Otherwise it opens the coin purchase dialog
 * from GamePlayManager.
 */
using UnityEngine;

public class PlayItemButton : MonoBehaviour {

	public	GameItem.ItemType	item_type = GameItem.ItemType.remove_one_flower;
	public	int					item_count = 0;

	public	SpriteRenderer		backgroundImage = null;
	public	TMPro.TextMeshPro	currentCount = null;
	public	GameObject			plusButton = null;
	public	GameObject			PriceBar = null;
	public	TMPro.TextMeshPro	PriceText = null;

	/// <summary>
	/// False when the player has none of the item or the board holds fewer than 4 flowers.
	/// UpdateItem recalculates it every frame.
	/// </summary>
	public bool isEnable = true;
	/// <summary>
	/// Set by a mouse-down on this button's own plus collider and cleared on the next mouse-up. The
	/// release position is not checked.
	/// </summary>
	private	bool				isClickedItem = false;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateItem();

		OnClickPlusButton();
	}

	private	void		UpdateItem			()
	{
		item_count = GameSetting.GetItemCount	(	item_type	);
		
		// The sprite path is built from the enum name, so each ItemType needs a sprite with that
		// exact name under Resources/Images/Items. It is loaded every frame.
		backgroundImage.sprite = Resources.Load( "Images/Items/" + item_type.ToString(), typeof(Sprite) ) as Sprite;
		
		if( item_count <= 0 )
		{
			plusButton.SetActive(true);
			
			PriceBar.SetActive( true );
			PriceText.text = GameSetting.GetItemPriceForCoin( item_type ).ToString();
			
			currentCount.gameObject.SetActive(false);
			
			Material m = backgroundImage.renderer.material;	
			// Alpha 0.5 dims the icon to show the item cannot be used; 1.0 restores it.
			m.color = new Color (1.0f, 1.0f, 1.0f, 0.5f );
			backgroundImage.renderer.material = m;

			isEnable = false;
		}
		else
		{
			plusButton.SetActive( false );
	        PriceBar.SetActive( false );

			currentCount.gameObject.SetActive(true);
			currentCount.text = item_count.ToString ();
			
			Material m = backgroundImage.renderer.material;	
			// Even with items in stock, a board with fewer than 4 flowers dims the icon and turns
			// isEnable off. For example, 3 flowers means disabled.
			if( GamePlaySetting.gameBoard.GetFlowerCount() < 4 )
			{
				m.color = new Color (1.0f, 1.0f, 1.0f, 0.5f );
				backgroundImage.renderer.material = m;
				isEnable = false;
			}
			else
			{
				m.color = new Color (1.0f, 1.0f, 1.0f, 1.0f );
				backgroundImage.renderer.material = m;
				isEnable = true;
			}
		}
	}

	private	void		OnClickPlusButton	(			)
	{
		if (Input.GetMouseButtonDown (0) && isClickedItem == false) 
		{
                Vector3 inputPosition = Input.mousePosition;
                Ray ray = Camera.main.ScreenPointToRay( inputPosition );
				// RaycastAll with a zero direction returns every 2D collider under the point, so
				// the plus button is found even beneath other colliders.
				RaycastHit2D[] hits = Physics2D.RaycastAll(ray.origin, Vector2.zero);

				foreach (RaycastHit2D hit in hits) 
				{
					// Both the tag and the object must match, so another button's plus collider at
					// the same point does not trigger this one.
					if (hit.collider != null &&
					    hit.collider.tag == "PlusButton" && ( plusButton.gameObject == hit.collider.gameObject )) 
					{

						isClickedItem	=	true;

						return;
					}
				}
		} 
		else if( Input.GetMouseButtonUp(0) && isClickedItem == true )
		{
				if( GameSetting.CanPurchaseItemUsingCoin(item_type) )
				{
					Singleton<GameManager>.Instance.PurchasePlayingGameItemUsingCoin( item_type );
					
					GamePlayManager game_manager = GameObject.FindObjectOfType<GamePlayManager>();
					
					game_manager.UpdateCoinData();
				}
				else
				{
					GamePlayManager game_manager = GameObject.FindObjectOfType<GamePlayManager>();
					PurchaseDialog purchase_dialog	= game_manager.purchaseCoinDialog;
					
					if( purchase_dialog != null )
					{
						purchase_dialog.ShowDialog ();
					}
				}

				// Cleared after both the purchase and the dialog path, so the next press starts
				// fresh.
				isClickedItem	=	false;
		}
	}
}
