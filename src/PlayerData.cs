/*
 * Holds a player's saved progress: inventory limits, the main battery, rechargeable and consumable
 * items, achievements, quests, collections, claimed level rewards and stars per level.
 * PlayerDataModel creates a fresh record through GenerateDefaultData. PlayerDataMerger combines a
 * local and a remote record by keeping the larger counter values and matching list entries by Id
 * or LevelId.
 */
using System;
using System.Collections.Generic;

[System.Serializable]
public class PlayerData : IUserData
{
	public int InventorySlotsCount;
    public int MaxEquippedRechargable;
    public int MaxEquippedConsumable;
    public float SmeltingProgress;
    /// <summary>
    /// GenerateDefaultData does not set this, so a new record starts at 0; merging keeps the larger
    /// of the local and remote values.
    /// </summary>
    public long TimeStampEmergencyBattery;

    [System.Serializable]
    public class RechargableItemData
    {
        public string Id;
        public int Level;
        public int Charges;
        public float SecondsUntilNextCharge;
        public uint ChargeTimeStamp;
        public bool IsEquipped;
        public bool IsNew;
    }

    [System.Serializable]
    public class ConsumableItemData
    {
        public string Id;
        public int Count;
        /// <summary>
        /// Merging copies Count, EquippedCount and NewCount from the local entry over the remote
        /// one; a local-only entry is added with EquippedCount reset to 0.
        /// </summary>
        public int EquippedCount;
        public int NewCount;
    }

    [System.Serializable]
    public class AchievementUserData
    {
        public string Id;
        public int LevelUnlocked;
        public int RewardsClaimed;
    }

    [System.Serializable]
    public class QuestData
    {
        public string Id;
        public DateTime QuestStartTime;
        public DateTime QuestEndTime;
        public long Progress;
        public string ExtraId;
        public bool RewardClaimed;
    }

    [Serializable]
    public class CollectionData
    {
        public string Id;
        public List<ValueCollectionData> Values;
    }

    [Serializable]
    public class ValueCollectionData
    {
        public string Id;
        public int Collected;
    }

    [System.Serializable]
    public class MainBatteryData
    {
        public int Charges;
        public float SecondsUntilNextCharge;
        public uint ChargeTimeStamp;
    }
    
    public MainBatteryData MainBattery;
    public List<RechargableItemData> Rechargables;
    public List<ConsumableItemData> Consumables;
    public List<AchievementUserData> Achievements;
    public List<QuestData> Quests;
    public List<CollectionData> Collections;
    /// <summary>
    /// Level ids whose rewards were claimed; merging takes the union of both sides, which also
    /// drops duplicate ids.
    /// </summary>
    public List<int> LevelRewardsClaimed;


    [System.Serializable]
    public class LevelStarsData
    {
        public int LevelId;
        public int Star;
    }

    public List<LevelStarsData> UserLevelStars;

    public void GenerateDefaultData()
    {
        InventorySlotsCount = 72;
        MaxEquippedRechargable = 1;
        MaxEquippedConsumable = 0;
        SmeltingProgress = 0;
        MainBattery = new MainBatteryData();
        MainBattery.Charges = 10; // available charges
        MainBattery.SecondsUntilNextCharge = 10 * 60; // 10 minutes in seconds

        // All list fields are created empty here instead of being left null.
        Rechargables = new List<RechargableItemData>();
        Consumables = new List<ConsumableItemData>();
	    Achievements = new List<AchievementUserData>();
	    Quests = new List<QuestData>();
	    Collections = new List<CollectionData>();

        LevelRewardsClaimed = new List<int>();

        // Every new player starts with one equipped GreenStick at level 1 with 10 charges, which
        // fills the single slot allowed by MaxEquippedRechargable.
        RechargableItemData startingStick = new RechargableItemData();
        startingStick.Id = "GreenStick";
        startingStick.Level = 1;
        startingStick.Charges = 10;
        startingStick.IsEquipped = true;

        Rechargables.Add(startingStick);

        UserLevelStars = new List<LevelStarsData>();
    }
}
