/*
 * Runs the level-select map: it scrolls the main orthographic camera up and down a column of level
 * packs, turns taps into level, bonus-level or locked-pack choices, and opens the play, purchase
 * and social dialogs. Start wires the button handlers, places the camera, starts the music and
 * launches LoadLevelData, which branches on GameManager.level_select_status to load the packs and
 * player photos, then runs a follow-up animation or opens a dialog. Update polls touch input each
 * frame and then applies any leftover fling speed. GameManager.isDisableLevelSelect is the shared
 * gate: while it is set, map input is ignored, and the dialog, purchase and scene paths set and
 * clear it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelSelectManager : MonoBehaviour
{
	/// <summary>
	/// Set to loading when LoadLevelData begins and to level_select once the map can be used,
	/// either at once or at the end of LevelUpProgress or OpenPackProgress.
	/// </summary>
	public enum Status { loading, level_select };
	private Status status;
	
	/// <summary>
	/// Indexed by pack number minus one, both by GetLevelPack and by GetLevelItem; LoadLevelPacks
	/// and UpdateLevelData call into every slot, so each slot must hold a pack.
	/// </summary>
	public LevelPack[] levelPacks = new LevelPack[5];
	/// <summary>
	/// Parent of every photo object; LoadLevelDataOfFriends destroys all its children before
	/// creating new ones.
	/// </summary>
	public GameObject parentPhotoObjects;
	/// <summary>
	/// The player's own photo, which LevelUpProgress and OpenPackProgress move; it is null when
	/// LoadPlayerPhoto found no level item for the player's level.
	/// </summary>
	private UserPhotoManager myPhotoManager;
	
	private List<UserPhotoManager> photoList = new List<UserPhotoManager>();

	// LevelSelect dialog
	public GeneralButton playButton,
			closePlayDialogButton,
			buyPackageButton,
			luckyBoxButton;
	// Camera
	public Transform topRange;
	public Transform bottomRange;
	// Level select dialog
	public PlayLevelDialog levelSelectDialog;
	// Buy heart dialog
	public BuyHeartDialog buyHeartDialog;
	// Buy coin dialog
	public PurchaseDialog purchaseCoinDialog;
	// Buy diamond dialog
	public PurchaseDialog purchaseDiamondDialog;
	// Buy Package Dialog
	public BuyPackageDialog buyPackageDialog;
	// Ask Heart Dialog
	public AskHeartDialog askHeartDialog;
	// Inbox Dialog
	public InboxDialog inboxDialog;
	// Login progress
	public GameObject loginProgress;
	// Heart notification button
	public UIButton heartNotificationButton;
	// Invite friend button
	public GameObject inviteFriendButton;
	
	private float scrollDiff = 0.1f;
	/// <summary>
	/// Pointer position from the previous frame of a drag; each scroll step uses the difference
	/// from it and then overwrites it.
	/// </summary>
	private Vector3 oldPos = Vector3.zero;
	private Vector3 currentPos = Vector3.zero;
	private Vector3 touchedPos = Vector3.zero;
	/// <summary>
	/// Fling speed in screen pixels, set on release to 0.1 times the last frame's vertical movement
	/// and reduced by 0.4 each frame in UpdateScrolling.
	/// </summary>
	private float scrollvelocity = 0.0f;
	private bool isScrollWithVelocity = false;
	
	// Selected level item
	private LevelSelectItem selectedItem = null;
	private LevelDoor selectedDoor = null;
	
	/// <summary>
	/// True when the current press drags the map rather than pressing a door or level item; once
	/// set during a press it stays set until release.
	/// </summary>
	private bool isScrolling = false;
	private bool isTouched = false;
	
	private static int instances;
	
	private static LevelSelectManager myInstance = null;
	/// <summary>
	/// Looks the manager up once with FindObjectOfType and caches it; if none is in the scene it
	/// returns null and searches again on the next call.
	/// </summary>
	public static LevelSelectManager Instance {
		get {
			if(myInstance == null) {
				myInstance = FindObjectOfType(typeof(LevelSelectManager)) as LevelSelectManager;
			}
			return myInstance;
		}
	}
	
	void Start() 
	{
		selectedItem = null;
		isScrolling = false;
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		
		setupEventHandler();
		
		// hide dialogs
		levelSelectDialog.gameObject.SetActive(false);
		if(Singleton<FacebookManager>.Instance.IsLoggedIn()) {
			inviteFriendButton.gameObject.SetActive(true);
			heartNotificationButton.gameObject.SetActive(true);
		}
		else {
			inviteFriendButton.gameObject.SetActive(false);
			heartNotificationButton.gameObject.SetActive(false);
		}
		
		ScreenManager.Instance.Update2DCameras(0, 0, Screen.width, Screen.height);
		// Puts the camera at its lowest allowed position; LoadLevelData then scrolls to the target
		// level.
		InitCamera();
		
		// Load background music
		LoadMusic();
			
		// StartCoroutine runs LoadLevelData up to its first yield right away, so most branches
		// have loaded the packs and scrolled before Start continues.
		StartCoroutine(LoadLevelData());
		
		Singleton<AdManager>.Instance.HideBannerAds();
		
		if(Singleton<FacebookManager>.Instance.IsLoggedIn()) {
			Singleton<FacebookManager>.Instance.InviteFriendPopup();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		UpdateProgressBar();
		// While input is disabled the press state is cleared, so a drag that was under way does
		// not go on after a dialog closes.
		if(!Singleton<GameManager>.Instance.isDisableLevelSelect) {
			OnTouchProcess();
		}
		else {
			isTouched = false;
			isScrolling = false;
		}
		UpdateScrolling();
		
		CheckPressBackButton();	
	}
	
	void FixedUpdate()
	{
	}
	
	/// <summary>
	/// Decays the fling by 0.4 per frame toward zero. Example: a speed of -1.0 scrolls by -1.0,
	/// -0.6 and -0.2 over three frames; the next step would give +0.2, which is clamped to 0, and
	/// the fling stops. A negative speed moves the camera up.
	/// </summary>
	void UpdateScrolling()
	{
		if(!Singleton<GameManager>.Instance.isDisableLevelSelect && !isScrolling && isScrollWithVelocity)
		{
			ScrollByScreen(scrollvelocity);
			if(0.0f >= scrollvelocity) 
			{
				scrollvelocity += 0.4f;
				if(scrollvelocity > 0.0f) scrollvelocity = 0.0f;
			}
			else
			{
				scrollvelocity -= 0.4f;
				if(scrollvelocity < 0.0f) scrollvelocity = 0.0f;
			}
			
			if(Mathf.Abs(scrollvelocity) <= 0.01f)
			{
				scrollvelocity = 0.0f;
				isScrollWithVelocity = false;
			}
		}
	}
	
	/// <summary>
	/// Sets the camera's local y to the given y, clamped. The upper bound keeps the top of the view
	/// at topRange, and the lower bound is a quarter of the view height below zero plus 0.1.
	/// Example: orthographicSize 5 and topRange y 40 give a range of -1.15 to 35.
	/// </summary>
	void MoveScrollScreen(Vector3 pos) 
	{
		Vector3 camPos = Camera.main.transform.localPosition;
		Vector3 oldCamPos = camPos;
		
		float topRangePos = topRange.localPosition.y - Camera.main.orthographicSize;
		float bottomRangePos = -Camera.main.orthographicSize / 4 + 0.1f;
						
		camPos.y = pos.y;
		
		camPos.y = Mathf.Clamp(camPos.y, bottomRangePos, topRangePos);
			
		// Translating by the difference moves only along y, because x and z of camPos are left as
		// the camera already had them.
		Camera.main.transform.Translate(camPos - oldCamPos);
	}
	
	/// <summary>
	/// Turns a pixel drag into world units at 0.013 per pixel and subtracts it, so the map follows
	/// the finger: dragging up 100 pixels lowers the camera by 1.3. The clamp uses the same bounds
	/// as MoveScrollScreen.
	/// </summary>
	void ScrollByScreen(Vector3 diff) 
	{
		Vector3 camPos = Camera.main.transform.localPosition;
		Vector3 oldCamPos = camPos;
		
		float topRangePos = topRange.localPosition.y - Camera.main.orthographicSize;
		float bottomRangePos = -Camera.main.orthographicSize / 4 + 0.1f;
						
		camPos.y -= diff.y * 0.013f;
		
		
		camPos.y = Mathf.Clamp(camPos.y, bottomRangePos, topRangePos);
			
		Camera.main.transform.Translate(camPos - oldCamPos);
	}
	
	/// <summary>
	/// Same conversion and bounds as the Vector3 overload, taking only a vertical amount;
	/// UpdateScrolling calls it with the fling speed.
	/// </summary>
	void ScrollByScreen(float diff) 
	{
		
		Vector3 camPos = Camera.main.transform.localPosition;
		Vector3 oldCamPos = camPos;
		
		float topRangePos = topRange.localPosition.y - Camera.main.orthographicSize;
		float bottomRangePos = -Camera.main.orthographicSize / 4 + 0.1f;
						
		camPos.y -= diff * 0.013f;
		
		camPos.y = Mathf.Clamp(camPos.y, bottomRangePos, topRangePos);
		
		Camera.main.transform.Translate(camPos - oldCamPos);
	}
	
	public void InitCamera() {
		Vector3 camPos = Camera.main.transform.localPosition;
		
		float topRangePos = topRange.localPosition.y - Camera.main.orthographicSize;
		float bottomRangePos = -Camera.main.orthographicSize / 4 + 0.1f;
		
		camPos.y = bottomRangePos;
		
		Camera.main.transform.localPosition = camPos;
	}
	
	/// <summary>
	/// Mute settings are reloaded first so the track starts muted if needed. The previous track is
	/// stopped only when it differs, and the index is stored so later scenes know which track is
	/// playing.
	/// </summary>
	public void LoadMusic() {
		UpdateSoundCheck();
		if(GameSetting.background_sound_index != (int)SoundIndex.MusicIdx.background_music) {
			SoundManager.StopMusic(GameSetting.background_sound_index);
		}
		SoundManager.PlayMusic((int)SoundIndex.MusicIdx.background_music, true);
		GameSetting.background_sound_index = (int)SoundIndex.MusicIdx.background_music;
	}

	/// <summary>
	/// Handles three phases: press picks a door, an item or a scroll; release either starts a fling
	/// or completes a tap; holding keeps scrolling. Physics2D.Raycast with a zero direction only
	/// finds colliders at the ray origin, that is, under the pointer.
	/// </summary>
	public void OnTouchProcess()
	{
		Vector3 mousePos = Input.mousePosition;
		mousePos.z = -10;
		Ray ray = Camera.main.ScreenPointToRay(mousePos);
		
		RaycastHit2D hit = Physics2D.Raycast(ray.origin, Vector2.zero);
		
		LevelSelectItem clickedItem = null;
		LevelDoor clickedDoor = null;
		
		if(Input.GetMouseButtonDown(0))
		{
			isScrollWithVelocity = false;
			if(hit.collider != null) {
				if(hit.collider.tag == "LevelPackDoor") {
					selectedDoor = hit.collider.gameObject.GetComponent<LevelDoor>();
					// Only the door of the pack after the one that holds maxLevel can be pressed.
					// Example, assuming 20 levels per pack and maxLevel 25: 24 / 20 + 2 gives door
					// 3. It also needs pack 2's bonus level opened. Any other door starts a scroll
					// instead.
					if(selectedDoor.LevelPackNumber == (GameSetting.maxLevel - 1) / GameSetting.MAX_LEVELS_IN_PACKAGE + 2) {
						LevelPack pack = GetLevelPack(selectedDoor.LevelPackNumber - 1);
						if(pack == null || pack.isOpenedBonusLevel == false) {
							selectedDoor = null;
						}
						else {
							selectedDoor.OnTouchDown();
							isScrolling = false;
						}
					}
					else {
						isScrolling = true;
					}
				}
				else if(hit.collider.tag == "LevelItem") {
					selectedItem = hit.collider.gameObject.GetComponent<LevelSelectItem>();
					selectedItem.OnTouchDown();
					isScrolling = false;
				}
				else {
					isScrolling = true;
				}
			}
			else {
				isScrolling = true;
			}
			oldPos = Input.mousePosition;
			touchedPos = Input.mousePosition;	
			isTouched = true;
			
		}
		else if(Input.GetMouseButtonUp(0))
		{
			// A drag applies its last movement and then flings at 0.1 times that movement.
			// Example: 30 pixels gives a speed of 3.0, which fades out over eight frames.
			if(isScrolling) {
				isScrolling = false;
				currentPos = Input.mousePosition;
				// scroll with velocity position
				ScrollByScreen((currentPos - oldPos));
				scrollvelocity = (currentPos.y - oldPos.y) * 0.1f;
				oldPos = currentPos;
				isScrollWithVelocity = true;
			}
			else {
				// A tap counts only when press and release hit the same door or item; otherwise
				// the pressed one is just released.
				if(hit.collider != null) {
					if(hit.collider.tag == "LevelPackDoor") {
						clickedDoor = hit.collider.gameObject.GetComponent<LevelDoor>();
						if(selectedDoor == clickedDoor && selectedDoor != null) {
							selectedDoor.OnTouchUp();
							// With 20 levels per pack, door 3 opens the buy dialog once (3 - 1) *
							// 20 = 40 is at most maxLevel.
							if((selectedDoor.LevelPackNumber - 1) * GameSetting.MAX_LEVELS_IN_PACKAGE <= GameSetting.maxLevel) {
								buyPackageDialog.ShowDialog();
							}
							selectedDoor = null;
						}
						else {
							if(selectedDoor != null) {
								selectedDoor.OnTouchUp();
							}
							selectedDoor = null;
						}
					}
					else if(hit.collider.tag == "LevelItem") {
						clickedItem = hit.collider.gameObject.GetComponent<LevelSelectItem>();
						// Locked items fail this test and take the else branch, which only
						// releases the highlight.
						if(selectedItem == clickedItem && clickedItem != null && clickedItem.isLocked == false) {
							if(selectedItem.levelType == LevelSelectItem.LevelType.general) {
								selectedItem.OnTouchUp();
								OnSelectLevel(selectedItem.level);
								selectedItem = null;
							}
							else if(selectedItem.levelType == LevelSelectItem.LevelType.bonus) {
								selectedItem.OnTouchUp();
								// For a bonus item, the item's level field is passed as the pack
								// number.
								OnSelectBonusLevel(selectedItem.level);
								selectedItem = null;
							}
							else {
								// This level is locked
								selectedItem.OnTouchUp();
								selectedItem = null;
							}
						}
						else {
							if(selectedItem != null) {
								selectedItem.OnTouchUp();
							}
							selectedItem = null;
						}
					}
				}
			}
			isTouched = false;
		}
		else if(isTouched) {
			// Moving off every collider while holding turns the press into a scroll and releases
			// any pressed door or item.
			if(hit.collider == null) {
				isScrolling = true;
				if(selectedDoor != null) {
					selectedDoor.OnTouchUp();
					selectedDoor = null;
				}
				if(selectedItem != null) {
					selectedItem.OnTouchUp();
					selectedItem = null;
				}
			}
			if(isScrolling){
				currentPos = Input.mousePosition;	
				ScrollByScreen((currentPos - oldPos));
				oldPos = currentPos;
			}
		}
	}
	
	/// <summary>
	/// Each status loads the packs and scrolls to a level, then may start a follow-up. Level-up
	/// loads packs with maxLevel - 1 so the new level still looks locked until LevelUpProgress
	/// unlocks it. Opening a package waits for the pack's opening animation before loading. Only
	/// the enter and end-of-bonus branches mark the map usable at once.
	/// </summary>
	IEnumerator LoadLevelData() {

		status = Status.loading;
		
		Singleton<AdManager>.Instance.ShowFullScreenAds();
		
		if(Singleton<GameManager>.Instance.level_select_status == GameManager.LevelSelectStatus.levelup_play_status) {
			LoadLevelPacks(GameSetting.maxLevel -  1);
			MoveToScrollLevel(GameSetting.maxLevel - 1);
			
			StartCoroutine(LevelUpProgress());
		}
		else if(Singleton<GameManager>.Instance.level_select_status == GameManager.LevelSelectStatus.enter_status) {
			status = Status.level_select;
			LoadLevelPacks(GameSetting.maxLevel);
			MoveToScrollLevel(GameSetting.curLevel);
		}
		else if(Singleton<GameManager>.Instance.level_select_status == GameManager.LevelSelectStatus.open_package_status) {
			// GetLevelPack returns null past the last pack, so maxPackage must name an existing
			// pack here.
			LevelPack pack = GetLevelPack(GameSetting.maxPackage);
			yield return StartCoroutine(pack.OpeningLevelPack());
			
			LoadLevelPacks(GameSetting.maxLevel);
			MoveToScrollLevel(GameSetting.maxLevel);
			
			StartCoroutine(OpenPackProgress());
		}
		else if(Singleton<GameManager>.Instance.level_select_status == GameManager.LevelSelectStatus.retry_play_status) {
			LoadLevelPacks(GameSetting.maxLevel);
			MoveToScrollLevel(GameSetting.curLevel);
			
			// Play dialgo open
			StartCoroutine(SelectLevel(GameSetting.curLevel));
		}
		else if(Singleton<GameManager>.Instance.level_select_status == GameManager.LevelSelectStatus.ready_open_package_status) {
			LoadLevelPacks(GameSetting.maxLevel);
			MoveToScrollLevel(GameSetting.maxLevel);
			
			// Purchase dialog open
			ShowPurchasePackageDialog();
		}
		else if(Singleton<GameManager>.Instance.level_select_status == GameManager.LevelSelectStatus.retry_bonus_play_status) {
			LoadLevelPacks(GameSetting.maxLevel);
			MoveToScrollBonusLevel(GameSetting.curBonusPack);
			
			// Play dialgo open
			StartCoroutine(SelectBonusLevelCoroutine(GameSetting.curBonusPack));
		}
		else if(Singleton<GameManager>.Instance.level_select_status == GameManager.LevelSelectStatus.end_bonus_play_status) {
			status = Status.level_select;
			LoadLevelPacks(GameSetting.maxLevel);
			MoveToScrollBonusLevel(GameSetting.curBonusPack);
		}
		
		yield return null;
	}
		
	/// <summary>
	/// The packs must load before the photos, because each photo is placed at a level item's photo
	/// frame.
	/// </summary>
	public void LoadLevelPacks(int maxLevel) {
		foreach (LevelPack pack in levelPacks) {
			pack.LoadLevelPack(pack.levelPackNumber, maxLevel);
		}
		
		// Load Level data of friends
		LoadLevelDataOfFriends(maxLevel);
	}
	
	// Scroll camera to the level
	public void MoveToScrollLevel(int level) 
	{
		Util.Log("level = " + level);
		// The result is used without a null check, so the level must map to an existing item.
		LevelSelectItem myitem = GetLevelItem(level);
		Util.Log("myitem = " + myitem.isLocked + "level = " + level);
		MoveScrollScreen(myitem.gameObject.transform.position);
		
		myitem.ActiveLevelItem();
	}
	
	public void MoveToScrollBonusLevel(int packNum) 
	{
		LevelPack pack = GetLevelPack(packNum);
		
		LevelSelectItem myitem = pack.bonusLevel;
		MoveScrollScreen(myitem.gameObject.transform.position);
		
		myitem.ActiveLevelItem();
	}
	
	void UpdateLevelData(int maxLevel) {
		foreach (LevelPack pack in levelPacks) {
			pack.UpdateLevelPack(maxLevel);
		}
	}
	
	public void LoadLevelDataOfFriends(int myMaxLevel) {
		UserPhotoManager newItem = null;
		photoList.Clear();
		// Destroy takes effect at the end of the frame, so the old photos stay as children until
		// then; new photos are added alongside them.
		for (int i = parentPhotoObjects.transform.childCount-1; i>= 0;i--)
		{
		    Destroy(parentPhotoObjects.transform.GetChild(i).gameObject);
		}

		foreach(KeyValuePair<string, FriendInfo> pair in GameSetting.friendInfoList) {
			FriendInfo info = pair.Value;
			if(info != null) {
				// A friend whose level has no item gets a null entry in photoList.
				newItem = LoadPlayerPhoto(info.unlocked_max_level, info, false);
				photoList.Add(newItem);
			}
		}
		// Load my profile photo
		newItem = LoadPlayerPhoto(myMaxLevel, GameSetting.virtualFrindInfoForPlayer, true);
		
		myPhotoManager = newItem;
	}	
		
	/// <summary>
	/// The pack index is (level - 1) / MAX_LEVELS_IN_PACKAGE; with 20 per pack, level 20 falls in
	/// slot 0 and level 21 in slot 1. Only the upper bound is checked, so callers must pass levels
	/// from 1 up.
	/// </summary>
	public LevelSelectItem GetLevelItem(int level) {
		LevelSelectItem ret = null;
		
		int levelPackKey = (level - 1)/GameSetting.MAX_LEVELS_IN_PACKAGE;
		
		if(levelPacks.Length <= levelPackKey) {
			return null;
		}
		
		if(levelPacks[levelPackKey].levels.TryGetValue(level, out ret)) {
			return ret;
		}
		return null;
	}
	
	/// <summary>
	/// Pack numbers are 1-based; the lower bound is not checked, so packNum must be at least 1.
	/// </summary>
	public LevelPack GetLevelPack(int packNum) {
		if(levelPacks.Length <= packNum -  1) {
			return null;
		}
		
		return levelPacks[packNum - 1];
	}

	/// <summary>
	/// Returns null when the level has no item or the prefab has no UserPhotoManager. The player
	/// and friends use different prefabs, and the photo is placed at the level item's photo frame.
	/// </summary>
	public UserPhotoManager LoadPlayerPhoto(int maxLevel, FriendInfo userInfo, bool isMe) {
		UserPhotoManager photoManager = null;
		LevelSelectItem myitem = null;
		myitem = GetLevelItem(maxLevel);
		
		if(myitem == null) {
			return null;
		}
		
		GameObject newItem;
		if(isMe) {
			newItem = (GameObject)Instantiate(Resources.Load("Prefabs/LevelPack/UserPhotoObject1"));
		}
		else {
			newItem = (GameObject)Instantiate(Resources.Load("Prefabs/LevelPack/UserPhotoObject"));
		}
		
		newItem.transform.parent = parentPhotoObjects.transform;
		newItem.transform.localPosition = Vector3.zero;
		newItem.transform.localRotation = Quaternion.identity;
		newItem.transform.localScale = Vector3.one;
		photoManager = newItem.GetComponent<UserPhotoManager>();
		
		if(photoManager == null) {
			return null;
		}
		
		photoManager.LoadUserPhoto(myitem.user_photo_frame.transform.position, userInfo, true);
		return photoManager;
	}
	
	
	/// <summary>
	/// Opens the play dialog half a second after the map has been loaded and scrolled.
	/// </summary>
	IEnumerator SelectLevel(int level) {
		yield return new WaitForSeconds(0.5f);
		OnSelectLevel(level);
	}
	
	IEnumerator SelectBonusLevelCoroutine(int packNum) {
		yield return new WaitForSeconds(0.5f);
		OnSelectBonusLevel(packNum);
	}
	
	/// <summary>
	/// Waits one frame, then moves the player's photo from the previous level's frame to the new
	/// one over t seconds. It opens the new level 0.2 s before the move ends, then reloads the
	/// packs with the real maxLevel. If either item is missing, the animation is skipped but the
	/// map is still marked usable.
	/// </summary>
	IEnumerator LevelUpProgress() {
		yield return null;
		
		Vector3 fromPos = Vector3.zero;
		Vector3 toPos = Vector3.zero;
		float t = 2;
		
		LevelSelectItem currentLevel = null;
		LevelSelectItem nextLevel = null;
		
		currentLevel = GetLevelItem(GameSetting.maxLevel - 1);
		nextLevel = GetLevelItem(GameSetting.maxLevel);
		
		if(currentLevel != null && nextLevel != null) {
			fromPos = currentLevel.user_photo_frame.gameObject.transform.position;
			toPos = nextLevel.user_photo_frame.gameObject.transform.position;
			
			myPhotoManager.UpdateUserPos(fromPos, true);
			
			// Move to my position
			myPhotoManager.MovePhoto(toPos, t);
			
			yield return new WaitForSeconds(t-0.2f);
			
			// Load new level
			nextLevel.OpenLevel();
			yield return null;
			
			// Update level pack
			nextLevel.ActiveLevelItem();
			currentLevel.DeactiveLevelItem();
			UpdateLevelData(GameSetting.maxLevel);
			yield return null;
		}
		status = Status.level_select;
		
		yield return new WaitForSeconds(0.5f);
		// Play dialgo open
		if(Singleton<GameManager>.Instance.isOpenLevelSelectDialog) {
			OnSelectLevel(GameSetting.curLevel);
		}
		yield return null;
	}
	
	/// <summary>
	/// Runs after the pack opening animation. It waits 1 s and deactivates the current level,
	/// unlocks the next level directly, and jumps the photo there without moving it. curLevel is
	/// then set to maxLevel, so an auto-opened dialog shows the newly opened level.
	/// </summary>
	IEnumerator OpenPackProgress() {
		
		yield return null;
		
		Vector3 fromPos = Vector3.zero;
		Vector3 toPos = Vector3.zero;
		
		LevelSelectItem currentLevel = null;
		LevelSelectItem nextLevel = null;
		currentLevel = GetLevelItem(GameSetting.maxLevel - 1);
		nextLevel = GetLevelItem(GameSetting.maxLevel);
		
		if(currentLevel != null && nextLevel != null) {
			LevelPack pack = levelPacks[GameSetting.maxPackage - 1];
			if(pack != null) {
				yield return new WaitForSeconds(1.0f);
				
				// deactivate current level
				currentLevel.DeactiveLevelItem();
			}
			yield return null;
			
			// Open new level
			nextLevel.isLocked = false;
			nextLevel.ActiveLevelItem();
			toPos = nextLevel.user_photo_frame.transform.position;
			myPhotoManager.UpdateUserPos(toPos, true);
			yield return null;
		}
		status = Status.level_select;
		
		yield return new WaitForSeconds(0.5f);
		GameSetting.curLevel = GameSetting.maxLevel;
		// Play dialgo open
		if(Singleton<GameManager>.Instance.isOpenLevelSelectDialog) {
			OnSelectLevel(GameSetting.curLevel);
		}		
		yield return null;
	}
	
	/// <summary>
	/// With no hearts it only offers the heart dialog. Otherwise it blocks map input before loading
	/// the level, opens the play dialog when level data exists, and unblocks input again when there
	/// is none. The heart is spent later, in OnPlay.
	/// </summary>
	public void OnSelectLevel(int level) {
		if(GameSetting.heart <= 0) {
			ShowBuyHeartDialog();
			return;
		}
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		LevelManager.Instance().LoadLevelData(level);
		GameSetting.curLevel = level;

		Singleton<RuleManager>.Instance.Initialize();
		Singleton<RuleManager>.Instance.LoadLevel(GameSetting.curLevel, false);
		if(LevelManager.Instance().levelData != null) {
			SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
			
			GamePlaySetting.isUsedBoost = false;
			
			levelSelectDialog.OpenDialog(LevelManager.Instance().levelData);
		}
		else {
			Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		}
	}
	
	/// <summary>
	/// Unlike normal levels, a bonus level opens no dialog: it spends a heart at once and loads
	/// BonusPlayScene.
	/// </summary>
	public void OnSelectBonusLevel(int packNum) {
		if(GameSetting.heart <= 0) {
			ShowBuyHeartDialog();
			return;
		}
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		LevelManager.Instance().levelData = null;
		GamePlaySetting.ResetGamePlayInformation();
		LevelManager.Instance().LoadBonusLevelData(packNum);
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		
		GamePlaySetting.isUsedBoost = false;
		
		Singleton<GameManager>.Instance.LoseHeart();
		Application.LoadLevel("BonusPlayScene");	
	}

	public void OnBackButton() {
		// CheckPressBackButton uses GetKey, which is true on every frame the key is held; setting
		// the flag here makes only the first call load the start scene.
		if(!Singleton<GameManager>.Instance.isDisableLevelSelect) {
			Singleton<GameManager>.Instance.isDisableLevelSelect = true;
			SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
			Singleton<GameManager>.Instance.LoadScene(string.Empty, "StartScene");
		}
	}
	
	// Back button by key input
	public void CheckPressBackButton() {
		if(Input.GetKey(KeyCode.Escape)) {		
			OnBackButton();
		}
	}
	
	/// <summary>
	/// Assignment replaces any handler already on these buttons rather than adding to it.
	/// </summary>
	public void setupEventHandler()
	{
		// Setup button handlers
		playButton.onButtonHandler = OnPlay;
		closePlayDialogButton.onButtonHandler = OnCloseLevelSelectDlg;
		buyPackageButton.onButtonHandler = OnPurchaseNextPackage;
		luckyBoxButton.onButtonHandler = OnUseBoostItem;
	}
	
	public void OnPlay() {
		if(LevelManager.Instance().levelData != null) {
			GameSetting.curLevel = LevelManager.Instance().levelData.level;
		}
		// The heart is spent here when play is confirmed, not when the dialog was opened.
		Singleton<GameManager>.Instance.LoseHeart();
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		levelSelectDialog.HideDialog();
		Application.LoadLevel("PlayScene");	
	}
	
	private void UpdateProgressBar() {
		if(Singleton<GameManager>.Instance.IsLoadingData) {
			loginProgress.gameObject.SetActive(true);
		}
		else {
			loginProgress.gameObject.SetActive(false);
		}
	}
	
	
	public void OnFacebookConnect() {
		levelSelectDialog.HideDialog();
		
		Singleton<FacebookManager>.Instance.OnConnectFacebook();
		// The ad banner is shown while connecting; WaitForFacebookConnect hides it once
		// GameManager stops loading, then starts play.
		StartCoroutine(WaitForFacebookConnect());
		Singleton<AdmobManager>.Instance.ShowAdmobBanner();
	}
	
	private IEnumerator WaitForFacebookConnect() {
		while(Singleton<GameManager>.Instance.IsLoadingData) {
			yield return null;
		}
		Singleton<AdmobManager>.Instance.HideAdmobBanner();
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		
		Singleton<GameManager>.Instance.OnPlayGame();
	}
	
	/// <summary>
	/// When no boost can be generated, the flag is cleared and the boost type is reset to
	/// more_move.
	/// </summary>
	public void OnUseBoostItem() {
		if(GameSetting.CanGenerateBoostItem()) {
			GameItem.BoostItemType itemType = Singleton<RuleManager>.Instance.GenerateRandomBoostItem();
			GamePlaySetting.isUsedBoost = true;
			GamePlaySetting.boostItem = itemType;
			GameSetting.UseBoostItem(itemType);
			levelSelectDialog.UseLuckyBox(itemType);
		}
		else {
			GamePlaySetting.isUsedBoost = false;
			GamePlaySetting.boostItem = GameItem.BoostItemType.more_move;
		}
	}
	
	public void OnCloseLevelSelectDlg() {
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		levelSelectDialog.HideDialog();
	}
	
	public void OnBuyHeart() {
		// Without enough to buy a heart, the heart dialog is swapped for the coin purchase dialog.
		if(Singleton<GameManager>.Instance.IsLackForHeart()) {
			buyHeartDialog.HideDialog();
			purchaseCoinDialog.ShowDialog();
		}
		else {
			Singleton<GameManager>.Instance.PurchaseHeart();
		}
	}
	
	public void OnAskFriendButton() {
		if(Singleton<GameManager>.Instance.isDisableLevelSelect) {
			return;
		}
		askHeartDialog.ShowDialog();
	}

	public void OnPurchaseNextPackage() {
		if(GameSetting.CanPurchasePackageItem(GameSetting.maxPackage + 1)) {
			Singleton<GameManager>.Instance.PurchaseNextPackage();
			buyPackageDialog.HideDialog();
			// After a purchase, LoadLevelData is run again with the open-package status, which
			// plays the opening and unlocks the next level.
			Singleton<GameManager>.Instance.level_select_status = GameManager.LevelSelectStatus.open_package_status;
			StartCoroutine(LoadLevelData());
		}
		else {
			StartCoroutine(ChangePurchaseCoinFromPack());
		}
	}
	
	IEnumerator ChangePurchaseCoinFromPack() {
		// The package dialog finishes hiding before the coin dialog is shown.
		yield return StartCoroutine(buyPackageDialog.HideDialogCoroutine());
		purchaseCoinDialog.ShowDialog();
	}
	
	public void OnCloseBuyHeartDialog() {
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		buyHeartDialog.HideDialog();
	}
	
	public void ShowBuyHeartDialog() {
		if(Singleton<GameManager>.Instance.isDisableLevelSelect) {
			return;
		}
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		buyHeartDialog.ShowDialog();
	}
	
	public void ShowInboxDialog() {
		if(Singleton<GameManager>.Instance.isDisableLevelSelect) {
			return;
		}
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		inboxDialog.ShowDialog();
	}

	public void ShowPurchasePackageDialog() {
		// Unlike the other dialog openers, this plays no sound, and it blocks input only if input
		// was not already blocked.
		if(Singleton<GameManager>.Instance.isDisableLevelSelect == false) {
			buyPackageDialog.ShowDialog();
			Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		}
	}
	
	public void ShowCoinPurchaseDialog() {
		if(Singleton<GameManager>.Instance.isDisableLevelSelect) {
			return;
		}
			
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);

		purchaseCoinDialog.ShowDialog();
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
	}

	public void ShowPurchaseDiamondDialog() {
		if(Singleton<GameManager>.Instance.isDisableLevelSelect) {
			return;
		}
		
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);

		purchaseDiamondDialog.ShowDialog();
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
	}
	
	public void FB_InviteFriend() {
		if(Singleton<GameManager>.Instance.isDisableLevelSelect) {
			return;
		}
		SoundManager.PlaySound((int)SoundIndex.SoundIdx.click_soundeffect);
		
		Singleton<FacebookManager>.Instance.InviteFriendWithMe();
		// Input stays blocked until WaitForInviteFriend sees the invite_friend wait flag cleared.
		Singleton<GameManager>.Instance.isDisableLevelSelect = true;
		
		StartCoroutine(WaitForInviteFriend());
	}
	
	private IEnumerator WaitForInviteFriend() {
		while(Singleton<FacebookManager>.Instance.isWaitingFlags["invite_friend"]) {
			yield return null;
		}
		
		Singleton<GameManager>.Instance.isDisableLevelSelect = false;
		
		yield return null;
	}
	
	public void UpdateSoundCheck() {
		// Reloads the stored settings so the mute flags below reflect the latest choices.
		GameSetting.LoadEnvSetting();
		SoundManager.MuteMusic(GameSetting.isMuteMusic);
		SoundManager.MuteSound(GameSetting.isMuteSoundEffect);
	}
}
