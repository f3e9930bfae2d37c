using Xunit;

public class PurchaseTests : GameTest
{
	public PurchaseTests()
	{
		Game.LoadProfileDataFromLocal();
	}

	[Fact]
	public void HeartIsBoughtForCoinsWhenNotFullAndAffordable()
	{
		GameSetting.coin = 500;
		GameSetting.heart = 3;
		Game.PurchaseHeart();
		Assert.Equal(300, GameSetting.coin);
		Assert.Equal(4, GameSetting.heart);

		GameSetting.coin = 199;
		Game.PurchaseHeart();
		Assert.Equal(199, GameSetting.coin);
		Assert.Equal(4, GameSetting.heart);
		Assert.True(Game.IsLackForHeart());

		GameSetting.coin = 500;
		GameSetting.heart = 5;
		Game.PurchaseHeart();
		Assert.Equal(500, GameSetting.coin);
	}

	[Fact]
	public void PlayItemIsBoughtWithCoins()
	{
		GameSetting.coin = 1000;
		Game.PurchasePlayingGameItemUsingCoin(GameItem.ItemType.scissor_flower);
		Assert.Equal(0, GameSetting.coin);
		Assert.Equal(6, GameSetting.GetItemCount(GameItem.ItemType.scissor_flower));

		GameSetting.coin = 799;
		Game.PurchasePlayingGameItemUsingCoin(GameItem.ItemType.remove_one_flower);
		Assert.Equal(799, GameSetting.coin);
		Assert.Equal(5, GameSetting.GetItemCount(GameItem.ItemType.remove_one_flower));

		// A type with no coin price is not for sale.
		Game.PurchasePlayingGameItemUsingCoin(GameItem.ItemType.more_move);
		Assert.Equal(799, GameSetting.coin);
	}

	[Fact]
	public void ContinueIsBoughtWithDiamondsAtTheLevelsPrice()
	{
		GameSetting.curLevel = 45;
		GamePlaySetting.end_reply_count = 1;
		GameSetting.diamond = 10;
		Game.PurchasePlayingGameItemUsingDiamond(GameItem.ItemType.more_move);
		Assert.Equal(2, GameSetting.diamond);

		Game.PurchasePlayingGameItemUsingDiamond(GameItem.ItemType.more_time);
		Assert.Equal(2, GameSetting.diamond);
		GamePlaySetting.end_reply_count = 0;
	}

	[Fact]
	public void NextPackIsBoughtWithCoinsAndOpensItsFirstLevel()
	{
		GameSetting.coin = 1500;
		Game.PurchaseNextPackage();
		Assert.Equal(500, GameSetting.coin);
		Assert.Equal(2, GameSetting.maxPackage);
		Assert.Equal(21, GameSetting.maxLevel);

		Game.PurchaseNextPackage();
		Assert.Equal(500, GameSetting.coin);
		Assert.Equal(2, GameSetting.maxPackage);
	}
}
