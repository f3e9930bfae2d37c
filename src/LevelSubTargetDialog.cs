/*
 * Shows a four-second popup listing the obstacles the current level requires clearing: grasses,
 * thistles and vines. SetSubTargets reads the level's flags, picks an icon group sized to the
 * number of required items, fills its icons in order and builds the matching description, then the
 * coroutine hides the popup.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class LevelSubTargetDialog : MonoBehaviour {

	public List< GameObject > Targets_Icons;
	public List< Sprite > icon_images;
	/// <summary>
	/// Indexed by the same 0, 1, 2 codes as icon_images and the flags: grass, thistle, vine.
	/// </summary>
	string[ ] target_item_names = { "grasses", "thistles", "vines" };
	public TMPro.TextMeshPro description;
	
	// Use this for initialization
	void Start () {
	
	}

	public IEnumerator ShowDialogCoroutine()
	{
		SetSubTargets( LevelManager.instance.levelData.IsRemoveAllGrass, LevelManager.instance.levelData.IsRemoveAllthistle, LevelManager.instance.levelData.IsRemoveAllVine );
		
		// The dialog hides itself after four seconds.
		this.gameObject.SetActive( true );
		
		yield return new WaitForSeconds( 4f );
		
        this.gameObject.SetActive(false);
	}
	// Update is called once per frame
	void Update () {
	}

	public void ShowDialog()
	{
		// A coroutine starts only on an active object, and the dialog hides itself after each show.
		this.gameObject.SetActive( true );
		StartCoroutine( ShowDialogCoroutine() );
	}
	
	void SetSubTargets( bool IsRemoveAllGrass, bool IsRemoveAllthistle, bool IsRemoveAllVine )
	{
		foreach( GameObject iconGroup in Targets_Icons )
		{
			iconGroup.gameObject.SetActive( false );
		}
		// Nothing is filled in unless both icon_images and Targets_Icons hold exactly three
		// entries; the groups are then all left hidden.
		if( icon_images != null && icon_images.Count == 3 && Targets_Icons != null && Targets_Icons.Count == 3 )
		{
			List< int > removeItems = new List< int >();
			if( IsRemoveAllGrass == true )
			{
				removeItems.Add( 0 );
			}
			if( IsRemoveAllthistle == true )
			{
				removeItems.Add( 1 );
			}
			if( IsRemoveAllVine == true )
			{
				removeItems.Add( 2 );
			}
			if( removeItems.Count > 0 )
			{

				string descStr = "Please remove all ";
				for( int i = 0 ; i < removeItems.Count ; i++ )
				{
					// The group is chosen by how many items are required: one item uses
					// Targets_Icons[0], three use Targets_Icons[2]. Inside it, TargetIcon_1,
					// TargetIcon_2 and so on take the items' sprites in order.
					GameObject icons_obj = Targets_Icons[ removeItems.Count-1 ];
					if( icons_obj != null && icon_images[ removeItems[ i ] ] != null )
					{
						Transform child = icons_obj.transform.Find(("TargetIcon_"+(i+1).ToString()));
						child.gameObject.GetComponent< SpriteRenderer >().sprite = icon_images[ removeItems[ i ] ];
					}
					// Grass and vine give removeItems [0, 2], group Targets_Icons[1], and the text
					// Please remove all grasses , vines.
					descStr += target_item_names[ removeItems[ i ] ];
					if( removeItems.Count - 1 != i )
					{
						descStr += " , ";
					}
				}
				
				// With no required items, all groups stay hidden and the description keeps its
				// previous text.
				GameObject main_Icon = Targets_Icons[ removeItems.Count-1 ];
				if( main_Icon != null ) {
					main_Icon.SetActive( true );
				}
				descStr += ".";
				
				if( description != null ) {
					description.text = descStr;
				}
			}
		}
	}
}
