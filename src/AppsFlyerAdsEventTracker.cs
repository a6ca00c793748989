/*
 * Reports install, purchase, gate, tutorial and social actions to AppsFlyer. The constructor
 * registers the keys and keeps the product lookup tables that Purchase needs. Every tracking call
 * is sent only when isReleaseBuild is true, so editor and debug builds send nothing. Methods with
 * empty bodies accept the call without reporting anything.
 */
using System.Collections.Generic;

public class AppsFlyerAdsEventTracker : IAdsEventTracker
{
	Dictionary<string,string> productIdNameDict;
	Dictionary<string,float> productIdDefaultPriceDict;
	/// <summary>
	/// Evaluated once, when the tracker is constructed; false in the editor or in any debug build.
	/// </summary>
	bool isReleaseBuild = !(UnityEngine.Application.isEditor || UnityEngine.Debug.isDebugBuild);

	/// <summary>
	/// Initilization.
	/// </summary>
	/// <param name="devKey">"AppsFlyer Developer Key".</param>
	/// <param name="productIdNameDict">"Product id and name Dictionary for Gold prices events".</param>
	/// <param name="productIdDefaultPriceDict">"Product id and  prices Dictionary".</param>
	/// <param name="appId">"AppsFlyer AppId, Only for iOS".</param>
	public AppsFlyerAdsEventTracker(string devKey,Dictionary<string,string> productIdNameDict,
	                                Dictionary<string,float> productIdDefaultPriceDict, string appId = null)
	{

		// The app ID is set only when one is given, while the developer key is always set.
		if(!string.IsNullOrEmpty(appId)){
			AppsFlyer.setAppID(appId);		
		}
		
		AppsFlyer.setAppsFlyerKey(devKey);

		this.productIdNameDict = productIdNameDict;
		this.productIdDefaultPriceDict = productIdDefaultPriceDict;
	}

	// ADSEventTracker
	public void ActivateApp()
	{  
		if(isReleaseBuild)
		{
			AppsFlyer.trackAppLaunch();
		}
	}

	public void AchievedLevel(string level)
	{ //empty 
	}

	public void Purchase(string transactionId, string productId, double price)
	{
		if(isReleaseBuild)
		{
			// In release builds both dictionaries must contain productId, or the indexer throws
			// KeyNotFoundException. The event name comes from the name table and the description
			// from the default price table; transactionId and price are not used. A product mapped
			// to "Gold500" logs Purchase_Product_Gold500.
			string desc = this.productIdDefaultPriceDict[productId].ToString();
			AppsFlyer.trackEvent(string.Format("Purchase_Product_{0}", productIdNameDict[productId]),desc);
		}
    }

	public void UnlockGate(string gateID)
	{
		if(isReleaseBuild)
		{
			// Each gate gets its own event name, so gate "3" logs Gate_Unlocked_3.
			AppsFlyer.trackEvent(string.Format("Gate_Unlocked_{0}",gateID), string.Empty);
		}
	}

	public void CustomEvent(string eventName)
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent(eventName, string.Empty);
		}
	}
															
	public void SpentCredits(float value, string contentType, string contentId = null)
	{
	}
	
	public void UnlockAchievement(string description)
	{
	}

	public void ViewedScreen(string screenName)
	{ //empty
	}

	public void ViewedContent(string contentType, string contentId = null, float? price = null)
	{ //empty
	}
	
	public void CompletedTutorial()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("FinishTutorial", string.Empty);
		}
	}

	public void LastLevelRetryCount(int count)
	{ //empty
	}
	
	public void TrackSendMove()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("SendMove", string.Empty);
		}
	}
	
	public void TrackSendHeart()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("SendHeart", string.Empty);
		}
	}

	public void TrackSendGate()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("SendGate", string.Empty);
		}
	}

	public void TrackRequestGate()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("RequestGate", string.Empty);
		}
	}

	public void TrackRecieveGate()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("RecieveGate", string.Empty);
		}
	}
	
	public void TrackRequestHeart()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("RequestHeart", string.Empty);
		}
	}

	public void FacebookLogin()
	{
		if(isReleaseBuild)
		{
			AppsFlyer.trackEvent("FacebookLogin", string.Empty);
		}
	}
}
