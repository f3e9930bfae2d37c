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
	public void OneHeartComesBackEveryTenMinutesUpToFive()
	{
		DateTime lost = DateTime.Now.AddMinutes(-25);
		GameSetting.heart = 2;
		GameSetting.loseTime = lost;
		Game.CheckHeartUpdate();
		Assert.Equal(4, GameSetting.heart);
		Assert.Equal(lost.AddMinutes(20), GameSetting.loseTime);

		GameSetting.heart = 4;
		GameSetting.loseTime = DateTime.Now.AddMinutes(-60);
		Game.CheckHeartUpdate();
		Assert.Equal(5, GameSetting.heart);

		// A refill clock in the future gives nothing yet.
		GameSetting.heart = 1;
		GameSetting.loseTime = DateTime.Now.AddMinutes(30);
		Game.CheckHeartUpdate();
		Assert.Equal(1, GameSetting.heart);
	}

	[Fact]
	public void HeartStateShowsFullOrTheTimeToTheNextHeart()
	{
		GameSetting.heart = 5;
		Assert.Equal("Full", Game.GetCurrentHeartState());

		GameSetting.heart = 3;
		GameSetting.loseTime = DateTime.Now.AddSeconds(-(3 * 60 + 29.5));
		Assert.Equal("06:30", Game.GetCurrentHeartState());

		GameSetting.loseTime = DateTime.Now.AddMinutes(5);
		Assert.Equal("10:00", Game.GetCurrentHeartState());
	}
}
