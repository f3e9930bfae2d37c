/*
 * Drives the level map through its scene. Enter sets the status the map opens with, loads it and
 * runs a frame. Win saves won levels, so the map has locked and open levels, packs and bonuses to
 * show. The tests tap named objects and drag the camera. They then check stars, locks, dialogs,
 * heart and coin spending, pack purchase, and where each entry status scrolls the camera or which
 * dialog it opens.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using Xunit;

/// <summary>The level map as the example builds it, driven by the example's own input.</summary>
public class LevelSelectSceneTests : GameTest
{
	readonly Host host = new Host(false);

	public LevelSelectSceneTests()
	{
		// Registers the scenes that Enter and the taps load, and loads the profile from GameTest's
		// empty prefs folder so hearts and coins start from the same values in every test.
		Scenes.Register();
		Game.LoadProfileDataFromLocal();
	}

	void Enter(GameManager.LevelSelectStatus status = GameManager.LevelSelectStatus.enter_status)
	{
		Game.level_select_status = status;
		Engine.LoadScene("LevelSelectScene");
		host.Frame();
	}

	/// <summary>Levels 1 to last are won with the given stars, and the next one is open.</summary>
	static void Win(int last, int stars)
	{
		// maxLevel is set to last itself, so a test that wants the next level open raises it
		// afterwards, as the map test does with 20.
		GameSetting.maxLevel = last;
		for (int level = 1; level <= last; level++) Game.SaveLevelPlayRecord(level, 100, stars);
	}

	static bool Shown(string name)
	{
		return Host.Find(name) != null;
	}

	static string Text(string name)
	{
		return Host.Find(name).GetComponent<TextMeshPro>().text;
	}

	static LevelSelectItem Level(int level)
	{
		return LevelSelectManager.Instance.GetLevelItem(level);
	}

	static LevelPack Pack(int number)
	{
		return LevelSelectManager.Instance.GetLevelPack(number);
	}

	static float CameraY
	{
		get { return Camera.main.transform.position.y; }
	}

	[Fact]
	public void MapShowsOpenLevelsWithStarsLockedLevelsAndPacksAndTheBonusOnceTheLastLevelIsWon()
	{
		// Levels 1 to 19 are won with 2 stars and level 20 is open but not won. So 20 shows no
		// stars, 21 is locked, pack 2 is still under its cloud, and pack 1's bonus stays locked
		// until 20 is won.
		Win(19, 2);
		GameSetting.maxLevel = 20;
		Enter();

		Assert.False(Level(1).isLocked);
		Assert.Equal(2, Level(1).starObjects.Count(star => star.activeSelf));
		Assert.False(Level(20).isLocked);
		Assert.Equal(0, Level(20).starObjects.Count(star => star.activeSelf));
		Assert.True(Level(21).isLocked);
		Assert.True(Level(21).lockObject.activeSelf);
		Assert.True(Pack(2).cloudMaskAnimator.gameObject.activeSelf);
		Assert.False(Pack(1).cloudMaskAnimator.gameObject.activeSelf);
		Assert.True(Pack(1).bonusLevel.isLocked);

		Game.SaveLevelPlayRecord(20, 100, 1);
		Enter();
		Assert.False(Pack(1).bonusLevel.isLocked);
		Assert.True(Pack(2).bonusLevel.isLocked);
	}

	[Fact]
	public void DragScrollsTheMapWithinItsRange()
	{
		Enter();
		float bottom = CameraY;
		// Pressing at (0,0) and moving to (0,-1) drags the map down and lifts the camera.
		host.Touch(0, 0, true);
		host.Touch(0, -1, null);
		Assert.True(CameraY > bottom);

		// A drag of 100 past the top, once released and settled, leaves the camera y at topRange.y
		// − orthographicSize, checked to 3 decimal places.
		host.Touch(0, -100, false);
		host.Wait(2);
		Assert.Equal(LevelSelectManager.Instance.topRange.position.y - Camera.main.orthographicSize, CameraY, 3);

		host.Touch(0, 0, true);
		// Dragging the other way returns the camera to where it started, the bottom of its range.
		host.Touch(0, 100, false);
		host.Wait(2);
		Assert.Equal(bottom, CameraY, 3);
	}

	[Fact]
	public void TappingAnOpenLevelShowsItsGoalsStarsAndScoreCloseHidesItAndALockedLevelDoesNothing()
	{
		Win(3, 2);
		Enter();
		// With levels 1 to 3 won, level 5 is locked and tapping it opens no dialog.
		host.Click("LevelElem_5");
		Assert.False(Shown("levelSelectDialog"));

		host.Click("LevelElem_2");
		Assert.Equal("Level 2", Text("levelText"));
		// The score goal shown is the one in the level data LevelManager loaded for level 2.
		Assert.Equal(LevelManager.Instance().levelData.scoreGoal.goalValue.ToString(), Text("scoreText"));
		Assert.Equal(2, LevelSelectManager.Instance.levelSelectDialog.starObjects.Count(star => star.activeSelf));
		host.Click("closePlayDialogButton");
		Assert.False(Shown("levelSelectDialog"));
		Assert.False(Game.isDisableLevelSelect);

		// Level 3 has a colour goal: it is shown, and the score goal is not.
		host.Click("LevelElem_3");
		FlowerGoal goal = LevelManager.Instance().levelData.flowerGoals[0];
		// The colour goal's element is found by a name built from the goal's colour.
		GameObject element = Host.Find(goal.colorType + "_flower_target_elem2(Clone)");
		Assert.Equal(goal.goalValue.ToString(), element.GetComponent<LevelTargetElement>().targetValue.text);
		Assert.False(Shown("scoreText"));
	}

	[Fact]
	public void PlaySpendsAHeartAndLoadsThePlayScene()
	{
		Enter();
		host.Click("LevelElem_1");
		host.Click("playButton");
		host.Frame();
		// Play takes one heart from the five of a full bar and records level 1 as the current
		// level.
		Assert.Equal(4, GameSetting.heart);
		Assert.Equal(1, GameSetting.curLevel);
		Assert.Equal("PlayScene", Engine.SceneName);
	}

	[Fact]
	public void LuckyBoxPaysAndDrawsABoostTheDialogShowsOrWithTooFewCoinsDrawsNothing()
	{
		// Coins are set to the box price plus 100, so one draw leaves exactly 100.
		GameSetting.coin = GameSetting.lucky_box_price + 100;
		Enter();
		host.Click("LevelElem_1");
		host.Click("luckyBoxButton");
		host.Frame();
		Assert.Equal(100, GameSetting.coin);
		Assert.True(GamePlaySetting.isUsedBoost);
		Assert.Equal(GameItem.GetDescriptionForBoostItem(GamePlaySetting.boostItem), Text("luckyItemDescription"));

		// A second draw with 100 coins takes nothing and leaves no boost.
		host.Click("luckyBoxButton");
		Assert.Equal(100, GameSetting.coin);
		Assert.False(GamePlaySetting.isUsedBoost);
	}

	[Fact]
	public void HeartBarCountsDownToTheNextHeartAndRefills()
	{
		GameSetting.heart = 3;
		// Hearts refill every 10 minutes. With 9 min 29.5 s gone, 600 − 569.5 = 30.5 s are left,
		// shown as 00:30.
		GameSetting.loseTime = DateTime.Now.AddSeconds(-(9 * 60 + 29.5));
		Enter();
		Assert.Equal("3", Host.Find("heartCount").GetComponent<UILabel>().text);
		Assert.Equal("00:30", Host.Find("heartTime").GetComponent<UILabel>().text);
		Assert.True(Shown("heartPlusButton"));

		// Moving loseTime back past 10 minutes gives a heart on the next frame, taking the count
		// from 3 to 4.
		GameSetting.loseTime = DateTime.Now.AddMinutes(-10.5);
		host.Frame();
		Assert.Equal("4", Host.Find("heartCount").GetComponent<UILabel>().text);
	}

	[Fact]
	public void WithNoHeartsALevelOpensTheHeartShopWhereCoinsBuyAHeartAndNoVideoIsOffered()
	{
		GameSetting.heart = 0;
		// Setting loseTime to now keeps a heart from refilling during the test, and the coins
		// cover one heart with 50 over.
		GameSetting.loseTime = DateTime.Now;
		GameSetting.coin = GameSetting.heart_price + 50;
		Enter();
		host.Click("LevelElem_1");
		Assert.False(Shown("levelSelectDialog"));
		Assert.True(Shown("buyHeartDialog"));

		// No video is offered, so the free button leaves the dialog up and gives nothing.
		host.Click("getFreeButton");
		Assert.True(Shown("buyHeartDialog"));
		Assert.Equal(0, GameSetting.heart);

		host.Click("buyOneButton");
		Assert.Equal(1, GameSetting.heart);
		Assert.Equal(50, GameSetting.coin);

		// Too few coins for the next one: the coin shop opens with its packs.
		host.Click("buyOneButton");
		// The short wait lets the heart dialog give way to the coin shop.
		host.Wait(0.2f);
		Assert.False(Shown("buyHeartDialog"));
		Assert.Equal(4, LevelSelectManager.Instance.purchaseCoinDialog.parentGrid.transform.childCount);
		Assert.Equal(1, GameSetting.heart);
	}

	[Fact]
	public void TheNextPacksDoorOffersItAndBuyingOpensItsFirstLevel()
	{
		Win(20, 3);
		GameSetting.coin = 1500;
		Enter();
		// With level 20 won, pack 2's door offers the pack for 1000 coins.
		host.Click("door2");
		host.Frame();
		Assert.Equal("2 Pack (21-40)", Text("packTitle"));
		Assert.Equal("1000", Text("packPrice"));

		host.Click("buyPackageButton");
		// After the purchase plays out: 1500 − 1000 = 500 coins, pack 2 owned, its first level 21
		// open and 22 still locked.
		host.Wait(3);
		Assert.Equal(500, GameSetting.coin);
		Assert.Equal(2, GameSetting.maxPackage);
		Assert.True(Pack(2).isOpenedPack);
		Assert.False(Level(21).isLocked);
		Assert.True(Level(22).isLocked);
		Assert.False(Shown("buyPackageDialog"));
	}

	[Fact]
	public void ADoorIsClosedUntilTheBonusOpensAndTooFewCoinsOpenTheCoinShop()
	{
		Win(19, 3);
		GameSetting.maxLevel = 20;
		Enter();
		// Level 20 is open but not won, so pack 1's bonus and the door stay closed.
		host.Click("door2");
		Assert.False(Shown("buyPackageDialog"));

		Game.SaveLevelPlayRecord(20, 100, 3);
		// 999 coins is one short of the 1000 the pack costs, so buying opens the coin shop and
		// spends nothing.
		GameSetting.coin = 999;
		Enter();
		host.Click("door2");
		host.Click("buyPackageButton");
		host.Wait(1.5f);
		Assert.False(Shown("buyPackageDialog"));
		Assert.True(Shown("purchaseCoinDialog"));
		Assert.Equal(1, GameSetting.maxPackage);
		Assert.Equal(999, GameSetting.coin);
	}

	[Fact]
	public void AnOpenBonusLevelSpendsAHeartAndLoadsTheBonusScene()
	{
		Win(20, 3);
		Enter();
		// Entering the bonus costs a heart, as a level does, and records pack 1 as the bonus pack
		// played.
		host.Click("LevelElem_Bonus");
		host.Frame();
		Assert.Equal(4, GameSetting.heart);
		Assert.Equal(1, GameSetting.curBonusPack);
		Assert.Equal("BonusPlayScene", Engine.SceneName);
	}

	[Theory]
	[InlineData("escape")]
	[InlineData("backButton")]
	public void EscapeOrTheBackButtonReturnsToTheStartScreen(string how)
	{
		Enter();
		if (how == "escape") host.Key("escape");
		else host.Click(how);
		host.Frame();
		Assert.Equal("StartScene", Engine.SceneName);
	}

	[Fact]
	public void EnteringAndEndingABonusPlayScrollToTheLevelOrTheBonus()
	{
		Win(15, 1);
		// With level 15 the highest open and the current one, the map centres the camera on it and
		// marks it as the max level, without opening its dialog.
		GameSetting.curLevel = 15;
		Enter();
		Assert.Equal(Level(15).transform.position.y, CameraY, 3);
		Assert.True(Level(15).isMaxLevel);
		Assert.False(Shown("levelSelectDialog"));

		Win(20, 1);
		GameSetting.curBonusPack = 1;
		// Coming back from a bonus play centres the camera on that pack's bonus level and
		// re-enables level select.
		Enter(GameManager.LevelSelectStatus.end_bonus_play_status);
		Assert.Equal(Pack(1).bonusLevel.transform.position.y, CameraY, 3);
		Assert.False(Game.isDisableLevelSelect);
	}

	[Fact]
	public void RetryAndLevelUpReopenTheLevelDialog()
	{
		Win(2, 1);
		GameSetting.curLevel = 2;
		// A retry reopens the current level's dialog after about a second.
		Enter(GameManager.LevelSelectStatus.retry_play_status);
		host.Wait(1);
		Assert.Equal("Level 2", Text("levelText"));

		// Level 2 was just won and level 3 opened: the map opens it, then offers it.
		GameSetting.maxLevel = 3;
		GameSetting.curLevel = 3;
		// On level up the map first shows level 3 locked, unlocks it over the next 3 s, moves the
		// player's photo to its frame, and then opens its dialog.
		Game.isOpenLevelSelectDialog = true;
		Enter(GameManager.LevelSelectStatus.levelup_play_status);
		Assert.True(Level(3).isLocked);
		host.Wait(3);
		Assert.False(Level(3).isLocked);
		Assert.Equal(Level(3).user_photo_frame.transform.position, Host.Find("UserPhotoObject1(Clone)").transform.position);
		Assert.Equal("Level 3", Text("levelText"));
	}

	[Fact]
	public void ABoughtPackOpensOnArrivalAndAReadyPackIsOffered()
	{
		Win(20, 1);
		// A pack that is ready is offered as soon as the map opens.
		Enter(GameManager.LevelSelectStatus.ready_open_package_status);
		Assert.True(Shown("buyPackageDialog"));

		GameSetting.maxPackage = 2;
		// With pack 2 bought, the open status unlocks its first level. maxLevel and curLevel both
		// become 21, and the cloud over pack 2 clears.
		Enter(GameManager.LevelSelectStatus.open_package_status);
		host.Wait(3);
		Assert.Equal(21, GameSetting.maxLevel);
		Assert.Equal(21, GameSetting.curLevel);
		Assert.False(Level(21).isLocked);
		Assert.False(Pack(2).cloudMaskAnimator.gameObject.activeSelf);
	}

	[Fact]
	public void RetryingABonusPlaySpendsAHeartAndReplaysIt()
	{
		Win(20, 1);
		GameSetting.curBonusPack = 1;
		// The retry spends a heart, from 5 to 4, and loads the bonus scene for pack 1 again.
		Enter(GameManager.LevelSelectStatus.retry_bonus_play_status);
		host.Wait(1);
		Assert.Equal(4, GameSetting.heart);
		Assert.Equal("BonusPlayScene", Engine.SceneName);
	}
}
