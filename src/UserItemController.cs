using System;
using UnityEngine;

/// <summary>
/// The player's hearts and gold. Hearts refill by one every PPLSDKConfig.inst.HeartCooldown seconds
/// up to PPLSDKConfig.inst.HeartSlot, also while the game is closed; they are saved per account in
/// the user file "&lt;AccountId&gt;/UserItems.xml". Gold is the gold store's balance.
/// </summary>
public class UserItemController
{
	public class SaveData
	{
		public int Hearts = -1;
		/// <summary>
		/// When the heart now refilling started to refill (UTC).
		/// </summary>
		public DateTime RefillStartTime;
	}

	// A new player starts with a full bar of hearts.
	private readonly AccountFile<SaveData> file = new AccountFile<SaveData>("UserItems.xml", loaded =>
	{
		if (loaded.Hearts < 0)
		{
			loaded.Hearts = PPLSDKConfig.inst.HeartSlot;
			loaded.RefillStartTime = DateTime.UtcNow;
		}
	});

	/// <summary>
	/// Set when the level just won was the furthest one, until the map has shown the way on.
	/// </summary>
	public bool IsJustPassLevel { get; set; }

	private SaveData Data
	{
		get
		{
			SaveData data = file.Data;
			Refill(data);
			return data;
		}
	}

	private void Save()
	{
		file.Save();
	}

	/// <summary>
	/// Adds the hearts refilled since RefillStartTime. A full bar does not refill, so its refill
	/// time follows the clock.
	/// </summary>
	private static void Refill(SaveData items)
	{
		DateTime now = DateTime.UtcNow;
		int slot = PPLSDKConfig.inst.HeartSlot;
		if (items.Hearts >= slot || now < items.RefillStartTime)
		{
			items.RefillStartTime = now;
			return;
		}
		double cooldown = Math.Max(1, PPLSDKConfig.inst.HeartCooldown);
		int refilled = (int)Math.Floor((now - items.RefillStartTime).TotalSeconds / cooldown);
		if (refilled <= 0)
		{
			return;
		}
		items.Hearts = Math.Min(slot, items.Hearts + refilled);
		items.RefillStartTime = items.Hearts >= slot ? now : items.RefillStartTime.AddSeconds(refilled * cooldown);
	}

	public int Hearts
	{
		get { return Data.Hearts; }
	}

	public bool IsHeartFull()
	{
		return Data.Hearts >= PPLSDKConfig.inst.HeartSlot;
	}

	/// <summary>
	/// Zero when the bar is full.
	/// </summary>
	public TimeSpan GetTimeToNextHeartFulfilment()
	{
		SaveData items = Data;
		if (items.Hearts >= PPLSDKConfig.inst.HeartSlot)
		{
			return TimeSpan.Zero;
		}
		return items.RefillStartTime.AddSeconds(PPLSDKConfig.inst.HeartCooldown) - DateTime.UtcNow;
	}

	/// <summary>
	/// Hearts given, bought or returned; the bar holds no more than HeartSlot.
	/// </summary>
	public void AddHeart(uint count)
	{
		SaveData items = Data;
		items.Hearts = (int)Math.Min((long)PPLSDKConfig.inst.HeartSlot, items.Hearts + (long)count);
		Save();
	}

	public void DebugRefillFullHeart()
	{
		Data.Hearts = PPLSDKConfig.inst.HeartSlot;
		Save();
	}

	/// <summary>
	/// Setting it spends or gives the difference from the current balance; a spend the balance
	/// cannot cover changes nothing.
	/// </summary>
	public int Gold
	{
		get { return GoldMarket.inst.GetGoldLeft(); }
		set
		{
			int difference = value - GoldMarket.inst.GetGoldLeft();
			if (difference < 0)
			{
				GoldMarket.inst.SpendGold(-difference);
			}
			else if (difference > 0)
			{
				GoldMarket.inst.GiveGold(difference);
			}
		}
	}
}
