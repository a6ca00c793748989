/*
 * Charges gold for in-game purchases and passes the outcome to a bool callback. Each Buy method
 * works out a price, hands it to spendGold, and on success reports the purchase through
 * GoldStore.GoldSyncController before calling back true. spendGold first tries to spend from the
 * current balance. If that fails, it opens the gold shop popup and tries the same spend once more
 * when the popup returns a non-null result.
 */
using System;
using static Analytics;
using static CYROTO;

public class GoldBuyHelper
{
	public static void spendGold(int amount, Action < bool > callback, ScreenType fromScreen)
	{
		if(GoldStore.SpendGold(amount))
		{
			AdsEventCenter.GetInstance().SpentCredits(amount, "gold");
			callback(true);
		}
		else
		{
			// With too little gold, the shop popup is opened. A non-null result leads to exactly
			// one retry of the same amount. A null result or a second failure calls back false.
			PopupInSceneManager.inst.SpawnPopup(PopupType.GoldShopPopup, "", (x) =>
			                                    {
				if(x != null)
				{
					if(GoldStore.SpendGold(amount))
					{
						AdsEventCenter.GetInstance().SpentCredits(amount, "gold");
						callback(true);
					}
					else
					{
						callback(false);
					}
				}
				else
				{
					callback(false);
				}
			}
			                                    );
		}
	}
	
	static public void BuyHeart(int hearts, Action < bool > callback, Analytics.ScreenType fromScreen)
	{
		spendGold(GetRefillHeartPrice(hearts), success =>
		          {
			if(success)
			{
				GoldStore.GoldSyncController.reportBuyHearts(hearts);
				callback(true);
			}
			else
			{
				callback(false);
			}
		}
		          , fromScreen);
	}
	
	public static int GetRefillHeartPrice(int hearts)
	{
		// Price grows linearly: 3 hearts at a CostPerHeartRefill of 10 cost 30 gold.
		return hearts * GameConfig.inst.CostPerHeartRefill;
	}
	
	static public void BuyUnlockGate(int gateId, int moreMapPieceNeeded, Action < bool > callback, Analytics.ScreenType fromScreen)
	{
		spendGold(GameConfig.inst.GetMapPiecePrice(moreMapPieceNeeded), success =>
		          {
			if(success)
			{
				GoldStore.GoldSyncController.reportUnlockChapter(gateId);
				callback(true);
			}
			else
			{
				callback(false);
			}
		}
		          , fromScreen);
	}
	
	static public void BuyInGameBooster(BoosterTypeDef boosterType, Action < bool > callback, Analytics.ScreenType fromScreen = Analytics.ScreenType.PermaShopScreen)
	{
		// Wraps the single booster in a one-element array so both overloads share the pricing and
		// reporting path.
		BuyInGameBooster(new BoosterTypeDef[] { boosterType }, callback, fromScreen);
	}
	
	static public void BuyInGameBooster(BoosterTypeDef[] boosterTypes, Action < bool > callback, Analytics.ScreenType fromScreen)
	{
		int cost = 0;
		Array.ForEach(boosterTypes, (boosterType) =>
		              {
			cost += BoosterManager.inst.GetCostFromBoosterType(boosterType);
		}
		              );
		// A total of zero or less, as from an empty array, calls back false without spending gold
		// or opening the shop.
		if(cost > 0)
		{
			spendGold(cost, success =>
			          {
				if(success)
				{
					System.Collections.Generic.List<string> boosterStringList = new System.Collections.Generic.List<string>();
					Array.ForEach(boosterTypes, (boosterType) =>
					              {
						boosterStringList.Add(ConvertBoosterToCYROTOBoosterString(boosterType));
					}
					              );
					// Gold has already been spent at this point. A booster with no BoosterDict
					// entry maps to "" and makes the callback false without reporting the
					// purchase.
					if(boosterStringList.Contains(""))
					{
						callback(false);
					}
					else
					{
						GoldStore.GoldSyncController.reportBuyInGameBooster(boosterStringList.ToArray());
						callback(true);
					}
				}
				else
				{
					callback(false);
				}
			}
			          , fromScreen);
		}
		else
		{
			callback(false);
		}
	}
	
	static public void BuyPermanentBooster(BoosterTypeDef boosterType, Action < bool > callback, Analytics.ScreenType fromScreen)
	{
		int cost = BoosterManager.inst.GetCostFromBoosterType(boosterType);
		// The dictionary indexer throws for a type missing from PermanentBoosterDict, before any
		// gold is spent.
		string permanentBoosterName = BoosterData.PermanentBoosterDict[boosterType];
		spendGold(cost, success =>
		          {
			if(success)
			{
				GoldStore.GoldSyncController.reportBuyPermanentBooster(permanentBoosterName);
				// Runs only after a successful spend and after the sync report.
				UserProgressHandler.GetInstance().Controller.AddPermanentBooster(permanentBoosterName);
				callback(true);
			}
			else
			{
				callback(false);
			}
		}
		          , fromScreen);
	}
	
	public static string ConvertBoosterToCYROTOBoosterString(BoosterTypeDef type)
	{
		if(BoosterData.BoosterDict.ContainsKey(type))
		{
			return BoosterData.BoosterDict[type];
		}
		// "" marks a booster type with no BoosterDict entry; the array overload checks for this
		// value.
		return "";
	}
}
