/*
 * Controls a level pack door: its animation runs only once the player has reached the pack, and
 * touching it tints the sprite.
 */
using UnityEngine;

public class LevelDoor : MonoBehaviour {

	public int LevelPackNumber;
	
	private SpriteRenderer sprite_renderer;
	
	private Animator anim;
	
	public LevelDoor ()
	{
		
	}
		
	// Use this for initialization
	void Start () {
		anim = GetComponent<Animator>();
	}
	
	void Update()
	{
		// The animation runs once maxLevel reaches the last level of the previous pack; pack 1
		// gives 0 and always passes.
		if( ( LevelPackNumber - 1 ) * GameSetting.MAX_LEVELS_IN_PACKAGE <= GameSetting.maxLevel )
		{
			if( anim != null )
			{
				anim.enabled = true;
			}
		}
		else
		{
			if( anim != null )
			{
				anim.enabled = false;
			}
		}
	}
	
	public void OnTouchDown()
	{
		// The SpriteRenderer is fetched on first touch and cached for later touches.
		if( sprite_renderer == null )
		{
			sprite_renderer = gameObject.GetComponent<SpriteRenderer>();
		}
		sprite_renderer.color = new Color( 0.21176471f, 0.4117647f, 0.09803922f);
	}
	
	public void OnTouchUp()
	{
		if( sprite_renderer == null )
		{
			sprite_renderer = gameObject.GetComponent<SpriteRenderer>();
		}
		
		sprite_renderer.color = new Color( 1,1,1);
	}
}
