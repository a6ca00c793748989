using System.Collections.Generic;

/// <summary>
/// Hands each ads event to every registered tracker (IAdsEventTracker).
/// </summary>
public class AdsEventCenter
{
	private static AdsEventCenter instance;

	private readonly List<IAdsEventTracker> trackers = new List<IAdsEventTracker>();

	public static AdsEventCenter GetInstance()
	{
		if (instance == null)
		{
			instance = new AdsEventCenter();
		}
		return instance;
	}

	/// <summary>
	/// Adds a tracker once and reports the app's activation to it.
	/// </summary>
	public void AddTracker(IAdsEventTracker tracker)
	{
		if (tracker == null || trackers.Contains(tracker))
		{
			return;
		}
		trackers.Add(tracker);
		tracker.ActivateApp();
	}

	/// <summary>
	/// The registered tracker of that type, for its own events; null when none is.
	/// </summary>
	public T GetTracker<T>() where T : class, IAdsEventTracker
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			T found = tracker as T;
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	public void AchievedLevel(string level)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.AchievedLevel(level);
		}
	}

	public void Purchase(string transactionId, string productId, double price)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.Purchase(transactionId, productId, price);
		}
	}

	public void SpentCredits(float value, string contentType, string contentId = null)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.SpentCredits(value, contentType, contentId);
		}
	}

	public void ViewedScreen(string screenName)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.ViewedScreen(screenName);
		}
	}

	public void ViewedContent(string contentType, string contentId = null, float? price = null)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.ViewedContent(contentType, contentId, price);
		}
	}

	public void LastLevelRetryCount(int count)
	{
		foreach (IAdsEventTracker tracker in trackers)
		{
			tracker.LastLevelRetryCount(count);
		}
	}
}
