/*
 * Turns game happenings into named analytics events whose parameters are all strings. Each public
 * method hands its arguments to log as alternating names and values, and log lays them over the
 * default parameters from the Analytics base before passing the event to the AnalyticsCenter
 * instance. PlayLevel, LevelSuccess and LevelFailed also store the level in the inherited
 * _lastLevelStarted field and call the base class's method of the same name. PlayLevel stops at
 * that base call, while LevelSuccess and LevelFailed follow it with their own detail event. A
 * single shared instance is reached through getInstance.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's analytics events: each builds its parameters on top of the default ones of
/// Analytics and hands the event to AnalyticsCenter.
/// </summary>
public class AnalyticsHelper : Analytics
{
	/// <summary>
	/// Created on the first getInstance call and then kept, so every caller shares the same
	/// instance and its tutorial start time.
	/// </summary>
	private static AnalyticsHelper instance;

	// When the current tutorial's time count started (seconds since start-up).
	private float tutorialStartTime;

	public static AnalyticsHelper getInstance()
	{
		if (instance == null)
		{
			instance = new AnalyticsHelper();
		}
		return instance;
	}

	#region Levels

	/// <summary>
	/// A level is started from its brief; the type and goal come from the level's data.
	/// </summary>
	public void PlayLevel(int levelNumber, bool retrying)
	{
		// These are the defaults when no matching level data is found: the event then goes out
		// with an empty type and a goal of 0.
		string levelType = string.Empty;
		int goal = 0;
		// The as-cast gives null both for a missing level and for level data of another kind, so
		// both cases fall back to the defaults above.
		TALRORALevelData levelData = LevelDataManager.GetLevelDataById(levelNumber) as TALRORALevelData;
		if (levelData != null)
		{
			levelType = levelData.objective.ToString();
			// The goal is the sum of all target counts, so targets of 20 and 15 give a goal of 35.
			foreach (int target in levelData.targetNumber)
			{
				goal += target;
			}
		}
		// These inherited fields keep the level just started; LevelSuccess and LevelFailed later
		// overwrite _lastLevelStarted with their own level number.
		_lastLevelType = levelType;
		_lastLevelStarted = levelNumber;
		// Only the base class's event is sent here, and no detail event is logged by this
		// overload.
		PlayLevel(levelNumber, levelType, goal, retrying);
	}

	public void LevelStarted(int levelNumber, int attempts, int completed, int objectives, int boughtCount,
		string stick, int charges, string slot1, string slot2, string slot3, string slot4, string slot5, string slot6)
	{
		// Level numbers are formatted by padZeroes, while the other numbers go out as their plain
		// ToString text.
		log("106_LevelStarted",
			"LevelNumber", padZeroes(levelNumber), "Attempts", attempts, "Completed", completed, "Objectives", objectives,
			"BoughtCount", boughtCount, "Stick", stick, "Charges", charges,
			"Slot1", slot1, "Slot2", slot2, "Slot3", slot3, "Slot4", slot4, "Slot5", slot5, "Slot6", slot6);
	}

	public void LevelConcluded(int levelNumber, int dragScreenCount, int undoBoardCount, int undoSelectingGemCount, int equipCount,
		string stick, int chargesAtStart, int chargesAtEnd, string slot1, string slot2, string slot3, string slot4, string slot5, string slot6)
	{
		log("107_LevelConcluded",
			"LevelNumber", padZeroes(levelNumber), "DragScreen", dragScreenCount, "UndoBoard", undoBoardCount,
			"UndoSelectingGem", undoSelectingGemCount, "EquipCount", equipCount, "Stick", stick,
			"ChargesAtStart", chargesAtStart, "ChargesAtEnd", chargesAtEnd,
			"Slot1", slot1, "Slot2", slot2, "Slot3", slot3, "Slot4", slot4, "Slot5", slot5, "Slot6", slot6);
	}

	public void LevelSuccess(int levelNumber, int score, int movesUsed, int stars, int playCount,
		int horizontalBombs, int verticalBombs, int superBombs, int timeBombs, int ferrisWheels, float moveMedian)
	{
		_lastLevelStarted = levelNumber;
		TALRORALevelData levelData = LevelDataManager.GetLevelDataById(levelNumber) as TALRORALevelData;
		// Only a level whose data has the TimeAttack constraint reports "Time". Any other
		// constraint, and a level without data of this type, reports "Move".
		string moveConstraint = levelData != null && levelData.constraint == TALRORALevelData.CONSTRAINT.TimeAttack ? "Time" : "Move";
		// This sends two events: the base class's success event first, then 108_LevelSuccessDetail
		// with the same score and moves.
		LevelSuccess(score, movesUsed, moveConstraint, playCount);
		log("108_LevelSuccessDetail",
			"LevelNumber", padZeroes(levelNumber), "Score", score, "MovesUsed", movesUsed, "Stars", stars, "PlayCount", playCount,
			"HorizontalBombs", horizontalBombs, "VerticalBombs", verticalBombs, "SuperBombs", superBombs,
			"TimeBombs", timeBombs, "FerrisWheels", ferrisWheels, "MoveMedian", moveMedian);
	}

	public void LevelFailed(int levelNumber, int score, float percentComplete,
		int horizontalBombs, int verticalBombs, int superBombs, int timeBombs, int ferrisWheels, float moveMedian)
	{
		// The level is recorded before the base failure event is sent, in the same order
		// LevelSuccess uses.
		_lastLevelStarted = levelNumber;
		LevelFailed(score, percentComplete);
		// The base event gets the fraction as given, but this detail event gets it scaled to a
		// percentage, so 0.4 is sent as 40.
		log("109_LevelFailedDetail",
			"LevelNumber", padZeroes(levelNumber), "Score", score, "PercentComplete", percentComplete * 100f,
			"HorizontalBombs", horizontalBombs, "VerticalBombs", verticalBombs, "SuperBombs", superBombs,
			"TimeBombs", timeBombs, "FerrisWheels", ferrisWheels, "MoveMedian", moveMedian);
	}

	public void EarnStars(int stars, int lifetimeStars)
	{
		log("110_EarnStars", "Stars", stars, "LifetimeStars", lifetimeStars);
	}

	public void GateUnlocked(int gateId, string unlockMethod, int totalStars, int totalCelestialKeys, int totalHearts)
	{
		log("111_GateUnlocked", "GateId", gateId, "UnlockMethod", unlockMethod,
			"TotalStars", totalStars, "TotalCelestialKeys", totalCelestialKeys, "TotalHearts", totalHearts);
	}

	public void ResetTutorialTimeCount()
	{
		// realtimeSinceStartup keeps counting while the game is paused or time-scaled, unlike
		// Time.time.
		tutorialStartTime = Time.realtimeSinceStartup;
	}

	#endregion

	#region Shop and gold

	public void ViewGoldScreen(string fromScreen, int level)
	{
		log("210_ViewGoldScreen", "FromScreen", fromScreen, "LevelNumber", padZeroes(level));
	}

	public void ViewStickScreen(string fromScreen, int level)
	{
		log("211_ViewStickScreen", "FromScreen", fromScreen, "LevelNumber", padZeroes(level));
	}

	public void ViewStuffScreen(string fromScreen, int level)
	{
		log("212_ViewStuffScreen", "FromScreen", fromScreen, "LevelNumber", padZeroes(level));
	}

	public void ViewShopScreen(string fromScreen, int level)
	{
		log("213_ViewShopScreen", "FromScreen", fromScreen, "LevelNumber", padZeroes(level));
	}

	public void BrowseStick(string fromScreen, int level, string stickId)
	{
		log("214_BrowseStick", "FromScreen", fromScreen, "LevelNumber", padZeroes(level), "StickId", stickId);
	}

	public void BrowseStuff(string fromScreen, int level, string stuffId)
	{
		log("215_BrowseStuff", "FromScreen", fromScreen, "LevelNumber", padZeroes(level), "StuffId", stuffId);
	}

	public void BoughtStuff(string fromScreen, int level, string stuffId, int lifetimeOwned, int totalGoldSpent, int price,
		int goldSpentOnThisStuff, int goldSpentOnStuff)
	{
		log("216_BoughtStuff", "FromScreen", fromScreen, "LevelNumber", padZeroes(level), "StuffId", stuffId,
			"LifetimeOwned", lifetimeOwned, "TotalGoldSpent", totalGoldSpent, "Price", price,
			"GoldSpentOnThisStuff", goldSpentOnThisStuff, "GoldSpentOnStuff", goldSpentOnStuff);
	}

	public void SpentGold(string fromScreen, int level, string itemId, int itemCount, int price, int goldLeft, int lifetimeCount)
	{
		log("217_SpentGold", "FromScreen", fromScreen, "LevelNumber", padZeroes(level), "ItemId", itemId,
			"ItemCount", itemCount, "Price", price, "GoldLeft", goldLeft, "LifetimeCount", lifetimeCount);
	}

	public void DumpStuff(string fromScreen, string stuffId, int lifetimeOwned, string reason)
	{
		log("218_DumpStuff", "FromScreen", fromScreen, "StuffId", stuffId, "LifetimeOwned", lifetimeOwned, "Reason", reason);
	}

	public void BoughtExtraSpace(string fromScreen, int level, int timesBought, int storageSize)
	{
		log("219_BoughtExtraSpace", "FromScreen", fromScreen, "LevelNumber", padZeroes(level),
			"TimesBought", timesBought, "StorageSize", storageSize);
	}

	public void BoughtGateUnlock(int gateId, int price)
	{
		log("220_BoughtGateUnlock", "GateId", gateId, "Price", price);
	}

	/// <summary>
	/// Empty offer slots may be passed as null. log sends them as empty strings and does not drop
	/// the parameter.
	/// </summary>
	public void OfferShown(int goldLeft, string offerId, int offerCount, string item1, string item2, string item3, string item4, string item5, string item6)
	{
		log("221_OfferShown", "GoldLeft", goldLeft, "OfferId", offerId, "OfferCount", offerCount,
			"Item1", item1, "Item2", item2, "Item3", item3, "Item4", item4, "Item5", item5, "Item6", item6);
	}

	#endregion

	#region Items

	public void RewardedStick(string stickId, string earnedMethod)
	{
		log("257_RewardedStick", "StickId", stickId, "EarnedMethod", earnedMethod);
	}

	public void RewardedStuff(string stuffId, string earnedMethod, int lifetimeEarned)
	{
		log("258_RewardedStuff", "StuffId", stuffId, "EarnedMethod", earnedMethod, "LifetimeEarned", lifetimeEarned);
	}

	public void ReadyCharge(int level, string stickId, int chargeCost, int totalCharges, int stickUses, int totalStickUses)
	{
		log("259_ReadyCharge", "LevelNumber", padZeroes(level), "StickId", stickId, "ChargeCost", chargeCost,
			"TotalCharges", totalCharges, "StickUses", stickUses, "TotalStickUses", totalStickUses);
	}

	public void UsedCharge(int level, string stickId, int chargeCost, int totalCharges, int stickUses, int totalStickUses)
	{
		log("260_UsedCharge", "LevelNumber", padZeroes(level), "StickId", stickId, "ChargeCost", chargeCost,
			"TotalCharges", totalCharges, "StickUses", stickUses, "TotalStickUses", totalStickUses);
	}

	public void ReadyStuff(int level, string stuffId, int stuffUses, int totalStuffUses)
	{
		log("261_ReadyStuff", "LevelNumber", padZeroes(level), "StuffId", stuffId, "StuffUses", stuffUses, "TotalStuffUses", totalStuffUses);
	}

	public void UsedStuff(int level, string stuffId, int stuffUses, int totalStuffUses)
	{
		log("262_UsedStuff", "LevelNumber", padZeroes(level), "StuffId", stuffId, "StuffUses", stuffUses, "TotalStuffUses", totalStuffUses);
	}

	#endregion

	#region Social, messages, quests

	/// <summary>
	/// The sent event name (301_ViewMessages) differs from this method's name.
	/// </summary>
	public void ViewMessage(int messages, int senders, int daysViewed)
	{
		log("301_ViewMessages", "Messages", messages, "Senders", senders, "DaysViewed", daysViewed);
	}

	public void AcceptMessageAll(int total, int daysAccepted)
	{
		log("302_AcceptMessageAll", "Total", total, "DaysAccepted", daysAccepted);
	}

	public void AcceptMessageSome(int accepted, int total, int daysAccepted)
	{
		log("303_AcceptMessageSome", "Accepted", accepted, "Total", total, "DaysAccepted", daysAccepted);
	}

	public void FBLogIn(string fromScreen, int lifetimeLogins)
	{
		log("308_FBLogin", "FromScreen", fromScreen, "LifetimeLogins", lifetimeLogins);
	}

	public void FBLogOut(string fromScreen, int daysLoggedOut)
	{
		log("309_FBLogout", "FromScreen", fromScreen, "DaysLoggedOut", daysLoggedOut);
	}

	public void GotAhead(int friendsFromPrevious, int lifetimeLeftBehind, int friendsLeftBehind, int friendsAhead)
	{
		log("310_GotAhead", "FriendsFromPrevious", friendsFromPrevious, "LifetimeLeftBehind", lifetimeLeftBehind,
			"FriendsLeftBehind", friendsLeftBehind, "FriendsAhead", friendsAhead);
	}

	public void ViewQuest(int viewsToday, int lifetimeViews, int claimable)
	{
		log("311_ViewQuest", "ViewsToday", viewsToday, "LifetimeViews", lifetimeViews, "Claimable", claimable);
	}

	public void ViewAchievement(int viewsToday, int lifetimeViews)
	{
		log("312_ViewAchievement", "ViewsToday", viewsToday, "LifetimeViews", lifetimeViews);
	}

	#endregion

	/// <summary>
	/// Sends an event with the default parameters and the given name/value pairs.
	/// </summary>
	private void log(string eventName, params object[] nameValuePairs)
	{
		// Starts from the base class's default parameters. A pair with the same name as a default,
		// or as an earlier pair, replaces that value.
		Dictionary<string, string> parameters = getDefaultParameters();
		// Stepping by two while i + 1 < Length means a trailing name with no value is ignored. For
		// example, five items give two pairs.
		for (int i = 0; i + 1 < nameValuePairs.Length; i += 2)
		{
			object value = nameValuePairs[i + 1];
			// Every name must be a string or the cast throws. A null value becomes an empty
			// string, and other values use ToString, so floats follow the current culture's number
			// format.
			parameters[(string)nameValuePairs[i]] = value == null ? string.Empty : value.ToString();
		}
		// The same false flag goes to AnalyticsCenter for every event logged through this class.
		AnalyticsCenter.getInstance().logEventWithParameters(eventName, parameters, false);
	}
}
