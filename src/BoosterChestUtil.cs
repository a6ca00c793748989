/*
 * Keeps per-level booster chest settings in one static container loaded from BoosterChestData.xml,
 * and hands out each level's reward. LoadData must run before any lookup, because
 * boosterChestDatas stays null until then. GetGiftFromLevelID finds the entry for a level and
 * grants its reward. Ids containing "Gold" go through the gold store; all others go through the
 * inventory. It then returns the reward id. SaveData upserts one level's entry and writes the
 * whole container back out as XML.
 */
using UnityEngine;
using System;
using System.Xml.Schema;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Linq;
using static CYROTO;

public class BoosterChestUtil
{
	public static BoosterChestDatas boosterChestDatas;
    public enum BoosterChestDirection { Left,Right };

    public static void LoadData()
	{
		string giftXmlFile = FileManager.LoadAppFile("BoosterChestData.xml");
        // A missing or empty file leaves an empty container, so later lookups return null instead
        // of failing.
        if (giftXmlFile != string.Empty)
        {
            boosterChestDatas = XML.DeserializeObject<BoosterChestDatas>(giftXmlFile);
        }
        else
        {
            boosterChestDatas = new BoosterChestDatas();
        }
    }

	public static string GetGiftFromLevelID(int levelID)
	{
		BoosterChestData data = GetDataFromLevelID (levelID);
        if (data != null)
        {
            string thisReward = data.RewardId;
            if (!thisReward.Contains("Gold"))
            {
                InventoryManager.Instance.GiveChestReward(thisReward);
            }
            else
            {
                
                // Strips "Gold" and parses the rest as an integer, e.g. "Gold3" gives chestId 3
                // and rewardKey "chest3"; the remainder must be numeric.
                var chestId = Convert.ToInt32(thisReward.Replace("Gold", string.Empty));
                var rewardKey = "chest" + chestId;

                // The gold is redeemed, reported as a GoldEarnedReward event and saved only when
                // the store still lists the key as available; the reward id is returned either
                // way.
                bool canRedeem = CYROTO.GoldStore.RewardManager.IsRewardAvailable(rewardKey, 0);
                if (canRedeem)
                {
                    CYROTO.GoldStore.RewardManager.RedeemReward(rewardKey, 0);
                    CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.GoldEarnedReward, "GoldEarnedReward", chestId, false, true);
                    CollectiveManager.SaveCollectiveData();
                }
            }

            return thisReward;
        }

        // With no entry for the level, no reward is given.
        return string.Empty;
    }

    public static BoosterChestData GetDataFromLevelID(int levelID)
	{
		return boosterChestDatas.GetDataFromLevelID (levelID);
	}

	public static List<BoosterChestData> GetDataList()
	{
		return boosterChestDatas.BoosterChestDataList;
	}

    //for editor purpose only
    public static void SaveData(int levelID, Vector2 offset, float zPos, Vector3 tint, BoosterChestDirection chestDirection, string rewardId)
    {
        // Writes to the user file area under the same name that LoadData reads from the app files.
        boosterChestDatas.AddData(levelID, offset, zPos, tint, chestDirection, rewardId);
        string giftXml = XML.SerializeObject(boosterChestDatas);
        FileManager.SaveUserFile("BoosterChestData.xml", giftXml, false, string.Empty, null);
    }

    public class BoosterChestDatas
	{
		public List<BoosterChestData> BoosterChestDataList;

		public BoosterChestDatas()
		{
			BoosterChestDataList = new List<BoosterChestData> ();
		}

		public void AddData(int levelID, Vector2 offset, float zPos, Vector3 tint, BoosterChestDirection chestDirection, string rewardId)
		{
			// Entries are keyed by LevelID: an existing entry is overwritten in place, so this
			// path keeps at most one entry per level.
			BoosterChestData thisLevelData = BoosterChestDataList.FirstOrDefault (b => b.LevelID == levelID);

			if (thisLevelData != null) 
			{
				thisLevelData.SetUpGift (levelID, offset, zPos, tint, chestDirection, rewardId);
			} 
			else
			{
				thisLevelData = new BoosterChestData ();
				thisLevelData.SetUpGift (levelID, offset, zPos, tint, chestDirection, rewardId);
				BoosterChestDataList.Add (thisLevelData);
			}
		}

		public BoosterChestData GetDataFromLevelID(int levelID)
		{
			BoosterChestData thisGiftData = BoosterChestDataList.FirstOrDefault (b => b.LevelID == levelID);

			if (thisGiftData != null) 
			{
				return thisGiftData;
			}

			return null;
		}
	}

	public class BoosterChestData
	{
		public int LevelID;
		public Vector2 Offset;
		public float ZWorldPos;
		public Vector3 TintColor;
        public BoosterChestDirection ChestDirection;
		public string RewardId;

		public BoosterChestData()
		{
			LevelID = 1;
			Offset = Vector2.zero;
			ZWorldPos = 0;
			TintColor = Vector3.one;
			RewardId = string.Empty;
            ChestDirection = BoosterChestDirection.Left;
        }

        public void SetUpGift(int levelID, Vector2 offset, float zPos, Vector3 tint, BoosterChestDirection chestDirection, string rewardId)
		{
			LevelID = levelID;
			Offset = offset;
			ZWorldPos = zPos;
			TintColor = tint;
            ChestDirection = chestDirection;
            RewardId = rewardId;
		}
	}
}
