/*
 * Sends analytics to InMobi on Android in every build type. Untimed events become tagged events,
 * and timed events become sections that endTimedEvent closes.
 */
using System.Collections.Generic;

class AnalyticsBridge_InMobi_Android : IAnalyticsBridge
{
	private string APIKey;

    public void startSession()
    {
        // Initialization uses APIKey, so setData has to run before this.
        InMobiAndroid.initialize(APIKey);
        InMobiAndroid.startSessionManually(null);
    }

    public void setData(Dictionary<string, string> data)
    {
        APIKey = data["APIKey"];
    }

    public void logEvent(string eventName, bool isTimed)
    {
        if (isTimed == false)
            InMobiAndroid.tagEvent(eventName, null);
        else
            InMobiAndroid.beginSection(eventName, null);
    }

    public void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
    {
        // Dynamic events are dropped before they reach InMobi.
        if (isDynamic == true)
            return;

        if (isTimed == false)
            InMobiAndroid.tagEvent(eventName, parameters);
        else 
            InMobiAndroid.beginSection(eventName, parameters);
    }

    public void endTimedEvent(string eventName)
    {
        InMobiAndroid.endSection(eventName, null);
    }

    public void endTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        InMobiAndroid.endSection(eventName, parameters);
    }

    public void endSession()
    {
        InMobiAndroid.endSessionManually(null);
    }
}
