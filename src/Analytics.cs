/*
 * Builds the game's analytics events and sends them through AnalyticsCenter.getInstance(). Each
 * public helper starts from getDefaultParameters, which packs the Facebook ID, install date,
 * device model, furthest unlocked level and device ID into one JSON-string parameter. It then adds
 * event-specific keys and logs one or more named events. One-time variants (first play, first
 * heart-out, first success, first gold purchase) are gated by marker keys in PersistentStorage,
 * with the return value of SetStringIfNotExist used as the first-time flag. PlayLevel records the
 * level number and type, which the later level-result, heart-out and board-action events read, so
 * it has to run first. Timed events are started and ended in pairs under identical names:
 * OpenAppFresh with FirstAction, and the Start/End call methods with each other.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonFx.Json;
using System.Text.RegularExpressions;

public class Analytics
{
	/// <summary>
	/// Only PermaShopScreen, GoldScreen, CreditsScreen, EULAScreen and SupportScreen produce events
	/// in ViewScreen. Other values serve as FromScreen labels, whose text comes from the member
	/// name via ToString, so renaming a member changes the reported value.
	/// </summary>
	public enum ScreenType
	{ 
		GoldScreen,
		CreditsScreen,
		EULAScreen,
		SupportScreen,
		PermaShopScreen,
		LevelEndScreen,
		MapScreen,
		SettingsScreen,
		ComingSoonScreen,
		GameScreen,
		PauseScreen,
		LoadingScreen,
		HeartRefillScreen,
		GateUnlockScreen,
		BriefScreen,
	}

	/// <summary>
	/// ViralAction logs each member's name with the Action_ prefix removed, so renaming a member
	/// renames its event.
	/// </summary>
	public enum ViralActionType
	{ 
		Action_304_RequestHeart,
		Action_305_SendMove,
		Action_306_SendHeart,
		Action_310_RequestPassport,
	}

	/// <summary>
	/// Set only by PlayLevel. Until PlayLevel has run, the level reads as 0 (sent as "000") and the
	/// type is null.
	/// </summary>
	protected int _lastLevelStarted;
	protected string _lastLevelType;
	
	public Analytics()
	{
    }

	#region Parameter getters

	// levels up to and includes this one are all unlocked. Not necessarily completed
	protected string getFurthestLevel()
	{ 
		// Falls back to "001" when no progress controller exists yet. Otherwise the last unlocked
		// node ID is zero-padded to three digits, so 7 becomes "007" and 1234 stays "1234".
		if (UserProgressHandler.GetInstance().Controller == null) 
			return "001";

		return UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId().ToString("D3");
	}

	protected string getDeviceModel()
	{
		return SystemInfo.deviceModel;
	}

	protected string getInstallDate()
	{
		// The install date is stamped lazily: the first call that finds nothing stored records
		// today's UTC date, and later calls return that stored value.
		string installDate = PersistentStorage.GetString("InstallDate");
		if (string.IsNullOrEmpty(installDate))
		{ 
			installDate = DateTime.UtcNow.ToString("yyyy/MM/dd");
			PersistentStorage.SetStringIfNotExist("InstallDate", installDate);
		}

		return installDate;
	}

	protected string getFacebookID()
	{
    	// Empty when not logged in, so the key is still present in the JSON blob.
    	return PPLSDK.IsLoggedIn ? PPLSDK.SocialUserId : string.Empty;
	}

	/// <summary>
	/// Virtual so a subclass can report a different device identifier.
	/// </summary>
	protected virtual string getDeviceId()
	{
		return SystemInfo.deviceUniqueIdentifier;
	}

	protected Dictionary<string, string> getDefaultParamForJson()
	{ 
		// These keys become fields inside the JSON blob rather than separate event parameters.
		// Every getter runs on every event, so the install date and furthest level are read fresh
		// each time.
		Dictionary<string, string> dictionaryJson = new Dictionary<string, string> {
			{"FacebookID", getFacebookID()},
			{"InstallDate", getInstallDate()},
			{"DeviceModel", getDeviceModel()},
			{"FurthestLevel", getFurthestLevel()},
			{"UnityDeviceId", getDeviceId()},
		};
		return dictionaryJson;
	}

	/// <summary>
	/// All default details go into a single "IxrarexAnalytics" parameter, so they count as one
	/// entry toward the ten-parameter limit the Flurry bridge enforces.
	/// </summary>
	protected Dictionary<string, string> getDefaultParameters()
	{
		Dictionary<string, string> json = getDefaultParamForJson();
		string stringJson = JsonWriter.Serialize(json);
		
		Dictionary<string, string> dictionary = new Dictionary<string, string> { 
			{"IxrarexAnalytics", stringJson }
		};
		return dictionary;
	}

	#endregion


	#region Event helpers

	public void PlayLevel(int levelnumber, string levelType, int goal, bool retrying = false, ScreenType fromscreen = ScreenType.MapScreen)
	{ 	
		// The marker key is per level, so IsFirstTime is true only on the first PlayLevel for that
		// level number; the same flag also gates 104_LevelPlayFirst below.
		bool isFirstTime = PersistentStorage.SetStringIfNotExist("001_PlayLevel" + levelnumber, string.Empty);

		var parameters = getDefaultParameters();
		parameters.Add("LevelNumber", padZeroes(levelnumber));
		parameters.Add("IsFirstTime", isFirstTime.ToString());

		AnalyticsCenter.getInstance().logEventWithParameters("001_PlayLevel", parameters, false);
		// The 90x events carry the padded level number in their name and pass isDynamic true,
		// which makes the Facebook, Flurry and InMobi bridges skip them.
		AnalyticsCenter.getInstance().logEventWithParameters("901_PlayLevel_" + padZeroes(levelnumber), parameters, false, true);

		if (retrying)
		{
			// IsFirstTime is dropped and FromScreen is added, so the retry events carry the blob,
			// LevelNumber and FromScreen. Any screen other than MapScreen is reported as
			// LevelEndScreen.
			parameters.Remove("IsFirstTime");
			if (fromscreen == ScreenType.MapScreen)
				parameters.Add("FromScreen", "MapScreen");
			else
				parameters.Add("FromScreen", "LevelEndScreen");

			AnalyticsCenter.getInstance().logEventWithParameters("002_RetryLevel", parameters, false);
			AnalyticsCenter.getInstance().logEventWithParameters("902_RetryLevel_" + padZeroes(levelnumber), parameters, false, true);
		}

		if (isFirstTime)
		{
			// When a retry is also a first play, IsFirstTime is already gone and Remove just
			// returns false, so 104_LevelPlayFirst then also carries FromScreen.
			parameters.Remove("IsFirstTime");
			AnalyticsCenter.getInstance().logEventWithParameters("104_LevelPlayFirst", parameters, false);
		}
		

		// Stored after the events so that the following level-result, heart-out and board-action
		// events report this level.
		_lastLevelStarted = levelnumber;
		_lastLevelType = levelType;
	}

	public void VisitLink(ScreenType fromScreen)
	{
		var parameters = getDefaultParameters();

		// Screens other than these two add no FromScreen key.
		if (fromScreen == ScreenType.SettingsScreen)
			parameters.Add("FromScreen", "SettingsScreen");
		else if (fromScreen == ScreenType.ComingSoonScreen)
			parameters.Add("FromScreen", "ComingSoonScreen");

		AnalyticsCenter.getInstance().logEventWithParameters("003_VisitFacebook", parameters, false);
	}

	public void HeartOut()
	{ 
		var parameters = getDefaultParameters();
		parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
		
		// The HeartOut marker is shared by all levels, so 004_HeartOutFirst is logged only on the
		// call that first creates it, while 005_HeartOut is logged on every call.
		if (PersistentStorage.SetStringIfNotExist("HeartOut", string.Empty))
			AnalyticsCenter.getInstance().logEventWithParameters("004_HeartOutFirst", parameters, false);

		AnalyticsCenter.getInstance().logEventWithParameters("005_HeartOut", parameters, false);
	}

	public void OpenApp()
	{
		bool doTrack = true;
		// Compares calendar days in UTC. If the stored date is today or later, nothing is logged;
		// if it is earlier, 006_DailyActive is logged and today is stored, so the event fires at
		// most once per day.
		DateTime currentSessionDate = DateTime.UtcNow.Date;
		string dateString = PersistentStorage.GetString("Analytics_LastSessionDate");
		
		try 
		{			
			DateTime lastSessionDate = DateTime.Parse(dateString);
			
			if (currentSessionDate.CompareTo(lastSessionDate) <= 0 || currentSessionDate == lastSessionDate.Date)
				doTrack = false;
		}
		catch (FormatException fex)
		{
			// An unparsable stored value is overwritten with today, but doTrack stays true, so
			// this run still logs 006_DailyActive and stores today again.
			dateString = currentSessionDate.ToString();
			PersistentStorage.SetString("Analytics_LastSessionDate", dateString);
		}

		if (doTrack)
		{
			AnalyticsCenter.getInstance().logEventWithParameters("006_DailyActive", getDefaultParameters(), false);
			PersistentStorage.SetString("Analytics_LastSessionDate", currentSessionDate.ToString() );
		}
	}
	
	public void OpenAppFresh()
	{ 
		// Both events start as timed (third argument true). 007 is started again on each fresh
		// open until FirstAction has written the FirstInteract marker.
		if (!PersistentStorage.Exists("FirstInteract"))
			AnalyticsCenter.getInstance().logEventWithParameters("007_InitTimeToInteractFirst", getDefaultParameters(), true);
		
		AnalyticsCenter.getInstance().logEventWithParameters("008_InitTimeToInteract", getDefaultParameters(), true);
	}

	public void FirstAction()
	{
		// Ends 007_InitTimeToInteractFirst only on the very first interaction
		if (PersistentStorage.SetStringIfNotExist("FirstInteract", string.Empty))
			AnalyticsCenter.getInstance().endTimedEvent("007_InitTimeToInteractFirst", getDefaultParameters());

		// This will always end 008_InitTimeToInteract
		AnalyticsCenter.getInstance().endTimedEvent("008_InitTimeToInteract", getDefaultParameters());
	}
	
	protected string extractURLForEventNaming(string CallID, string method)
	{
		// The inner pass turns each /digits/ into // and the outer pass turns any remaining
		// /digits into /, so numeric IDs do not create separate event names. For example,
		// "api/users/42/items?x=1" with GET gives "api/users//items_GET", and "api/level/5" gives
		// "api/level/_GET".
		string extractedURL = Regex.Replace(Regex.Replace(CallID, @"/\d+/", "//"), @"/\d+", "/");
		int questioMarkIndex = extractedURL.IndexOf('?');
		
		if (questioMarkIndex != -1)
			extractedURL = extractedURL.Remove(questioMarkIndex);
		
		extractedURL = extractedURL + "_" + method;

		return extractedURL;
	}

	public void StartBackendAPICall(string CallID, string method = "GET")
	{
		// The end call must pass the same CallID and method, so that the derived name matches and
		// the timed event closes.
		string eventName = extractURLForEventNaming(CallID, method); 
		Dictionary<string, string> parameters = getDefaultParameters();
		AnalyticsCenter.getInstance().logEventWithParameters("020_ServerAPICall_" + eventName, parameters, true);
	}

	public void EndBackendAPICall(string CallID, string method = "GET")
	{
		string eventName = extractURLForEventNaming(CallID, method); 
		Dictionary<string, string> parameters = getDefaultParameters();
		AnalyticsCenter.getInstance().endTimedEvent("020_ServerAPICall_" + eventName, parameters);
	}

	public void Start3rdPartyCall(string CallID)
	{
		Dictionary<string, string> parameters = getDefaultParameters();
		// The third-party CallID is used as given, without stripping numeric segments, so the
		// start and end calls must pass identical strings.
		AnalyticsCenter.getInstance().logEventWithParameters("021_ThirdPartyAPICall_" + CallID, parameters, true);
	}

	public void End3rdPartyCall(string CallID)
	{
		Dictionary<string, string> parameters = getDefaultParameters();
		AnalyticsCenter.getInstance().endTimedEvent("021_ThirdPartyAPICall_" + CallID, parameters);
	}

	public void LevelSuccess(int score, int movesUsed, string moveConstraint, int playCount = 0)
	{
		var parameters = getDefaultParameters();
		parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
		parameters.Add("Result", "Success");

		// Duplicated for easier querying. We might remove this later due to complexity/variance.
		AnalyticsCenter.getInstance().logEventWithParameters("103_LevelPlayed", parameters, false);

		// Result is removed before the success details are added. At most seven keys end up in the
		// dictionary: the blob, LevelNumber, LevelType, Score, MovesUsed, MoveConstraint and
		// PlayCount.
		parameters.Remove("Result");		
		parameters.Add("LevelType", _lastLevelType);
		parameters.Add("Score", score.ToString());
		parameters.Add("MovesUsed", movesUsed.ToString());
		parameters.Add("MoveConstraint", moveConstraint);

		AnalyticsCenter.getInstance().logEventWithParameters("101_LevelSuccess", parameters, false);
		
		// Marks the first success per padded level number. PlayCount is added only here, so on
		// that first success the 903 event below carries PlayCount as well.
		if (PersistentStorage.SetStringIfNotExist("LevelSuccessFirst_" + padZeroes(_lastLevelStarted), string.Empty))
		{
			parameters.Add("PlayCount", playCount.ToString());
			
			AnalyticsCenter.getInstance().logEventWithParameters("105_LevelSuccessFirst", parameters, false);
		}
		
		AnalyticsCenter.getInstance().logEventWithParameters("903_LevelSuccess_" + padZeroes(_lastLevelStarted), parameters, false, true);
	}

	public void LevelFailed(int score, float percentComplete)
	{	
		var parameters = getDefaultParameters();
		parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
		parameters.Add("Result", "Failure");
		
		// Duplicated for easier querying. We might remove this later due to complexity/variance.
		AnalyticsCenter.getInstance().logEventWithParameters("103_LevelPlayed", parameters, false);

		parameters.Remove("Result");		
		parameters.Add("LevelType", _lastLevelType);
		parameters.Add("Score", score.ToString());
		// Sent as a percentage, so 0.75 becomes "75".
		parameters.Add("PercentComplete", (percentComplete * 100).ToString());
		
		AnalyticsCenter.getInstance().logEventWithParameters("102_LevelFailed", parameters, false);
		AnalyticsCenter.getInstance().logEventWithParameters("904_LevelFailed_" + padZeroes(_lastLevelStarted), parameters, false, true);
	}

	public void ViewScreen(ScreenType type, ScreenType fromScreen)
	{ 
		var parameters = getDefaultParameters();

		// Only these five screen types log anything; any other type returns without an event.
		if (type == ScreenType.PermaShopScreen)
		{
			AnalyticsCenter.getInstance().logEventWithParameters("201_ViewPermaShop", parameters, false);
		}
		else if (type == ScreenType.GoldScreen)
		{
			parameters.Add("FromScreen", fromScreen.ToString());
			
			AnalyticsCenter.getInstance().logEventWithParameters("202_ViewGoldShop", parameters, false);
		}
		else if (type == ScreenType.CreditsScreen)
		{
			AnalyticsCenter.getInstance().logEventWithParameters("401_ViewCredits", parameters, false);
		}
		else if (type == ScreenType.EULAScreen)
		{
			AnalyticsCenter.getInstance().logEventWithParameters("402_ViewEULA", parameters, false);
		}
		else if (type == ScreenType.SupportScreen)
		{
			AnalyticsCenter.getInstance().logEventWithParameters("403_ViewSupport", parameters, false);
		}
	}

	public void GetGold(int goldamount, ScreenType fromScreen)
	{ 	
		var parameters = getDefaultParameters();
		// ProductID holds the gold amount, and the amount is also part of the per-pack event name,
		// so 500 gives 208_GetGold_Pack_500.
		parameters.Add("ProductID", goldamount.ToString());
		parameters.Add("FromScreen", fromScreen.ToString());

		AnalyticsCenter.getInstance().logEventWithParameters("203_GetGold", parameters, false);
		AnalyticsCenter.getInstance().logEventWithParameters("208_GetGold_Pack_" + goldamount, parameters, false);		

		// The marker key limits 206_GetGoldFirst to the call that first creates it.
		if (PersistentStorage.SetStringIfNotExist("FirstGoldPurchaseDone", string.Empty))
			AnalyticsCenter.getInstance().logEventWithParameters("206_GetGoldFirst", parameters, false);
	}

	public void GameBoardAction(string type)
	{ 
		var parameters = getDefaultParameters();
		parameters.Add("LevelNumber", padZeroes(_lastLevelStarted));
		parameters.Add("ActionID", type);

		AnalyticsCenter.getInstance().logEventWithParameters("120_GameBoardAction", parameters, false);
	}


	public void SelectItem(string itemName)
	{
		Dictionary<string, string> parameters = getDefaultParameters();
		parameters.Add("ItemID", itemName);

		AnalyticsCenter.getInstance().logEventWithParameters("255_SelectItem", parameters, false);
	}

	public void SelectGold(int goldamount) 
	{
		var parameters = getDefaultParameters();
		parameters.Add("ProductID", goldamount.ToString());

		AnalyticsCenter.getInstance().logEventWithParameters("207_SelectGold_Pack_" + goldamount, parameters, false);
	}

	public void GetItem(string itemName) 
	{	
		Dictionary<string, string> parameters = getDefaultParameters();
		parameters.Add("ItemID", itemName);

		AnalyticsCenter.getInstance().logEventWithParameters("256_GetItem", parameters, false);
	}

	public void ViewMessage()
	{	
		AnalyticsCenter.getInstance().logEventWithParameters("301_ViewMessages", getDefaultParameters(), false);
	}
	
	public void AcceptMessage(bool allOfThem)
	{
		if (allOfThem)
			AnalyticsCenter.getInstance().logEventWithParameters("302_AcceptMessageAll", getDefaultParameters(), false);
		else
			AnalyticsCenter.getInstance().logEventWithParameters("303_AcceptMessageSome", getDefaultParameters(), false);
	}

	public void FBLogin()
	{
		// 307_FBLoginFirst is logged only while no FBFirstTimeEver key is stored. Both login
		// events are started as timed.
		if (!PersistentStorage.Exists("FBFirstTimeEver"))
			AnalyticsCenter.getInstance().logEventWithParameters("307_FBLoginFirst", getDefaultParameters(), true);
		
		AnalyticsCenter.getInstance().logEventWithParameters("308_FBLogin", getDefaultParameters(), true);
	}
	
	public void FBLogout()
	{
		AnalyticsCenter.getInstance().logEventWithParameters("309_FBLogout", getDefaultParameters(), true);
	}
	
	public void ViralAction(ViralActionType type)
	{
		// For example, Action_305_SendMove becomes the event name 305_SendMove.
		string analyticsEventName = type.ToString().Replace("Action_", string.Empty);
		AnalyticsCenter.getInstance().logEventWithParameters(analyticsEventName, getDefaultParameters(), false);
	}

	#endregion

	#region Utilities

	protected string padZeroes(int value)
	{
		// Pads to at least three digits: 5 becomes "005", 42 becomes "042", and 1234 is left as
		// "1234".
		return value.ToString("D3");
	}

	#endregion
}
