/*
 * Checks what survives restarting a session on the same data folder. This covers booster picks per
 * level, gold that is credited only once the market answers paid, and level stars and consumable
 * items moving between the guest's files and a signed-in account. Each test boots with its own
 * temporary folder and restarts it to act as a new session. Won records a win and an item, then
 * runs half a second so the save has happened before the test goes on.
 */
using System.Collections.Generic;
using System.Linq;
using Soomla.Store;
using UnityEngine;
using Xunit;
using static TestBoard;

public class SaveAndGoldTests
{
	[Fact]
	public void BoosterPicksOutliveARestart()
	{
		using (TestGame game = TestGame.Boot())
		{
			SelectedBoosterUtil.SaveSelectedBooster(3, new List<BoosterTypeDef> { BoosterTypeDef.ShuffleBoard });
			// The second save for level 3 replaces the first, so only FiveMoreMove comes back
			// after the restart. Level 4 was never saved and comes back empty.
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
			// While the market answer is not paid, neither the callback nor the gold balance may
			// change.
			Assert.Equal(0, PPLSDK.GoldStore.GetGoldLeft());
			Assert.Equal(0, paidAmount);

			SoomlaStore.TestAnswer = MarketAnswer.Paid;
			try
			{
				PPLSDK.GoldStore.BuyItem(JWCStoreAssetsAndroid.GOLD_PACK_40.ItemId, (amount, order, product, price) => paidAmount = amount);
			}
			finally
			{
				// Restored even if the purchase throws, so the static answer does not carry into
				// later tests.
				SoomlaStore.TestAnswer = MarketAnswer.Cancelled;
			}
			Assert.Equal(40, paidAmount);
			Assert.Equal(40, PPLSDK.GoldStore.GetGoldLeft());
		}
	}

	/// <summary>What winning a level and getting an item leave behind, saved on the next frame.</summary>
	static void Won(int level, int stars, string item)
	{
		CollectiveManager.SetLevelStar(level, stars);
		InventoryManager.Instance.AddItemToInventory(InventoryManager.Instance.CreateItemFromType(item));
		Host.Run(0.5f);
	}

	[Fact]
	public void SigningInCarriesTheGuestsProgressAndItemsIntoTheAccount()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The account won level 1 with three stars, then signed out.
			LoginHelper.GetInstance().Login(null);
			Won(1, 3, "Snack");
			LoginHelper.GetInstance().Logout();
			game.Restart();
			Assert.Equal(0, CollectiveManager.GetLevelStar(1));

			// The guest wins levels 1 and 2, then signs in from the map.
			Won(1, 1, "MiniSnack");
			Won(2, 2, "MiniSnack");
			Command("click LevelSelect1/MapGUI/BtnFacebook");
			Host.Run(2f);
			Assert.True(CYROTO.IsLoggedIn);

			// The merge is checked twice: right after signing in, and again after a restart, which
			// proves it was saved. Level 1 keeps the account's 3 stars over the guest's 1, and the
			// items from both sides add up to three.
			for (int run = 0; run < 2; run++)
			{
				Assert.Equal(3, CollectiveManager.GetLevelStar(1));
				Assert.Equal(2, CollectiveManager.GetLevelStar(2));
				var items = InventoryManager.Instance.PlayerInventory.ConsumableItems().Select(item => item.Id).OrderBy(id => id);
				Assert.Equal(new[] { "MiniSnack", "MiniSnack", "Snack" }, items);
				game.Restart();
			}
		}
	}

	[Fact]
	public void ANewAccountTakesTheGuestsMapAsItIs()
	{
		using (TestGame game = TestGame.Boot())
		{
			// The guest has reached level 3; the account has no files of its own yet.
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(1);
			UserProgressHandler.GetInstance().Controller.UnlockNextLevel(2);
			Command("click LevelSelect1/MapGUI/BtnFacebook");
			Host.Run(2f);
			game.Restart();

			Assert.True(CYROTO.IsLoggedIn);
			Assert.Equal(3, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId());
		}
	}

	[Fact]
	public void SigningOutLoadsTheGuestsOwnItemsAndLeavesTheGuestsFileAsItWas()
	{
		using (TestGame game = TestGame.Boot())
		{
			Won(1, 1, "MiniSnack");
			Command("click LevelSelect1/MapGUI/BtnFacebook");
			Host.Run(2f);
			Won(1, 3, "Snack");

			Command("click LevelSelect1/MapGUI/BtnFacebook");
			Command("wait 1");
			Command("click LevelSelect1/FacebookLogOutPopup(Clone)/buttonLogout");
			Host.Run(3f);

			Assert.False(CYROTO.IsLoggedIn);
			Assert.Equal(new[] { "MiniSnack" }, InventoryManager.Instance.PlayerInventory.ConsumableItems().Select(item => item.Id));
			// The Snack won while signed in must not appear in the guest's own file under the data
			// folder.
			Assert.DoesNotContain("\"Snack\"", System.IO.File.ReadAllText(System.IO.Path.Combine(game.DataPath, PPLSDK.GuestId, "PlayerData.json")));
		}
	}
}
