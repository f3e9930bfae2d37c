/*
 * One level button on the map: it holds its level number, lock state and star count and redraws
 * the number text, stars, lock icon and collider from them. Both UpdateLevel and the state changes
 * like OpenLevel or ActiveLevelItem go through UpdateItem, so the visuals always match the stored
 * fields.
 */
using UnityEngine;
using System.Collections;

public class LevelSelectItem : MonoBehaviour {

	public enum LevelType {
		general,
		bonus,
	};
	
	public LevelType levelType;
	public SpriteRenderer level_icon;
	public GameObject lockObject;
	public TMPro.TextMeshPro levelNumberText;
	public GameObject[] starObjects;
	
	public GameObject user_photo_frame;
	public GameObject maxParticleObject;
	public GameObject levelUpParticleParent;

	public int level = 1;
	public bool isLocked = true;
	public int starCount = 0;
	
	private BoxCollider2D collider;
	private Animator anim;
	
	public bool isMaxLevel = false;
	
	public LevelSelectItem ()
	{
		
	}
	
	// Use this for initialization awake
	void Awake () {
		// Components are cached in Awake so UpdateLevel works even when called right after
		// Instantiate, before Start.
		collider = GetComponent< BoxCollider2D >();
		anim = GetComponent< Animator >();
		levelUpParticleParent.SetActive( true );
		maxParticleObject.SetActive( false );
	}
	
	// Use this for after
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public void UpdateItem()
	{
		// The lock step runs last so that a locked item clears the stars drawn just before it.
		UpdateLevelObject( level );
		UpdateStarObject( starCount );		
		UpdateLockStatus( isLocked );
	}
	
	public void UpdateLevel( LevelType levelType, int level, bool isLocked, int star )
	{
		this.levelType = levelType;
		this.level = level;
		this.isLocked = isLocked;
		this.starCount = star;
		UpdateItem();
	}
	
	public void UpdateLevelObject( int level )
	{
		if( levelType == LevelType.general )
		{
			levelNumberText.text = level.ToString();
			// Only general levels show the max-level particle; bonus items always read Bonus.
			if( isMaxLevel )
			{
				maxParticleObject.SetActive( true );
			}
			else
			{
				maxParticleObject.SetActive( false );
			}
		}
		else
		{
			levelNumberText.text = "Bonus";
		}
	}
	public void UpdateStarObject( int star )
	{
		// starObjects needs at least three entries, and star must be 0 to 3 to stay in range.
		for(int i=0;i<3;i++)
		{
			starObjects[ i ].SetActive( false );
		}
		// Bonus items never show stars.
		if( levelType == LevelType.general )
		{
			for(int i=0;i<star;i++)
			{
				starObjects[ i ].SetActive( true );
			}
		}
	}
	
	public void UpdateLockStatus( bool isLocked )
	{
		if( isLocked )
		{
            lockObject.SetActive(true);
            UpdateStarObject(0);
            // A disabled collider means a locked item receives no touches.
            collider.enabled = false;
		}
		else
		{
			collider.enabled = true;
			lockObject.SetActive( false );
		}
	}
	public void OnTouchDown() {
		level_icon.color = new Color( 0.21176471f, 0.4117647f, 0.09803922f);
	}
	
	public void OnTouchUp() {
		level_icon.color = new Color( 1,1,1);
	}

	public void ClickLevelItem()
	{
		// Locked items ignore clicks, so no click animation plays.
		if( !isLocked )
		{
			StartCoroutine( ClickEffect() );
		}
	}

	private IEnumerator ClickEffect()
	{
		anim.SetBool("clicked", true );
		
		// The clicked flag stays on for 0.1 seconds.
		yield return new WaitForSeconds( 0.1f );
		
		anim.SetBool("clicked", false );
		
		yield return null;
	}
	
	public void ActiveLevelItem() {
		// Only an unlocked item can be marked as the current max level.
		if( !isLocked )
		{
			isMaxLevel = true;
			UpdateItem();
		}
	}

	public void DeactiveLevelItem() {
		isMaxLevel = false;
		UpdateItem();
	}
	
	public void OpenLevel()
	{	
		isLocked = false;
		UpdateItem();
		// The level-up particle is spawned under levelUpParticleParent, which Awake activates.
		GameObject effect = (GameObject)Instantiate( Resources.Load( "Prefabs/Particles/LevelUpParticlePrefab" ), Vector3.zero, Quaternion.identity);
		effect.transform.parent = levelUpParticleParent.transform;
		effect.transform.localPosition = Vector3.zero;
		effect.transform.localScale = Vector3.one;
		effect.transform.localRotation = Quaternion.identity;
	}
	
	public void LockLevel()
	{
	}
}
