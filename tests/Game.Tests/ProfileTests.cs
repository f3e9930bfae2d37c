/*
 * Checks a new profile's starting values, its round trip through the local prefs file, and how
 * SaveLevelPlayRecord keeps a level's best results. Each test loads the profile first and reads
 * back through GameSetting statics.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class ProfileTests : GameTest
{
	[Fact]
	public void NewProfileStartsWithItsValuesAndIsSavedAndLoadedBack()
	{
		Game.LoadProfileDataFromLocal();

		Assert.Equal(1, GameSetting.maxLevel);
		Assert.Equal(1, GameSetting.maxPackage);
		Assert.Equal(200, GameSetting.coin);
		Assert.Equal(10, GameSetting.diamond);
		Assert.Equal(5, GameSetting.heart);
		// Enum values 1 to 4 each start at 5 items.
		for (int i = 1; i <= 4; i++) Assert.Equal(5, GameSetting.GetItemCount((GameItem.ItemType)i));

		GameSetting.coin = 1234;
		GameSetting.maxLevel = 23;
		GameSetting.owned_items[(int)GameItem.ItemType.bomb_item].item_count = 9;
		Game.UpdateProfileData();
		Assert.True(File.Exists(Path.Combine(prefsFolder, "playerprefs.json")));

		// The in-memory values are reset so the reload has to bring them back from the file.
		GameSetting.coin = 0;
		GameSetting.maxLevel = 1;
		GameSetting.maxPackage = 1;
		Game.LoadProfileDataFromLocal();

		Assert.Equal(1234, GameSetting.coin);
		Assert.Equal(23, GameSetting.maxLevel);
		// The load yields 2 though 1 was saved, so it does more than restore the stored value. It
		// also holds one record for each level up to 23.
		Assert.Equal(2, GameSetting.maxPackage);
		Assert.Equal(9, GameSetting.GetItemCount(GameItem.ItemType.bomb_item));
		Assert.Equal(23, GameSetting.records.Count);
	}

	[Fact]
	public void LevelRecordKeepsTheBestScoreAndStars()
	{
		Game.LoadProfileDataFromLocal();
		GameSetting.maxLevel = 3;

		Game.SaveLevelPlayRecord(2, 500, 2);
		// A lower score does not replace 500, and the stars stay at 2 even though 3 were given. A
		// higher score later replaces 500, but its single star does not lower the kept 2.
		Game.SaveLevelPlayRecord(2, 300, 3);
		Assert.Equal(500, GameSetting.GetRecordedData(2).score);
		Assert.Equal(2, GameSetting.GetLevelPlayStar(2));

		Game.SaveLevelPlayRecord(2, 800, 1);
		Assert.Equal(800, GameSetting.GetRecordedData(2).score);
		Assert.Equal(2, GameSetting.GetLevelPlayStar(2));
		Assert.True(GameSetting.IsCompleted(2));

		// A level above maxLevel is locked and gets no record.
		Game.SaveLevelPlayRecord(5, 900, 3);
		Assert.Null(GameSetting.GetRecordedData(5));
		Assert.Equal(0, PlayerPrefs.GetInt(Game.GetPrefixeString() + GameManager.LEVEL_RECORD_SCORE + "5", 0));
	}
}
