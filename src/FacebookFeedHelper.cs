/*
 * Builds and posts social story feeds for game events. Each public Post method returns early
 * unless the player has a valid logged-in session. It then calls a private builder, which puts
 * together a story URL from the host's base path, the title-cased and space-stripped player name,
 * the event details and the app id. The builder escapes that URL and wraps it in a one-entry
 * dictionary keyed by the story object type, which is passed to PostActivityFeed with an action
 * name. Image names are first checked with a blocking HEAD request against one of two asset
 * folders, and "Default" replaces any that cannot be reached.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FacebookFeedHelper
{
	
	public enum BombName
	{
		cross,
		horizontal,
		super,
		surround,
		vertical
	}
	public const string AUTOFEED_IMAGE_URL = "http://assets.studio.example/jewelcubes/images/autofeeds/";

	public const string AUTOFEED_BoardIMAGE_URL = "http://assets.studio.example/jewelcubes/images/boards/";

	/// <summary>
	/// Rebuilt from PPLSDK.HostName on every access, so a host change takes effect on the next
	/// post.
	/// </summary>
	private static string baseUrl {
		get {
			return PPLSDK.HostName + "/open_graph/stories/jewelcubes/";
		}
	}
	/// <summary>
	/// Recomputed on each access, so the current social name is title-cased and stripped of spaces
	/// each time.
	/// </summary>
	private static string playerName {
		get {
			return removeSpace(PPLSDK.SocialName);
		}
	}
	

	/// <summary>
	/// Stands in for any image that cannot be found and for tiers outside the known range.
	/// </summary>
	const string DEFAULT_IMAGENAME                  = "Default";

	public static void PostCompleteQuest(string questName,int tier)
	{
		if(!PPLSDK.IsLoggedInWithValidSession)
			return;

		string medalName = GetMedalNameFromTier(tier);
		Dictionary<string,string> parameter = getPostCompleteQuestParam(questName,medalName,true);
		PPLSDK.SocialHelper.PostActivityFeed("jewelcubes:complete", parameter);
	}
	/// <summary>
	/// Tiers 1 to 6 map to medal image names, for example tier 3 gives "Bronze_Medal", while 0, 7
	/// or a negative tier gives "Default".
	/// </summary>
	public static string GetMedalNameFromTier(int tierLevel)
	{
		switch(tierLevel)
		{
		case 1:
			return "Wood_Medal";
		case 2:
			return "Stone_Medal";
		case 3:
			return "Bronze_Medal";
		case 4:
			return "Silver_Medal";
		case 5:
			return "Gold_Medal";
		case 6:
			return "Diamond_Medal";
		default:
			return DEFAULT_IMAGENAME;
		}
	}
	public static void PostCompleteAchievement(string questName,string itemName)
	{
		if(!PPLSDK.IsLoggedInWithValidSession)
			return;

		Dictionary<string,string> parameter = getPostCompleteQuestParam(questName,itemName,false);
		PPLSDK.SocialHelper.PostActivityFeed("jewelcubes:complete", parameter);
	}
	private static Dictionary<string,string> getPostCompleteQuestParam(string questName,string itemName,bool isQuest)
	{
		string url = string.Empty;
		// The image is checked with the item name exactly as passed, before any title-casing or
		// space removal.
		string modifiedItemName = getAndCheckImageForFacebookFeed(itemName,false);
		questName = removeSpace(questName);
		itemName = removeSpace(itemName);
		if(isQuest)
		{
			// Quest stories send the name as questName under the "quest" key, while achievements
			// send it as achievementName under the "challenge" key.
			url = enCodeText(baseUrl+"completed_quest?playerName="+playerName+"&questName="+questName+"&itemName="+modifiedItemName+"&app_id="+FB.AppId);
			return new Dictionary<string,string>{{"quest",url}};
		}
		else
		{
			url = enCodeText(baseUrl+"completed_challenge?playerName="+playerName+"&achievementName="+questName+"&itemName="+modifiedItemName+"&app_id="+FB.AppId);
			return new Dictionary<string,string>{{"challenge",url}};
		}
		
	}
	public static void PostUnlockChapter(int chapterNumber)
	{
		if(!PPLSDK.IsLoggedInWithValidSession)
			return;

		Dictionary<string,string> parameter = getPostUnlockChapter(chapterNumber);
		PPLSDK.SocialHelper.PostActivityFeed("jewelcubes:bring_light_to", parameter);
	}
	private static Dictionary<string,string> getPostUnlockChapter(int chapterNumber)
	{
		string url = string.Empty;
		string chapterName = string.Empty;
		// Chapter 2, for example, looks for chapter2.png and falls back to "Default" if that file
		// is not reachable.
		string chapterImageName = "chapter"+chapterNumber;
		chapterImageName = getAndCheckImageForFacebookFeed(chapterImageName,false);
		
		// When no localized "ChapterN" entry exists, a fixed name is used, which is sent as
		// "GlitterGrassland" after space removal.
		if(Localization.CheckFieldName("Chapter"+chapterNumber))
		{
			chapterName = Localization.T("Chapter"+chapterNumber);
		}
		else
		{
			chapterName = "Glitter Grassland";
		}	
		
		chapterName = removeSpace(chapterName);
		
		url = enCodeText(baseUrl+"bring_the_light?playerName="+playerName+"&chapterName="+chapterName+"&chapterImg="+chapterImageName+"&app_id="+FB.AppId);
		return new Dictionary<string,string>{{"kingdom",url}};
	}
	public static void PostAcquireStick(string stickName)
	{
		if(!PPLSDK.IsLoggedInWithValidSession)
			return;

		Dictionary<string,string> parameter = getPostAcquireStickParam(stickName);
		PPLSDK.SocialHelper.PostActivityFeed("jewelcubes:acquire", parameter);
	}
	private static Dictionary<string,string> getPostAcquireStickParam(string stickName)
	{
		// The image name keeps word breaks as underscores while the displayed name drops them, so
		// "magic stick" gives image "magic_stick" and name "MagicStick".
		string imageName = stickName.Replace(" ","_");
		stickName = removeSpace(stickName);
		imageName = getAndCheckImageForFacebookFeed(imageName,false);
		
		string url = enCodeText(baseUrl+"acquire?playerName="+playerName+"&stickName="+stickName+"&stickImage="+imageName+"&app_id="+FB.AppId);
		return new Dictionary<string,string>{{"stick",url}};
	}
	public static void PostPassPlayer(string friendName,string friendId)
	{
		if(!PPLSDK.IsLoggedInWithValidSession)
			return;

		Dictionary<string,string> parameter = getPassPlayerParam(friendName,friendId);
		PPLSDK.SocialHelper.PostActivityFeed("jewelcubes:outpace", parameter);
	}
	private static Dictionary<string,string> getPassPlayerParam(string friendName,string friendId)
	{
		friendName = removeSpace(friendName);
		// The friend id goes into the query unmodified, while the friend name is title-cased and
		// stripped of spaces.
		string url = enCodeText(baseUrl+"passed_friend?playerName="+playerName+"&friendName="+friendName+"&friendFbId="+friendId+"&app_id="+FB.AppId);
		return new Dictionary<string,string>{{"profile",url}};
	}
	public static void PostCompleteLevel(int levelNo,int starGained)
	{
		if(!PPLSDK.IsLoggedInWithValidSession)
			return;

		Dictionary<string,string> parameter = getLevelCompleteParam(levelNo,starGained);
		PPLSDK.SocialHelper.PostActivityFeed("jewelcubes:cleanse", parameter);
	}
	private static Dictionary<string,string> getLevelCompleteParam(int levelNo,int starGained)
	{
		// Level images are looked up in the boards folder, so level 12 checks Board12.png there.
		string imageName = "Board"+levelNo;
		imageName = getAndCheckImageForFacebookFeed(imageName,true);
		
		string url = enCodeText(baseUrl+"level_completed?playerName="+playerName+"&levelNo="+levelNo+"&imageName="+imageName+"&app_id="+FB.AppId);
		return new Dictionary<string,string>{{"level",url}};
	}
	public static void PostCompleteBossLevel(int levelNo)
	{
		if(!PPLSDK.IsLoggedInWithValidSession)
			return;

		Dictionary<string,string> parameter = getBossLevelCompleteParam(levelNo);
		PPLSDK.SocialHelper.PostActivityFeed("jewelcubes:free", parameter);
	}
	private static Dictionary<string,string> getBossLevelCompleteParam(int levelNo)
	{
		string imageName = string.Empty;
		string bossName = string.Empty;
		
		if(Localization.CheckFieldName("Level"+levelNo+"BossName"))
		{
			bossName = Localization.T("Level"+levelNo+"BossName");
		}
		else
		{
			bossName = "Green Gem King";
		}	
		
		// The first word of the boss name picks the image, so "Green Gem King" gives
		// "GemKing_Green", falling back to "Default" if no such file is reachable.
		string tempBossName = bossName.Split(' ')[0];
		
		imageName = "GemKing_"+tempBossName;
		
		bossName = removeSpace(bossName);
		
		imageName = getAndCheckImageForFacebookFeed(imageName,false);
		
		string url = enCodeText(baseUrl+"boss_level_completed?playerName="+playerName+"&levelNo="+levelNo+"&bossName="+bossName+"&bossImage="+imageName+"&app_id="+FB.AppId);
		return new Dictionary<string,string>{{"the_gem_king",url}}; ;
	}
	/// <summary>
	/// The flag picks the folder, boards for level stories and autofeeds otherwise. The name comes
	/// back unchanged when the PNG responds, and as "Default" otherwise.
	/// </summary>
	private static string getAndCheckImageForFacebookFeed(string imageName,bool isCompleteLevelFeed)
	{
		string tempImageUrl = string.Empty;
		if(!isCompleteLevelFeed)
		{
			tempImageUrl = AUTOFEED_IMAGE_URL+imageName+".png";
		}
		else
		{
			tempImageUrl = AUTOFEED_BoardIMAGE_URL+imageName+".png";	
		}
		if(webFileExists(tempImageUrl))
		{
			return imageName;
		}
		return DEFAULT_IMAGENAME;
	}
	/// <summary>
	/// Runs the same reachability check as the image lookup, but returns the result as a bool for
	/// callers outside this class.
	/// </summary>
	public static bool CheckIsFacebookImageFeedExist(string imageName,bool isCompleteLevelFeed)
	{
		string tempImageUrl = string.Empty;
		if(!isCompleteLevelFeed)
		{
			tempImageUrl = AUTOFEED_IMAGE_URL+imageName+".png";
		}
		else
		{
			tempImageUrl = AUTOFEED_BoardIMAGE_URL+imageName+".png";	
		}
		if(webFileExists(tempImageUrl))
		{
			return true;
		}
		return false;
	}

	/// <summary>
	/// Sends a blocking HEAD request on the calling thread, so each story post waits on the network,
	/// for 3 seconds at most, before posting. Any exception, including a 404 or a timeout, counts as
	/// missing.
	/// </summary>
	private static bool webFileExists(string uri) 
	{ 
		long tmpLength = -1; 
		System.Net.WebRequest tmpRequest = System.Net.WebRequest.Create(uri); 
		tmpRequest.Method = "HEAD"; 
		tmpRequest.Timeout = 3000;
		System.Net.WebResponse tmpResponse = null; 
		try 
		{ 
			tmpResponse = tmpRequest.GetResponse(); 
		} 
		catch 
		{ 
			tmpResponse = null; 
			return false; 
		} 
		// Any response that arrives counts as existing. Closing it releases the underlying
		// connection.
		if (tmpResponse != null) 
		{
			long.TryParse(tmpResponse.Headers.Get("Content-Length"), out tmpLength); 
			tmpResponse.Close();
		}
		return true;
	}

	private static string enCodeText(string input)
	{
		// EscapeUriString leaves '+', '&' and '?' as they are, so the query separators survive.
		// '+' is encoded separately so that a plus sign in a name is not decoded as a space.
		return System.Uri.EscapeUriString( input).Replace("+","%2B");
	}
	private static string removeSpace(string input)
	{
		// Title-casing follows the current thread's culture and leaves all-uppercase words as they
		// are. For example, "green gem king" becomes "GreenGemKing".
		System.Globalization.CultureInfo cultureInfo = System.Threading.Thread.CurrentThread.CurrentCulture;
		System.Globalization.TextInfo textInfo = cultureInfo.TextInfo;
		input = textInfo.ToTitleCase(input);
		input = input.Replace(" ",string.Empty);
		return input;
	}
}
