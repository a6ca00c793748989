/*
 * Declares two contracts for reporting player activity. IAnalyticsBridge frames events inside a
 * session and can mark an event as timed, which pairs with endTimedEvent under the same name.
 * IAdsEventTracker reports milestones such as app activation, levels, purchases, credit spending,
 * screens and tutorial completion.
 */
using System.Collections.Generic;

public interface IAnalyticsBridge
{
    void startSession();
    void endSession();
    void logEvent(string eventName, bool isTimed);
    void logEventWithParameters(string eventName, Dictionary<string, string> parameters, bool isTimed, bool isDynamic = false);
    void endTimedEvent(string eventName);
    void endTimedEvent(string eventName, Dictionary<string, string> parameters);
}

public interface IAdsEventTracker
{
    void ActivateApp();
    void AchievedLevel(string level);
    void Purchase(string transactionId, string productId, double price);
    void SpentCredits(float value, string contentType, string contentId = null);
    void UnlockAchievement(string description);
    void ViewedScreen(string screenName);
    void ViewedContent(string contentType, string contentId = null, float? price = null);
    void CompletedTutorial();
    void LastLevelRetryCount(int count);
}
