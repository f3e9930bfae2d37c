/*
 * Builds and refreshes one pack of level buttons on the level map. LoadLevelPack creates a button
 * for each level slot plus one bonus button, then UpdateLevelPack decides from maxLevel whether
 * the pack and its bonus level are open. A locked pack stays covered by the cloud mask; an open
 * pack hides it and unlocks levels up to maxLevel, showing earned stars. OpeningLevelPack plays
 * the cloud-opening animation and then opens the pack with its first level as the new maxLevel.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class LevelPack : MonoBehaviour {
	
	public static readonly string opended_param = "isOpened";
	public static readonly string opening_param = "isOpening";
	
	public bool isOpenedPack = false;
	public bool isOpenedBonusLevel = false;
	public int levelPackNumber = 1;
	public Animator cloudMaskAnimator;
	/// <summary>
	/// Level buttons keyed by the level number parsed from each slot's name, rebuilt by
	/// CreateLevelElements.
	/// </summary>
	public Dictionary< int, LevelSelectItem > levels = new Dictionary< int, LevelSelectItem >();
	public GameObject LevelParentSlot;
	public GameObject BonusLevelParentSlot;
	
	public LevelSelectItem bonusLevel;
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void LoadLevelPack( int pack_num, int maxLevel )
	{
		levelPackNumber = pack_num;
		CreateLevelElements();
		CreateBonusLevelElement();
		UpdateLevelPack( maxLevel );
	}
	public void UpdateLevelPack( int maxLevel )
	{
		// Number of the highest pack reached. With a pack size of 20, maxLevel 20 gives 19/20+1 =
		// 1 and maxLevel 21 gives 20/20+1 = 2.
		int unlockedPack = ( (maxLevel - 1)/ GameSetting.MAX_LEVELS_IN_PACKAGE ) + 1;
		
		if( unlockedPack >= levelPackNumber )
		{
			// The bonus level opens only after the pack's last level is completed: for pack 2 with
			// size 20, that is level 40.
			if( GameSetting.IsCompleted( levelPackNumber * GameSetting.MAX_LEVELS_IN_PACKAGE ) )
			{
				isOpenedBonusLevel = true;
			}
			else
			{
				isOpenedBonusLevel = false;
			}
		}
		else
		{
			isOpenedBonusLevel = false;
		}
		
		// A pack opens once maxLevel is past every level of the earlier packs: with size 20, pack
		// 2 needs maxLevel 21 or more.
		if( maxLevel > GameSetting.MAX_LEVELS_IN_PACKAGE * (levelPackNumber-1) )
		{
			isOpenedPack = true;
		}
		else
		{
			isOpenedPack = false;
		}
		
		if( isOpenedPack == false )
		{
			LockLevelPack();
		}
		else
		{	
			if( isOpenedBonusLevel == false )
			{
				LockBonusLevel();
			}
			else
			{
				OpenBonusLevel();
			}
			// The bonus button is set before the normal levels.
			OpenLevelPack( maxLevel );
		}
	}
	public void CreateLevelElements()
	{
	
		int level_number;
		levels.Clear();
		// Each child of LevelParentSlot is one level slot; its existing button is destroyed and a
		// new one is created from the LevelElem prefab.
		for(int i = 0 ; i < LevelParentSlot.transform.childCount ; i++ )
		{
			Transform level_parent_slot = LevelParentSlot.transform.GetChild( i );
			
			if( level_parent_slot == null )
				continue;
			
			if( level_parent_slot.childCount > 0 )
			{
				Destroy( level_parent_slot.GetChild( 0 ).gameObject );
			}
			
			// The slot name minus its first five characters must be an integer; int.Parse throws
			// otherwise, and a parsed 0 is logged but still used.
			string str = level_parent_slot.gameObject.name.Substring(5);
			level_number = int.Parse(str);
			
			if( level_number == 0 )
			{
				Util.LogError("Level Number parsing error.");
			}
			
			GameObject levelElemPref = (GameObject) Resources.Load( "Prefabs/LevelPack/LevelElem", typeof( GameObject ));
			
			GameObject levelElem = (GameObject)Instantiate( levelElemPref, Vector3.zero, Quaternion.identity );
			
			levelElem.transform.parent = level_parent_slot;
			
			levelElem.transform.localPosition = Vector3.zero;
			
			levelElem.transform.localScale = Vector3.one;
			
			levelElem.transform.localRotation = Quaternion.identity;
			
			levelElem.name = "LevelElem_" + level_number.ToString();
			
			LevelSelectItem levelSelect = levelElem.GetComponent< LevelSelectItem >();
			// New buttons start locked with no stars; UpdateLevelPack unlocks them afterwards.
			levelSelect.UpdateLevel( LevelSelectItem.LevelType.general, level_number, true, 0 );
			// Dictionary.Add throws if two slots parse to the same level number.
			levels.Add( level_number, levelSelect );
		}
	}
	public void CreateBonusLevelElement()
	{
		if( BonusLevelParentSlot.transform.childCount > 0 )
		{
			Destroy( BonusLevelParentSlot.transform.GetChild( 0 ).gameObject );
		}
					
		GameObject levelElemPref = (GameObject) Resources.Load( "Prefabs/LevelPack/LevelElem", typeof( GameObject ));
		
		GameObject levelElem = (GameObject)Instantiate( levelElemPref, Vector3.zero, Quaternion.identity );
		
		levelElem.transform.parent = BonusLevelParentSlot.transform;
		
		levelElem.transform.localPosition = Vector3.zero;
		
		levelElem.transform.localScale = Vector3.one;
		
		levelElem.transform.localRotation = Quaternion.identity;
		
		levelElem.name = "LevelElem_Bonus" ;
		
		LevelSelectItem levelSelect = levelElem.GetComponent< LevelSelectItem >();
		// The bonus button stores the pack number in place of a level number.
		levelSelect.UpdateLevel( LevelSelectItem.LevelType.bonus, levelPackNumber, true, 0 );
		bonusLevel = levelSelect;
	}
	
	public void OpenLevelPack( int maxLevel )
	{
		cloudMaskAnimator.gameObject.SetActive( false );
		cloudMaskAnimator.SetBool( opended_param, true );
		cloudMaskAnimator.SetBool( opening_param, false );
		
		foreach(KeyValuePair<int, LevelSelectItem> entry in levels )
		{
			LevelSelectItem item = entry.Value;
			if( item != null )
			{
				item.gameObject.SetActive( true );
				// Levels up to maxLevel are unlocked with their saved stars; later levels in the
				// pack stay locked.
				if( item.level <= maxLevel )
				{
					item.UpdateLevel( LevelSelectItem.LevelType.general, item.level, false, GameSetting.GetLevelPlayStar( item.level ) );
				}
				else
				{
					item.UpdateLevel( LevelSelectItem.LevelType.general, item.level, true, 0 );
				}
			}
		}
	}
	
	public IEnumerator OpeningLevelPack(  )
	{
		cloudMaskAnimator.gameObject.SetActive( true );
		cloudMaskAnimator.SetBool( opended_param, false );
		cloudMaskAnimator.SetBool( opening_param, true );
		
		// opended_param is set only after a short wait, after opening_param has been turned on.
		yield return new WaitForSeconds(0.1f);
		
		cloudMaskAnimator.SetBool( opended_param, true );
		
		foreach( KeyValuePair< int, LevelSelectItem > entry in levels )
		{
			LevelSelectItem item = entry.Value;
			if( item != null )
			{
				item.gameObject.SetActive( true );
				// All levels are shown locked while the clouds clear.
				item.UpdateLevel( LevelSelectItem.LevelType.general, item.level, true, 0 );
			}
		}
		
		yield return new WaitForSeconds(1.0f);
		
		// Overwrites the global maxLevel with this pack's first level, e.g. pack 3 with size 20
		// gives 41, so only that level is unlocked.
		GameSetting.maxLevel = GameSetting.MAX_LEVELS_IN_PACKAGE * (levelPackNumber-1) + 1;
		OpenLevelPack( GameSetting.maxLevel );
	}
	
	public void LockLevelPack( )
	{
		// The buttons stay active under the cloud mask; their lock state is left unchanged.
		cloudMaskAnimator.gameObject.SetActive( true );
		cloudMaskAnimator.SetBool( opended_param, false );
		cloudMaskAnimator.SetBool( opening_param, false );
		foreach( KeyValuePair< int, LevelSelectItem > entry in levels )
		{
			LevelSelectItem item = entry.Value;
			if( item != null )
			{
				item.gameObject.SetActive( true );
			}
		}
		
		if( bonusLevel != null )
		{
			bonusLevel.gameObject.SetActive( true );
		}
	}
	public void LockBonusLevel()
	{
		if( bonusLevel != null )
		{
			bonusLevel.gameObject.SetActive( true );
			bonusLevel.UpdateLevel( LevelSelectItem.LevelType.bonus, levelPackNumber, true, 0 );
		}
	}
	public void OpenBonusLevel()
	{
		if( bonusLevel != null )
		{
			bonusLevel.gameObject.SetActive( true );
			bonusLevel.UpdateLevel( LevelSelectItem.LevelType.bonus, levelPackNumber, false, 0 );
		}
	}
}
