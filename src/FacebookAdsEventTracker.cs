/*
 * Maps game milestones onto Facebook App Events. It uses the standard fb_mobile_* event names
 * where one exists and custom names such as ViewScreen and LastLevelRetryCount otherwise. Each
 * method builds its parameter dictionary first and logs only if FB.IsInitialized, so this class
 * makes no call when the SDK is not ready.
 */
using System.Collections.Generic;

public class FacebookAdsEventTracker : IAdsEventTracker
{
	private Dictionary<string, object> createParmeterObject()
	{
		// A fresh dictionary per call, so parameters never carry over between events.
		return new Dictionary<string, object>();
	}
	
	// ADSEventTracker
	public void ActivateApp()
	{
		if (FB.IsInitialized)
			FB.ActivateApp();
	}
	
	public void AchievedLevel(string level)
	{ // no empty
		Dictionary<string, object> paramerter = this.createParmeterObject();
		paramerter.Add("fb_level", level);
		if (FB.IsInitialized)
			FB.AppEvents.LogEvent("fb_mobile_level_achieved", null, paramerter);
	}
	
	public void Purchase(string transactionId, string productId, double price)
	{ // no empty
		Dictionary<string, object> paramerter = this.createParmeterObject();
		paramerter.Add("productId", productId);
		// The currency is fixed to USD and the double price is narrowed to float; transactionId is
		// not sent.
		if (FB.IsInitialized)
			FB.AppEvents.LogPurchase( (float)price, "USD", paramerter);
    }
			
	public void SpentCredits(float value, string contentType, string contentId = null)
	{ // no empty 
		Dictionary<string, object> paramerter = this.createParmeterObject();
		paramerter.Add("fb_content_type", contentType);
		// The content ID is included only when one is given.
		if(contentId != null) 
			paramerter.Add("fb_content_id", contentId);
		if (FB.IsInitialized)
			FB.AppEvents.LogEvent("fb_mobile_spent_credits",(float)value, paramerter);	
	}
	
	public void UnlockAchievement(string description)
	{ // no empty
        Dictionary<string, object> paramerter = this.createParmeterObject();
        paramerter.Add("fb_description", description);
		if (FB.IsInitialized)
			FB.AppEvents.LogEvent("fb_mobile_achievement_unlocked", null, paramerter);
	}

	public void ViewedScreen(string screenName)
	{
		Dictionary<string, object> paramerter = this.createParmeterObject();
		paramerter.Add("ScreenName", screenName);
		if (FB.IsInitialized)
			FB.AppEvents.LogEvent("ViewScreen", null, paramerter);	

	}

	public void ViewedContent(string contentType, string contentId = null, float? price = null)
	{
		Dictionary<string, object> paramerter = this.createParmeterObject();
		paramerter.Add("fb_content_type", contentType);
		if(contentId != null)
			paramerter.Add("fb_content_id", contentId);

		if (FB.IsInitialized)
			FB.AppEvents.LogEvent("fb_mobile_content_view", price, paramerter);	
	}
	
	public void CompletedTutorial()
	{ // no empty
        Dictionary<string, object> paramerter = this.createParmeterObject();
        paramerter.Add("fb_content_id", "FirstTutorial");
        // fb_success is sent as the number 1.
        paramerter.Add("fb_success", 1);
		if (FB.IsInitialized)
			FB.AppEvents.LogEvent("fb_mobile_tutorial_completion", null, paramerter);	
    }

	public void LastLevelRetryCount(int count)
	{ // not empty
        // The retry count is sent as the event's value, with no parameters.
        if (FB.IsInitialized)
			FB.AppEvents.LogEvent("LastLevelRetryCount", count, null);	
	}
}
