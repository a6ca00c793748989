using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Timed bundle offers. An offer opens when the player reaches its start level; its clock starts
/// the first time the offer asks for its time and runs DurationHours. After the clock has run out
/// the offer is shown once more (the last visit) and then is over; a bought offer is over at once.
/// The state of each offer is kept in PersistentStorage.
/// </summary>
public static class BundlePackagemanager
{
	/// <summary>
	/// An offer whose clock has run out and whose last visit is still to come.
	/// </summary>
	public class AlreadyFinishEvenBundle
	{
		public BundleEventData.BundleType BundlePackageType;
	}

	private static readonly List<BundleEventData> bundles = new List<BundleEventData>
	{
		new BundleEventData
		{
			BundlePackageType = BundleEventData.BundleType.StarterPack,
			// The prefab of StarterPackagePopup (PopupType.StarterBundlePopup).
			PopupName = "GoldPackage",
			ItemVirtualId = "gold_starter",
			ProductId = Application.platform == RuntimePlatform.IPhonePlayer ? JWCStoreAssetsIOS.GOLD_PACK_STARTER_ID : JWCStoreAssetsAndroid.GOLD_PACK_STARTER_ID,
			StartLevel = 5,
			DurationHours = 48
		}
	};

	private static string Key(BundleEventData.BundleType type, string field)
	{
		return "Bundle_" + type + "_" + field;
	}

	private static bool IsStarted(BundleEventData.BundleType type)
	{
		return PersistentStorage.GetString(Key(type, "StartTime")) != string.Empty;
	}

	private static DateTime StartTime(BundleEventData.BundleType type)
	{
		string start = PersistentStorage.GetString(Key(type, "StartTime"));
		if (start == string.Empty)
		{
			start = DateTime.UtcNow.ToString("o", CultureInfo.InvariantCulture);
			PersistentStorage.SetString(Key(type, "StartTime"), start);
		}
		return DateTime.Parse(start, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
	}

	private static bool IsPurchased(BundleEventData.BundleType type)
	{
		return PersistentStorage.GetInt(Key(type, "Purchased")) == 1;
	}

	private static bool IsLastVisitDone(BundleEventData.BundleType type)
	{
		return PersistentStorage.GetInt(Key(type, "LastVisitDone")) == 1;
	}

	private static bool IsExpired(BundleEventData.BundleType type)
	{
		return IsStarted(type) && GetTimeDifferentFromStartTime(type) <= TimeSpan.Zero;
	}

	/// <summary>
	/// Null when the offer is over (bought, or its last visit done).
	/// </summary>
	public static BundleEventData GetExistBundleFromType(BundleEventData.BundleType type)
	{
		if (GetLastVisitIsDoneStatus(type))
		{
			return null;
		}
		return bundles.Find(b => b.BundlePackageType == type);
	}

	public static BundleEventData GetExistBundleFromType(AlreadyFinishEvenBundle finishedBundle)
	{
		return GetExistBundleFromType(finishedBundle.BundlePackageType);
	}

	/// <summary>
	/// The offer that opens at this level, unless it is over or its clock has run out.
	/// </summary>
	public static BundleEventData GetExistBundleFromCurrentLevel(int levelId)
	{
		return bundles.Find(b => b.StartLevel == levelId && !GetLastVisitIsDoneStatus(b.BundlePackageType) && !IsExpired(b.BundlePackageType));
	}

	public static List<AlreadyFinishEvenBundle> GetAllFinishEvenBundleWithoutLastVisit()
	{
		var finished = new List<AlreadyFinishEvenBundle>();
		foreach (BundleEventData bundle in bundles)
		{
			if (IsExpired(bundle.BundlePackageType) && !GetLastVisitIsDoneStatus(bundle.BundlePackageType))
			{
				finished.Add(new AlreadyFinishEvenBundle { BundlePackageType = bundle.BundlePackageType });
			}
		}
		return finished;
	}

	/// <summary>
	/// Time left on the offer's clock; negative once it has run out.
	/// </summary>
	public static TimeSpan GetTimeDifferentFromStartTime(BundleEventData.BundleType type)
	{
		BundleEventData bundle = bundles.Find(b => b.BundlePackageType == type);
		int hours = bundle != null ? bundle.DurationHours : 0;
		return StartTime(type).AddHours(hours) - DateTime.UtcNow;
	}

	/// <summary>
	/// Called as the offer's popup closes: once the clock has run out, that was the last visit.
	/// </summary>
	public static void CheckTimeAndUpdateStatus(BundleEventData.BundleType type)
	{
		if (IsExpired(type))
		{
			PersistentStorage.SetInt(Key(type, "LastVisitDone"), 1);
		}
	}

	public static bool GetLastVisitIsDoneStatus(BundleEventData.BundleType type)
	{
		return IsLastVisitDone(type) || IsPurchased(type);
	}

	public static void PurchaseBundle(BundleEventData.BundleType type)
	{
		PersistentStorage.SetInt(Key(type, "Purchased"), 1);
	}

	public static void ResetBundleStatus()
	{
		foreach (BundleEventData bundle in bundles)
		{
			PersistentStorage.SetString(Key(bundle.BundlePackageType, "StartTime"), string.Empty);
			PersistentStorage.SetInt(Key(bundle.BundlePackageType, "Purchased"), 0);
			PersistentStorage.SetInt(Key(bundle.BundlePackageType, "LastVisitDone"), 0);
		}
	}
}
