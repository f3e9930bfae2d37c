using System;
using Xunit;

public class HeartTests : GameTest
{
	public HeartTests()
	{
		Game.LoadProfileDataFromLocal();
	}

	[Fact]
	public void LosingAHeartFromFullStartsTheRefillClockAndStopsAtZero()
	{
		GameSetting.loseTime = DateTime.Now.AddHours(-1);
		Game.LoseHeart();
		Assert.Equal(4, GameSetting.heart);
		Assert.True((DateTime.Now - GameSetting.loseTime).TotalSeconds < 5);

		GameSetting.heart = 0;
		Game.LoseHeart();
		Assert.Equal(0, GameSetting.heart);
	}

	[Fact]
	public void HeartsRefillUpToFiveShownFullAndARefillClockInTheFutureGivesNothingYet()
	{
		GameSetting.heart = 4;
		GameSetting.loseTime = DateTime.Now.AddMinutes(-60);
		Game.CheckHeartUpdate();
		Assert.Equal(5, GameSetting.heart);
		Assert.Equal("Full", Game.GetCurrentHeartState());

		GameSetting.heart = 1;
		GameSetting.loseTime = DateTime.Now.AddMinutes(30);
		Game.CheckHeartUpdate();
		Assert.Equal(1, GameSetting.heart);
		Assert.Equal("10:00", Game.GetCurrentHeartState());
	}
}
