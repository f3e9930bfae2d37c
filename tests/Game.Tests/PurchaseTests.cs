using Xunit;

/// <summary>The purchase branches no scene test reaches; buying and too little money are the map's and the play scene's tests.</summary>
public class PurchaseTests : GameTest
{
	public PurchaseTests()
	{
		Game.LoadProfileDataFromLocal();
	}

	[Fact]
	public void NoHeartIsBoughtWhileHeartsAreFullAndNoItemWithoutACoinPrice()
	{
		GameSetting.coin = 500;
		GameSetting.heart = 5;
		Game.PurchaseHeart();
		Assert.Equal(500, GameSetting.coin);
		Assert.Equal(5, GameSetting.heart);

		Game.PurchasePlayingGameItemUsingCoin(GameItem.ItemType.more_move);
		Assert.Equal(500, GameSetting.coin);
	}
}
