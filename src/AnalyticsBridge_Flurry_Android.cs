/*
 * Sends analytics to Flurry on Android, but only in non-debug builds. setData must run before
 * startSession so that the API key is set.
 */
using System;
using System.Collections.Generic;

public class AnalyticsBridge_Flurry_Android : IAnalyticsBridge
{
	private string APIKey;

	public void startSession()
	{
		if (!UnityEngine.Debug.isDebugBuild)
			FlurryAndroid.onStartSession(APIKey);
	}
	
	public void setData(Dictionary<string, string> data)
	{
		// The indexer throws KeyNotFoundException when data has no APIKey entry.
		APIKey = data["APIKey"];
	}

	public void logEvent(string eventName, bool isTimed)
	{
		if (!UnityEngine.Debug.isDebugBuild)
			FlurryAndroid.logEvent(eventName, isTimed);
	}

	public void logEventWithParameters (string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
	{
		if (isDynamic == true)
			return;

		// The count check runs before the debug-build test, so an event with more than ten
		// parameters throws even in debug builds. Dynamic events return before the check.
		if (parameters.Count > 10)
			throw new Exception("Parameters for Flurry Analytics exceeded. Max is 10 parameters.");

		if (!UnityEngine.Debug.isDebugBuild)
			FlurryAndroid.logEvent(eventName, parameters, isTimed);
	}

	public void endTimedEvent(string eventName)
	{ 
		if (!UnityEngine.Debug.isDebugBuild)
			FlurryAndroid.endTimedEvent(eventName);
	}
	
	public void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{ 
		// The parameters are not passed on; Flurry receives only the event name.
		if (!UnityEngine.Debug.isDebugBuild)
			FlurryAndroid.endTimedEvent(eventName);
	}

	public void endSession()
	{
		if (!UnityEngine.Debug.isDebugBuild)
			FlurryAndroid.onEndSession();
	}
}
