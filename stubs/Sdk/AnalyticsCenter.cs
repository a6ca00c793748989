// Stand-in for the maker's in-house SDK: AnalyticsCenter, which hands each analytics event to the registered bridges (IAnalyticsBridge).
using System.Collections.Generic;

public class AnalyticsCenter
{
    static AnalyticsCenter instance;

    readonly List<IAnalyticsBridge> bridges = new List<IAnalyticsBridge>();

    public static AnalyticsCenter getInstance()
    {
        if (instance == null)
            instance = new AnalyticsCenter();
        return instance;
    }

    /// <summary>Adds a bridge once and starts its session.</summary>
    public void AddBridge(IAnalyticsBridge bridge)
    {
        if (bridge == null || bridges.Contains(bridge))
            return;
        bridges.Add(bridge);
        bridge.startSession();
    }

    public void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false)
    {
        foreach (IAnalyticsBridge bridge in bridges)
            bridge.logEventWithParameters(eventName, parameters, isTimed, isDynamic);
    }

    public void endTimedEvent(string eventName, Dictionary<string, string> parameters)
    {
        foreach (IAnalyticsBridge bridge in bridges)
            bridge.endTimedEvent(eventName, parameters);
    }
}
