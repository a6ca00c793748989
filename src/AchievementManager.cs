using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Static holder for the achievement catalogue (read on first use) and the player's achievement
/// state: for each achievement the levels reached (LevelUnlocked) and the rewards claimed. Levels
/// are reached from the collective counters, so CollectiveManager must hold the player's data.
/// </summary>
public class AchievementManager
{
    private static AchievementData achievementDataList;
    private static List<PlayerData.AchievementUserData> playerAchievements = new List<PlayerData.AchievementUserData>();

    public static AchievementData AchievementDataList
    {
        get
        {
            if (achievementDataList == null)
            {
                achievementDataList = LoadAchievementData();
            }
            return achievementDataList;
        }
    }

    /// <summary>
    /// A missing catalogue file gives an empty list.
    /// </summary>
    private static AchievementData LoadAchievementData()
    {
        string xml = FileManager.LoadAppFile("AchievementData.xml");
        AchievementData data = string.IsNullOrEmpty(xml) ? null : XML.DeserializeObject<AchievementData>(xml);
        if (data == null)
        {
            Debug.LogError("AchievementData.xml not found.");
            data = new AchievementData();
        }
        if (data.AchievementList == null)
        {
            data.AchievementList = new List<Achievement>();
        }
        return data;
    }

    #region player data

    /// <summary>
    /// Takes the achievement list by reference, adds an entry for each achievement it lacks, and
    /// brings the levels up to the current counters.
    /// </summary>
    public static void SetPlayerData(PlayerData data)
    {
        playerAchievements = data.Achievements ?? new List<PlayerData.AchievementUserData>();
        AddMissingEntries();
        SyncAchievementStatusWithCurrentCollectiveSaveData();
    }

    public static List<PlayerData.AchievementUserData> GetPlayerAchievementData()
    {
        return playerAchievements;
    }

    public static void GenerateDefaultPlayerData()
    {
        playerAchievements = new List<PlayerData.AchievementUserData>();
        AddMissingEntries();
    }

    private static void AddMissingEntries()
    {
        foreach (Achievement achievement in AchievementDataList.AchievementList)
        {
            GetUserData(achievement);
        }
    }

    private static PlayerData.AchievementUserData GetUserData(Achievement achievement)
    {
        PlayerData.AchievementUserData userData = playerAchievements.Find(a => a.Id == achievement.Id);
        if (userData == null)
        {
            userData = new PlayerData.AchievementUserData();
            userData.Id = achievement.Id;
            playerAchievements.Add(userData);
        }
        return userData;
    }

    #endregion

    #region progress

    /// <summary>
    /// Levels reached are never taken back, even if a counter goes down. Does nothing until
    /// CollectiveManager holds the player's counters.
    /// </summary>
    public static void SyncAchievementStatusWithCurrentCollectiveSaveData()
    {
        if (!CollectiveManager.IsInit || CollectiveManager.GetCollectivePlayerData() == null)
        {
            return;
        }

        foreach (Achievement achievement in AchievementDataList.AchievementList)
        {
            long progress = GetCurrentAchievementProgress(achievement);
            int reached = GetLevels(achievement).Count(l => progress >= l.GoalPoint);
            PlayerData.AchievementUserData userData = GetUserData(achievement);
            userData.LevelUnlocked = Math.Max(userData.LevelUnlocked, reached);
        }
    }

    public static long GetCurrentAchievementProgress(Achievement achievement)
    {
        if (!CollectiveManager.IsInit || CollectiveManager.GetCollectivePlayerData() == null || string.IsNullOrEmpty(achievement.CollectiveId))
        {
            return 0;
        }
        List<string> collectiveIds = achievement.CollectiveId.Split('|').ToList();
        List<string> eventValues = string.IsNullOrEmpty(achievement.EventValue) ? null : achievement.EventValue.Split('|').ToList();
        return CollectiveManager.CountValueByCollectionDataEventValueList(collectiveIds, eventValues);
    }

    private static List<AchievementLevel> GetLevels(Achievement achievement)
    {
        return achievement.AchievementAchievementLevel ?? new List<AchievementLevel>();
    }

    /// <summary>
    /// The level the player works towards: the first one not reached yet, or the last one once all
    /// are reached. Null for an achievement without levels.
    /// </summary>
    public static AchievementLevel GetAchievementUnlockedLevel(Achievement achievement)
    {
        List<AchievementLevel> levels = GetLevels(achievement);
        if (levels.Count == 0)
        {
            return null;
        }
        return levels[Math.Min(GetUserData(achievement).LevelUnlocked, levels.Count - 1)];
    }

    #endregion

    #region rewards

    public static bool IsRewardReadyToClaim(Achievement achievement)
    {
        PlayerData.AchievementUserData userData = GetUserData(achievement);
        return userData.LevelUnlocked > userData.RewardsClaimed;
    }

    /// <summary>
    /// Claims the reward of the oldest level reached and not claimed; the caller gives the item.
    /// </summary>
    public static void SetClaimedReward(Achievement achievement)
    {
        if (!IsRewardReadyToClaim(achievement))
        {
            return;
        }
        GetUserData(achievement).RewardsClaimed++;
        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.AchievementCompleted, achievement.Id, 1, false, true);
    }

    /// <summary>
    /// The number of achievements with a reward waiting.
    /// </summary>
    public static int GetAchievementReadyToClaim()
    {
        return AchievementDataList.AchievementList.Count(IsRewardReadyToClaim);
    }

    #endregion
}
