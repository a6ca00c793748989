using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


/// <summary>
/// Defines all of the items in the PLAYER's inventory.
/// </summary>
public class Inventory
{
	public const int DEFAULT_SLOT_COUNT = 72;
	public const int DEFAULT_MAX_EQUIPPED_RECHARGABLE = 1;
	public const int DEFAULT_MAX_EQUIPPED_CONSUMABLE = 0;
	private List<Item> items;
	private List<int> levelRewardsClaimed;

	public Inventory()
	{
		items = new List<Item>();
		levelRewardsClaimed = new List<int>();
		Battery = new MainBattery();
		SlotCount = DEFAULT_SLOT_COUNT;
		MaxEquippedRechargable = DEFAULT_MAX_EQUIPPED_RECHARGABLE;
		MaxEquippedConsumable = DEFAULT_MAX_EQUIPPED_CONSUMABLE;
	}

	public int SlotCount { get; set; }

	public int MaxEquippedRechargable { get; set; }

	public int MaxEquippedConsumable { get; set; }

	public int TotalEquipSlots
	{
		get { return MaxEquippedRechargable + MaxEquippedConsumable; }
	}

	/// <summary>
	/// Smelting progress from 0.0 to 1.0
	/// </summary>
	public float SmeltingProgress { get; set; }

	/// <summary>
	/// Timestamp of the EmergencyBattery
	/// </summary>
	public virtual long TimeStampEmergencyBattery
	{
		get;
		set;
	}

	public MainBattery Battery
	{
		get;
		private set;
	}

	public int SlotUsed
	{
		get 
		{
			int slotsused = 0;
			foreach(Item item in items)
			{
				slotsused += item.SlotsRequired;
			}
			return slotsused;
		}
	}

	public bool IsFull
	{
		get { return SlotUsed >= SlotCount; }
	}

	public int ExtraSlotsNeeded
	{
		// Negative while free slots remain, for example 70 used of 72 gives -2.
		get { return SlotUsed - SlotCount; }
	}

	public int RechargablesEquipped
	{
		get { return items.Count(item => item.IsEquipped && item.IsRechargable); }
	}

	public int ConsumablesEquipped
	{
		get { return items.Count(item => item.IsEquipped && item.IsConsumable); }
	}

	public bool IsEquippedRechargableFull
	{
		get { return RechargablesEquipped >= MaxEquippedRechargable; }
	}

	public bool IsEquippedConsumableFull
	{
		// With the default maximum of 0 this is true until the maximum is raised.
		get { return ConsumablesEquipped >= MaxEquippedConsumable; }
	}

	public Item GetItemById(string itemId)
	{
		return items.FirstOrDefault(item => item.Id == itemId);
	}

	public Item GetItemByName(string itemName)
	{
		return items.FirstOrDefault(item => item.Name == itemName);
	}

	public void AddItem(Item item)
	{
		this.items.Add(item);
	}

	public bool ConsumeItem(Item item)
	{
		// The item stays in the inventory when Consume refuses.
		if (!item.Consume())
		{
			return false;
		}
		this.items.Remove(item);
		return true;
	}

	public void RemoveItem(Item item)
	{
		this.items.Remove(item);
	}

	public bool DischargeItem(Item item)
	{
		return item.Discharge();
	}

	public void RechargeMainBattery(float deltaTime)
	{
		this.Battery.Recharge(deltaTime);
	}

	public bool DischargeMainBattery(int chargesToSpend)
	{
		return this.Battery.Discharge(chargesToSpend);
	}

	public void ClaimLevelReward(int level, int stars)
	{
		// Duplicates are not filtered, and the same holds for AddClaimedRewards.
		levelRewardsClaimed.Add(GetLevelRewardId(level, stars));
	}

	public void AddClaimedRewards(List<int> claimed)
	{
		levelRewardsClaimed.AddRange(claimed);
	}

	public List<int> GetClaimedRewards()
	{
		// Returns the live list, so changes by the caller alter this inventory.
		return levelRewardsClaimed;
	}

	public bool IsLevelRewardClaimed(int level, int stars)
	{
		return levelRewardsClaimed.Contains(GetLevelRewardId(level, stars));
	}

	public static int GetLevelRewardId(int level, int stars)
	{
		// Packs three star tiers per level into one int, with level from 1 and stars from 1 to 3.
		// Level 1 with 1 star gives 3 - 3 = 0, and level 2 with 3 stars gives 6 - 1 = 5.
		return level * 3 - (4-stars);
	}

