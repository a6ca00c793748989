// Stand-in for Prime31's Flurry analytics plug-in for Android (FlurryAndroid): sessions and events are recorded in memory; nothing leaves the machine.
using System.Collections.Generic;

public static class FlurryAndroid
{
	/// <summary>Every call, one line each, in order (tests read it).</summary>
	public static readonly List<string> Sent = new List<string>();

	public static string ApiKey { get; private set; }

	public static bool InSession { get; private set; }

	public static void onStartSession(string apiKey)
	{
		ApiKey = apiKey;
		InSession = true;
		Sent.Add("onStartSession");
	}

	public static void onEndSession()
	{
		InSession = false;
		Sent.Add("onEndSession");
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Sent.Add("logEvent " + eventName + (isTimed ? " timed" : ""));
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		var pairs = new List<string>();
		if (parameters != null)
			foreach (var pair in parameters)
				pairs.Add(pair.Key + "=" + pair.Value);
		Sent.Add("logEvent " + eventName + (isTimed ? " timed" : "") + " {" + string.Join(", ", pairs) + "}");
	}

	public static void endTimedEvent(string eventName)
	{
		Sent.Add("endTimedEvent " + eventName);
	}
}
