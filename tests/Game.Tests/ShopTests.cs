/*
 * Opens the coin and diamond shops from the level-select map and checks the rows they list, what
 * each purchase does to the wallet and what is written to player prefs. The constructor enters the
 * map and runs one frame so its buttons exist. The profile's starting wallet of 200 coins and 10
 * diamonds underlies the expected numbers.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The coin and diamond shops as the map opens them, driven by the example's own input.</summary>
public class ShopTests : GameTest
{
	readonly Host host = new Host(false);

	public ShopTests()
	{
		Scenes.Register();
		Game.LoadProfileDataFromLocal();
		// The status is set before the scene loads.
		Game.level_select_status = GameManager.LevelSelectStatus.enter_status;
		Engine.LoadScene("LevelSelectScene");
		host.Frame();
	}

	static bool Shown(string name)
	{
		return Host.Find(name) != null;
	}

	static string Label(string name)
	{
		return Host.Find(name).GetComponent<UILabel>().text;
	}

	static int Saved(string key)
	{
		// The default of -1 tells a key that was never saved apart from a saved 0.
		return PlayerPrefs.GetInt(Game.GetPrefixeString() + key, -1);
	}

	/// <summary>The rows the shop lists, in their order on the grid: price, then what they give.</summary>
	static string[] Rows(string shop)
	{
		Transform grid = Host.Find(shop).GetComponent<PurchaseDialog>().parentGrid.transform;
		// Rows are sorted by x so the result follows the on-screen order rather than the order the
		// children were made in.
		return grid.Cast<Transform>().OrderBy(row => row.localPosition.x)
			.Select(row => row.GetComponent<GameItemForShop>())
			.Select(row => row.priceText.text + " " + row.descriptionText.text).ToArray();
	}

	[Fact]
	public void TheCoinShopListsTheCoinPacksWithTheirDiamondPricesEachTimeItOpens()
	{
		string[] packs = { "x1 x 300", "x5 x 1800", "x30 x 10000", "x100 x 50000" };
		host.Click("coinPlusButton");
		host.Frame();
		Assert.Equal(packs, Rows("purchaseCoinDialog"));

		// Reopened, the old rows are gone before the new ones are laid out from the grid's start.
		host.Click("closeShopButton");
		host.Click("coinPlusButton");
		host.Frame();
		Assert.Equal(packs, Rows("purchaseCoinDialog"));
		Assert.Equal(0, Host.Find("shopitem_coin(Clone)").transform.localPosition.x);
	}

	[Fact]
	public void ACoinPackIsPaidInDiamondsItsCoinsAreSavedInTheProfileAndCloseShowsTheNewWallet()
	{
		host.Click("coinPlusButton");
		// The first pack gives 300 coins for 1 diamond: 200 + 300 = 500 coins and 10 - 1 = 9
		// diamonds, both saved at once.
		host.Click("buyItemButton");
		Assert.Equal(500, GameSetting.coin);
		Assert.Equal(9, GameSetting.diamond);
		Assert.Equal(500, Saved(GameManager.COIN_DATA));
		Assert.Equal(9, Saved(GameManager.DIAMOND_DATA));
		Assert.Equal("300", Label("coinValue"));

		host.Click("closeShopButton");
		Assert.False(Shown("purchaseCoinDialog"));
		// Closing the shop leaves level selection enabled again.
		Assert.False(Game.isDisableLevelSelect);
		Assert.Equal("500", Label("coins"));
		Assert.Equal("9", Label("diamonds"));
	}

	[Fact]
	public void TooFewDiamondsForACoinPackOpenTheDiamondShop()
	{
		GameSetting.diamond = 0;
		host.Click("coinPlusButton");
		host.Click("buyItemButton");
		Assert.False(Shown("purchaseCoinDialog"));
		// With no diamonds, buying switches to the diamond shop and leaves the coins at 200.
		Assert.Equal(new[] { "$0.99 x 50", "$1.99 x 120", "$4.99 x 300" }, Rows("purchaseDiamondDialog"));
		Assert.Equal(200, GameSetting.coin);
	}

	[Fact]
	public void ADiamondPackGoesToBillingWhichAnswersUnpaidAndNothingIsAdded()
	{
		host.Click("diamondPlusButton");
		// If no payment is arranged first, the purchase ends unpaid: nothing changes and the shop
		// stays open.
		host.Click("buyItemButton");
		Assert.Equal(10, GameSetting.diamond);
		Assert.Equal(0, GameSetting.removedAds);
		Assert.False(Singleton<ShopItemManager>.Instance.IsStartPurchase());
		Assert.True(Shown("purchaseDiamondDialog"));
	}

	[Fact]
	public void ADiamondPackPaidByTheTestsOwnCallAddsItsDiamondsAndRemovesAds()
	{
		host.Click("diamondPlusButton");
		GoogleIAB.Instance().PayNextPurchase();
		host.Click("buyItemButton");
		// The first pack adds 50 diamonds to the 10, making 60, and removes ads; both are saved.
		Assert.Equal(60, GameSetting.diamond);
		Assert.Equal(60, Saved(GameManager.DIAMOND_DATA));
		Assert.Equal(1, Saved(GameManager.REMOVED_ADS));
		Assert.False(Singleton<ShopItemManager>.Instance.IsStartPurchase());
	}

	[Fact]
	public void DialogTestShowsThePurchaseDialogFromItsPrefab()
	{
		GameObject parent = new GameObject("UI Root");
		DialogTest test = new GameObject("dialogTest").AddComponent<DialogTest>();
		// The parent is set before the first frame; the dialog is then shown under that parent.
		test.parent = parent.transform;
		host.Frame();
		test.ShowDialog();
		host.Frame();
		GameObject dialog = Host.Find("PurchaseDialog");
		Assert.Same(parent.transform, dialog.transform.parent);
		Assert.NotNull(dialog.GetComponent<PurchaseDialog>().parentGrid);
	}
}