	public static void GetLevelFromLevelRewardId(int id, out int level, out int stars)
	{
		// Inverts GetLevelRewardId. Id 5 gives level 5 / 3 + 1 = 2 and stars 5 % 3 + 1 = 3.
		level = id / 3 + 1;
		stars = id % 3 + 1;
	}

	/// <summary>
	/// Recharges equipped items not in use
	/// </summary>
	/// <returns>true if anything is recharged</returns>
	public bool RechargeEquippedItems(float deltaTime)
	{
		bool rechargeAnyItem = false;
		foreach (Item item in EquippedItems())
		{
			if (!item.IsRechargable)
			{
				continue;
			}

			if (item.Recharge(deltaTime))
			{
				rechargeAnyItem = true;
			}
		}
		return rechargeAnyItem;
	}

	public void SortItemsById() {
		// string.CompareTo is culture-sensitive, and List.Sort does not keep the order of items
		// with equal Ids.
		items.Sort((a,b) => { return a.Id.CompareTo( b.Id );} );
	}

	/// <summary>
	/// These iterators walk the live list lazily, so adding or removing items while enumerating
	/// throws InvalidOperationException.
	/// </summary>
	public IEnumerable<Item> AllItems()
	{
		foreach (Item item in this.items)
		{
			yield return item;
		}
	}

	public IEnumerable<Item> EquippedItems()
	{
		foreach(Item item in this.items)
		{
			if (!item.IsEquipped)
			{
				continue;
			}
			yield return item;
		}
	}

	public IEnumerable<Item> UnequippedItems()
	{
		foreach(Item item in this.items)
		{
			if (item.IsEquipped)
			{
				continue;
			}
			yield return item;
		}
	}

	public IEnumerable<Item> RechargableItems()
	{
		foreach(Item item in this.items)
		{
			if (!item.IsRechargable)
			{
				continue;
			}

			yield return item;
		}
	}

	public IEnumerable<Item> ConsumableItems()
	{
		foreach(Item item in this.items)
		{
			// Anything not rechargeable counts as consumable, matching Item.IsConsumable.
			if (item.IsRechargable)
			{
				continue;
			}

			yield return item;
		}
	}

	public IEnumerable<int> LevelRewardsClaimed()
	{
		foreach (int reward in levelRewardsClaimed)
		{
			yield return reward;
		}
	}

	/// <summary>
	/// The Generic Item.
	/// </summary>
	public class Item
	{
		public Item() { }

		/// <summary>
		/// Gets the ID.
		/// </summary>
		public virtual string Id
		{
			// Every instance of the same subclass shares this Id, so lookups by Id return the
			// first one found.
			get { return this.GetType().Name; }
		}

		/// <summary>
		/// Gets the name.
		/// </summary>
		public virtual string Name { get; protected set; }

		/// <summary>
		/// Gets the description.
		/// </summary>
		public virtual string Description { get; protected set; }

		public virtual string LongDescription { get; protected set; }

		/// <summary>
		/// Gets the icon image.
		/// </summary>
		public virtual string IconSprite { get; protected set; }

		public virtual int SfxId { get; protected set; }

		/// <summary>
		/// Determines if the item is rechargable
		/// </summary>
		public virtual bool IsRechargable { get { return MaxCharge > 0; } }

		public virtual bool IsConsumable { get { return !IsRechargable; } }

		/// <summary>
		/// Determines if this item can be equipped
		/// </summary>
		public virtual bool IsEquipable { get; protected set; }

		/// <summary>
		/// Determines if the item is equipped
		/// </summary>
		public virtual bool IsEquipped { get; set; }

		/// <summary>
		/// Slots required
		/// </summary>
		public virtual int SlotsRequired { get; protected set; }

		public virtual int Level { get; protected set; }

		//
		// Rechargeable
		//

		/// <summary>
		/// Gets the number of charges for this device.
		/// </summary>
		public virtual int Charges { get; protected set; }
		public virtual int MaxCharge { get; protected set; }
		public virtual int ChargesUsedForDischarge { get; protected set; }
		public virtual float SecondsUntilNextCharge { get; protected set; }
		public virtual float SecondsPerCharge { get; protected set; }


		//
		// Unlock item through currency.
		//

		public virtual int StarsToUnlock { get; protected set; }

		public virtual int LevelToUnlock { get; protected set; }

		/// <summary>
		/// Determines if this device requires tile to use
		/// </summary>
		public virtual bool RequireTileSelect { get; protected set; }

		public virtual bool IsNew { get; set; }
		
