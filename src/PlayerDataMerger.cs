using System.Collections.Generic;
using System.Linq;
using NorneRel.Data;

public class PlayerDataMerger : DataMergerAbstract<PlayerData> {
	public PlayerDataMerger(string rootName) : base(DataCenter.Inst, rootName) {}

	/// <summary>
	/// Merges the local save into the remote one and returns the remote. If one side is null, the
	/// other side is returned unchanged.
	/// </summary>
	protected override PlayerData ProcessMerge(PlayerData localValue, PlayerData remoteValue) {
		if (localValue == null) {
			return remoteValue;
		}
		if (remoteValue == null) {
			return localValue;
		}

		// Slot count, smelting progress and the battery timestamp all keep whichever value is
		// larger.
		if (remoteValue.InventorySlotsCount < localValue.InventorySlotsCount){
			remoteValue.InventorySlotsCount = localValue.InventorySlotsCount;
		}

		if (remoteValue.SmeltingProgress < localValue.SmeltingProgress)
		{
			remoteValue.SmeltingProgress = localValue.SmeltingProgress;
		}

		// ADDED: 5/19/2018; for "emergency battery" feature
		if (remoteValue.TimeStampEmergencyBattery < localValue.TimeStampEmergencyBattery)
		{
			remoteValue.TimeStampEmergencyBattery = localValue.TimeStampEmergencyBattery;
		}

		// This implementation can break in a specific case: user reinstalls the game and gets items, play a bit, uninstall, reinstall and sync his data. It will duplicate the items, but I choose to have this security hole since cheaters can do stuff like this anyway, and the risk of loosing the items is worse.
		if( localValue.Consumables != null ){
			// For consumables, the local Count, EquippedCount and NewCount overwrite the remote
			// values. Entries that exist only locally are added to the remote list.
			if( remoteValue.Consumables == null)
				remoteValue.Consumables = new List<PlayerData.ConsumableItemData>();
			foreach( var consumable in localValue.Consumables ){
				var item = remoteValue.Consumables.Find( (c)=>{ return c.Id == consumable.Id; } );
				if( item == null ){
					consumable.EquippedCount = 0;
					remoteValue.Consumables.Add( consumable );
				} else {
					item.Count = consumable.Count;

					// Yes, counts on the sliders are updated instantly, but the "chess" icon is still delayed. Best to leave this.
					item.EquippedCount = consumable.EquippedCount;
					item.NewCount = consumable.NewCount;
				}
			}
		}

		if(localValue.Achievements!=null){
			if(remoteValue.Achievements==null)
				remoteValue.Achievements = new List<PlayerData.AchievementUserData>();
			foreach(var achievement in localValue.Achievements){
				var item = remoteValue.Achievements.Find( (c)=>{ return c.Id == achievement.Id; } );
				if( item == null ){
					remoteValue.Achievements.Add( achievement );
				} else {
					// RewardsClaimed keeps the higher value. The remote LevelUnlocked is left
					// unchanged.
					if(achievement.RewardsClaimed > item.RewardsClaimed){
						item.RewardsClaimed = achievement.RewardsClaimed;
					}
				}
			}
		}

		if(localValue.Quests!=null){
			if(remoteValue.Quests==null)
				remoteValue.Quests = localValue.Quests;
			else{
				foreach(var quest in localValue.Quests){
					var item = remoteValue.Quests.Find( (c)=>{ return c.Id == quest.Id; } );

					// Local quests that are missing remotely are dropped. Progress keeps the
					// higher value, and RewardClaimed stays set once either side has set it.
					if( item != null ){
						if(quest.Progress > item.Progress){
							item.Progress = quest.Progress;
						}
						if(quest.RewardClaimed){
							item.RewardClaimed = true;
						}
					}
				}
			}
		}

		// This implementation can break in a specific case: user reinstalls the game and complete stuff, uninstall, reinstall and sync his data. It will sum the collections again, but I choose to have this security hole since cheaters can do stuff like this anyway, and the risk of loosing the items is worse.
		if(localValue.Collections != null) {
			if(remoteValue.Collections == null) {
				remoteValue.Collections = new List<PlayerData.CollectionData>();
			}
			foreach(var collection in localValue.Collections) {
				var item = remoteValue.Collections.Find(c => {return c.Id == collection.Id;});
				if(item == null) {
					remoteValue.Collections.Add(collection);
				} else {
					// For collections, a null local Values list is skipped. Per-value Collected
					// keeps the larger count.
					if (collection.Values == null) {
						continue;
					}
					if (item.Values == null) {
						item.Values = collection.Values;
					} else {
						foreach(var value in collection.Values) {
							var valueItem = item.Values.Find(v => {return v.Id == value.Id;});
							if (valueItem == null) {
								item.Values.Add(value);
							} else if (value.Collected > valueItem.Collected) {
								valueItem.Collected = value.Collected;
							}
						}
					}
				}
			}
		}

		if (localValue.UserLevelStars != null)
		{
			if (remoteValue.UserLevelStars == null)
			{
				remoteValue.UserLevelStars = new List<PlayerData.LevelStarsData>();
			}
			foreach (var localLevel in localValue.UserLevelStars)
			{
				PlayerData.LevelStarsData remoteLevel = remoteValue.UserLevelStars.Find(c => c.LevelId == localLevel.LevelId);
				if (remoteLevel != null)
				{
					// Stars keep the higher count per level. A level that exists only locally is
					// added.
					if (localLevel.Star > remoteLevel.Star)
					{
						remoteLevel.Star = localLevel.Star;
					}
				}
				else
				{
					remoteValue.UserLevelStars.Add(localLevel);
				}
			}
		}
		if (localValue.LevelRewardsClaimed != null)
		{
			if (remoteValue.LevelRewardsClaimed == null)
			{
				remoteValue.LevelRewardsClaimed = localValue.LevelRewardsClaimed;
			}
			else
			{
				// The claimed-level lists are combined with a union, which removes duplicates. For
				// example, [1,2] and [2,3] become [1,2,3].
				remoteValue.LevelRewardsClaimed
					= remoteValue.LevelRewardsClaimed.Union(localValue.LevelRewardsClaimed).ToList();
			}
		}
		return remoteValue;
	}
}
