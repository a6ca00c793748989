using System.Collections.Generic;
using Soomla.Store;
using Xunit;

public class SaveAndGoldTests
{
	[Fact]
	public void BoosterPicksOutliveARestart()
	{
		using (TestGame game = TestGame.Boot())
		{
			SelectedBoosterUtil.SaveSelectedBooster(3, new List<BoosterTypeDef> { BoosterTypeDef.ShuffleBoard });
			SelectedBoosterUtil.SaveSelectedBooster(3, new List<BoosterTypeDef> { BoosterTypeDef.FiveMoreMove });

			game.Restart();

			Assert.Equal(new[] { BoosterTypeDef.FiveMoreMove }, SelectedBoosterUtil.GetSelectedBoosterFromLevelID(3));
			Assert.Empty(SelectedBoosterUtil.GetSelectedBoosterFromLevelID(4));
		}
	}

	[Fact]
	public void GoldPackCreditsOnlyWhenPaid()
	{
		using (TestGame.Boot())
		{
			int paidAmount = 0;
			PPLSDK.GoldStore.BuyItem(JWCStoreAssetsAndroid.GOLD_PACK_40.ItemId, (amount, order, product, price) => paidAmount = amount);
			Assert.Equal(0, PPLSDK.GoldStore.GetGoldLeft());
			Assert.Equal(0, paidAmount);

			SoomlaStore.TestAnswer = MarketAnswer.Paid;
			try
			{
				PPLSDK.GoldStore.BuyItem(JWCStoreAssetsAndroid.GOLD_PACK_40.ItemId, (amount, order, product, price) => paidAmount = amount);
			}
			finally
			{
				SoomlaStore.TestAnswer = MarketAnswer.Cancelled;
			}
			Assert.Equal(40, paidAmount);
			Assert.Equal(40, PPLSDK.GoldStore.GetGoldLeft());
		}
	}
}
