/*
 * Checks the heart bar on a fresh profile: losing a heart, refilling over time, the countdown
 * text, and the per-friend limits on asking for and sending hearts.
 */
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
		// Hearts start full, so losing one restarts the refill clock and the hour-old loseTime is
		// replaced by now. At zero, a loss takes nothing.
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
		// An hour since the clock started refills 4 to 5, and a full bar shows Full.
		Game.CheckHeartUpdate();
		Assert.Equal(5, GameSetting.heart);
		Assert.Equal("Full", Game.GetCurrentHeartState());

		// A month away: the refill clock moves on by whole hearts and keeps the 5 minutes over.
		GameSetting.heart = 0;
		GameSetting.loseTime = DateTime.Now.AddDays(-30).AddMinutes(-5);
		Game.CheckHeartUpdate();
		Assert.Equal(5, GameSetting.heart);
		Assert.InRange((DateTime.Now - GameSetting.loseTime).TotalMinutes, 4, 6);

		GameSetting.heart = 1;
		// A loseTime 30 minutes ahead gives no heart, and the countdown shows 10:00.
		GameSetting.loseTime = DateTime.Now.AddMinutes(30);
		Game.CheckHeartUpdate();
		Assert.Equal(1, GameSetting.heart);
		Assert.Equal("10:00", Game.GetCurrentHeartState());
	}

	[Fact]
	public void AFriendMayBeAskedForAHeartAndSentOneOnceADay()
	{
		Assert.True(Game.CanSendMailForHeartRequest("1002"));
		Assert.True(Game.CanSendMailForHeartSending("1002"));

		// Once a friend's request and send times are saved, both checks refuse that friend.
		Game.SaveHeartRequestTime("1002");
		Game.SaveHeartSendTime("1002");
		Assert.False(Game.CanSendMailForHeartRequest("1002"));
		Assert.False(Game.CanSendMailForHeartSending("1002"));
	}
}