		/// <summary>
		/// Resets the cooldown and recharges it to full
		/// </summary>
		public void Reset()
		{
			SecondsUntilNextCharge = SecondsPerCharge;
			Charges = MaxCharge;
		}

		/// <summary>
		/// Recharge the Item
		/// </summary>
		/// <returns>Returns true if the device's charges has changed</returns>
		public virtual bool Recharge(float seconds)
		{
			if (Charges == MaxCharge)
			{
				SecondsUntilNextCharge = SecondsPerCharge;
				return false;
			}

			SecondsUntilNextCharge -= seconds;
			if (SecondsUntilNextCharge > 0)
			{
				return false;
			}

			// Leftover time carries into the next charge, so a large delta grants several charges
			// at once. With 600 seconds per charge, 100 seconds remaining and a delta of 1300,
			// three charges are added and 600 seconds remain.
			while (SecondsUntilNextCharge <= 0)
			{
				Charges ++;
				// Stopping at the cap resets the countdown and drops any surplus time.
				if(Charges == MaxCharge)
				{
					SecondsUntilNextCharge = SecondsPerCharge;
					return true;
				}
				SecondsUntilNextCharge += SecondsPerCharge;
			}
			
			return true;
		}

		public virtual void AddCharge(int charges)
		{
			Charges += charges;
			if (Charges >= MaxCharge)
			{
				Charges = MaxCharge;
				SecondsUntilNextCharge = SecondsPerCharge;
			}
		}

		/// <summary>
		/// Determines if the specified device can be discharged.
		/// </summary>
		/// <returns>true if charges available, false otherwise.</returns>
		public bool CanDischarge()
		{
			return Charges >= ChargesUsedForDischarge;
		}

		/// <summary>
		/// Discharge the item
		/// </summary>
		public virtual bool Discharge()
		{
			// Does not check CanDischarge, so callers check it first to keep Charges from going
			// negative.
			Charges -= ChargesUsedForDischarge;
			return true;
		}

		/// <summary>
		/// Used when item is used
		/// </summary>
		public virtual bool Consume()
		{
			return true;
		}

		/// <summary>
		/// Gets called at update time, do whatever it may needs. 
		/// </summary>
		/// <returns>return true if anything is changed</returns>
		public virtual bool Update()
		{
			return false;
		}

		public virtual bool ProcessInput(Vector2 touch, Ray ray, Vector2? swipeDir = null)
		{
			return false;
		}
	}

	public class MainBattery : Item
	{
		/// <summary>
		/// Ten minutes per charge.
		/// </summary>
		public const float SECONDS_PER_CHARGE = 60 * 10;
		public const int DEFAULT_MAX_CHARGE = 10;
		public MainBattery()
		{
			
		}

		public override int MaxCharge { get { return DEFAULT_MAX_CHARGE; } }
		public override int ChargesUsedForDischarge { get { return 1; } }
		public override float SecondsPerCharge { get { return SECONDS_PER_CHARGE; } }

		public void Init(int charge, float secondsUntilNextCharge)
		{
			this.Charges = charge;
			this.SecondsUntilNextCharge = secondsUntilNextCharge;
		}

		public virtual bool Discharge(int chargesToSpend)
		{
			// Refuses the whole request and leaves Charges unchanged when it exceeds what is
			// stored. A request of zero always succeeds.
			if (chargesToSpend > Charges)
				return false;

			Charges -= chargesToSpend;
			return true;
		}

		public override bool Recharge(float seconds)
		{
			if (Charges == MaxCharge)
			{
				this.SecondsUntilNextCharge = SecondsPerCharge;
				return false;
			}

			SecondsUntilNextCharge -= seconds;
			if (SecondsUntilNextCharge > 0)
			{
				return false;
			}

			while (SecondsUntilNextCharge <= 0)
			{
				Charges ++;
				// Clamps and resets here, unlike the base item, which only stops on an exact match
				// with MaxCharge.
				if(Charges >= MaxCharge)
				{
					Charges = MaxCharge;
					SecondsUntilNextCharge = SecondsPerCharge;
					return true;
				}
				SecondsUntilNextCharge += SecondsPerCharge;
			}
			
			return true;
		}

		public override void AddCharge(int charges)
		{
			Charges += charges;
			if (Charges > MaxCharge)
			{
				Charges = MaxCharge;
			}
			// Restarts the ten minute countdown on any added charge, even below the cap, which
			// discards partial progress.
			SecondsUntilNextCharge = SecondsPerCharge;
		}
	}
}
