// Stand-in for the AppsFlyer SDK (AppsFlyer): tracking calls are recorded in memory; nothing leaves the machine.
using System.Collections.Generic;

public static class AppsFlyer
{
	/// <summary>Every tracking call, one line each, in order (tests read it).</summary>
	public static readonly List<string> Sent = new List<string>();

	public static string AppsFlyerKey { get; private set; }

	public static string AppID { get; private set; }

	public static void setAppsFlyerKey(string key)
	{
		AppsFlyerKey = key;
	}

	public static void setAppID(string appID)
	{
		AppID = appID;
	}

	public static void trackAppLaunch()
	{
		Sent.Add("trackAppLaunch");
	}

	public static void trackEvent(string eventName, string eventValue)
	{
		Sent.Add("trackEvent " + eventName + (string.IsNullOrEmpty(eventValue) ? "" : " " + eventValue));
	}
}
