/*
 * Forwards plain, untimed events to the social SDK's event log; timed events, timed-event ends and
 * session calls are dropped.
 */
using System.Collections.Generic;

public class AnalyticsBridge_Facebook : IAnalyticsBridge
{
	public void startSession()
	{  
		//do nothing
	}

	/// <summary>
	/// Timed events are ignored, and the value argument is always 0f.
	/// </summary>
	public void logEvent(string eventName, bool isTimed)
	{ 
		if (isTimed == false)
			PPLSDK.SocialHelper.LogEvent(eventName, null, 0f);
	}

	public void logEventWithParameters (string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
	{
		// Dynamic events are skipped. The string values are copied into an object-valued
		// dictionary because the SDK call takes that type.
		if (isDynamic == true)
			return;

		// convert it to string,object dictionary
		Dictionary<string, object> parametersObj = new Dictionary<string, object>();
		foreach (var parameter in parameters)
		{
			parametersObj.Add(parameter.Key, parameter.Value);
		}

		if (isTimed == false)
			PPLSDK.SocialHelper.LogEvent(eventName, parametersObj, 0f);
	}

	public void endTimedEvent(string eventName)
	{ 
		//do nothing
	}
	
	public void endTimedEvent(string eventName, Dictionary<string, string> parameters)
	{ 
		//do nothing
	}

	public void endSession()
	{
		//do nothing
	}

}
