/*
 * Shows a friend's photo as a sprite, falling back to a bundled image when none is loaded, and
 * moves it around. LoadUserPhoto builds the sprite, places and shows or hides the object, and
 * subscribes to the friend's photo update so that a later texture replaces the sprite. OnDestroy
 * removes that subscription. MovePhoto slides the object linearly over a given time.
 */
using UnityEngine;
using System.Collections;

public class UserPhotoManager : MonoBehaviour {
	public Texture2D photo;
	public SpriteRenderer user_photo;

	private float speed = 1;

	/// <summary>
	/// Kept only so OnDestroy can unsubscribe from its update event.
	/// </summary>
	private FriendInfo LinkedFriendInfo;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnDestroy ()
	{
		if(LinkedFriendInfo != null){
			LinkedFriendInfo.PhotTextureUpdated -= UserPhotoUpdated;
		}
	}

	private void UserPhotoUpdated (Texture userPhotoTexture)
	{
		Texture2D my_texture = userPhotoTexture as Texture2D;
		
		if(my_texture == null){
			my_texture = Resources.Load("Images/LevelPack/UserPhoto") as Texture2D;
		}
		
		Rect rcImg	= new Rect(0, 0,my_texture.width, my_texture.height);   
		// Sprite.Create takes a normalized pivot, so a 128-pixel-wide texture gives an x pivot of
		// 0.25.
		Vector2 center = new Vector2((64.0f / my_texture.width) * 0.5f, (64.0f / my_texture.height) * 0.5f);
		user_photo.sprite = Sprite.Create(my_texture, rcImg, center);
	}

	public void LoadUserPhoto (Vector3 pos, FriendInfo userInfo, bool isShow = true)
	{
		Texture2D my_texture = userInfo.user_photo_texture as Texture2D;

		LinkedFriendInfo = userInfo;

		if(my_texture == null){
			my_texture = Resources.Load("Images/LevelPack/UserPhoto") as Texture2D;
		}

		Rect rcImg	= new Rect(0, 0,my_texture.width, my_texture.height);   
		Vector2 center = new Vector2((64.0f / my_texture.width) * 0.5f, (64.0f / my_texture.height) * 0.5f);
		user_photo.sprite = Sprite.Create(my_texture, rcImg, center);

		userInfo.PhotTextureUpdated += UserPhotoUpdated;

		transform.position = pos;

		if(isShow){
			this.gameObject.SetActive(true);
		}else{
			this.gameObject.SetActive(false);
		}
	}

	public void UpdateUserPos(Vector3 pos, bool isShow = true)
	{
		transform.position = pos;
		
		if(isShow){
			this.gameObject.SetActive(true);
		}else{
			this.gameObject.SetActive(false);
		}
	}

	public void MovePhoto(Vector3 toPos, float time)
	{
		StartCoroutine(MovePhotoRoutine(toPos, time));
	}
	
	private IEnumerator MovePhotoRoutine (Vector3 toPos, float time)
	{			
		Vector3 fromPos = transform.position;
		
		float length = Vector3.Distance(fromPos, toPos);
		float startTime;
		
		startTime = Time.time;
		// Speed times elapsed time, divided by length, equals elapsed over time: with length 4 and
		// time 2, the photo is halfway after one second.
		speed = length / time;
		
		// A move of no length or no time goes straight to toPos, as its speed would be undefined.
		while (length > 0 && (Time.time - startTime) < time) {
			float distCovered = (Time.time - startTime) * speed ;
			float fracJourney = distCovered / length;
			transform.position = Vector3.Lerp (fromPos, toPos, fracJourney);
			
			yield return null;
		}
		
		// Snaps to the exact target and shows the object, as the loop ends before the fraction
		// reaches 1.
		UpdateUserPos(toPos, true);
		yield return null;
	}
}
