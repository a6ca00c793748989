/*
 * Turns each IAnalyticsBridge call into one or more Debug.Log lines. This shows in the console
 * exactly which event names and parameter pairs the Analytics helpers produce.
 */
using System.Collections.Generic;

//This is an analytics bridge for Unity Editor running in debug mode. It will just print data in your editor console but do nothing else.
public class AnalyticsBridge_Debug_Editor : IAnalyticsBridge
{
	public void startSession()
	{
		UnityEngine.Debug.Log("Analytics session started - Analytics_Bridge_Debug_Editor");
	}

	/// <summary>
	/// Only prints the pairs; nothing is kept.
	/// </summary>
	public void setData(Dictionary<string, string> data)
	{
		UnityEngine.Debug.Log("Analytics data set start - Analytics_Bridge_Debug_Editor");

		foreach(var item in data)
		{
			UnityEngine.Debug.Log("Data pair: " + item.Key + ", " + item.Value);
		}

		UnityEngine.Debug.Log("Analytics data set finish - Analytics_Bridge_Debug_Editor");
	}

	public void logEvent(string eventName, bool isTimed)
	{
		UnityEngine.Debug.Log("Analytics log event - " + eventName + ", isTimed:" + isTimed);
	}

	/// <summary>
	/// Unlike the device bridges, this one ignores isDynamic, so the per-level 90x events are
	/// printed too. Each pair gets a leading separator, so A:1 and B:2 print as "Analytics
	/// parameters - , A:1, B:2".
	/// </summary>
	public void logEventWithParameters (string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
	{
		UnityEngine.Debug.Log("Analytics log event - " + eventName + ", isTimed:" + isTimed);

		string result = string.Empty;

		foreach (var parameter in parameters)
			result += ", " + parameter.Key + ":" + parameter.Value;

		UnityEngine.Debug.Log("Analytics parameters - " + result);
	}

	public void endTimedEvent(string eventName)
	{
		UnityEngine.Debug.Log("Analytics end timed event - " + eventName);
	}
	
	public void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{
		UnityEngine.Debug.Log("Analytics end timed event - " + eventName);
		
		string result = string.Empty;
		
		foreach (var parameter in parameters)
			result += ", " + parameter.Key + ":" + parameter.Value;
		
		UnityEngine.Debug.Log("Analytics parameters - " + result);
	}

	public void endSession()
	{
		UnityEngine.Debug.Log("Analytics session ended - Analytics_Bridge_Debug_Editor");
	}

}
