/*
 * Runs the daily quest system from static quest definitions in DailyQuestData.xml and per-account
 * player quest state in playerData, which is saved as XML under the account id. Init must run
 * first. Then LoadDailyQuestStatus, SetPlayerData or GenerateDefaultPlayerData fill playerData,
 * and InitialDailyQuestUser rotates expired quests. The first three entries of playerData.Quests
 * are the visible slots, one per tier pair (1-2, 3-4, 5-6); entries after them are queued
 * replacement quests. During play, StartRecordCollective snapshots collective counters, and
 * StopRecordCollective adds the growth since then to each unclaimed quest's progress.
 */
using static CYROTO;
using Prime31;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class DailyQuestManager
{
    #region Static Quest Data Info

    public static DailyQuestData DailyQuestDataList { get; private set; }
    private static bool _isInit = false;

    public static void Init()
    {
        if (!_isInit)
        {
            // A fresh PlayerData is a placeholder until loading, SetPlayerData or
            // GenerateDefaultPlayerData fills its Quests list.
            playerData = new PlayerData();
            IsFirstTimeOfTheDay = false;
            DailyQuestDataList = LoadDailyQuestData();
            // Without the definitions file the list is empty rather than null, so GetQuestById
            // simply returns null.
            if (DailyQuestDataList == null)
            {
                DailyQuestDataList = new DailyQuestData();
                DailyQuestDataList.DailyQuestList = new List<DailyQuest>();
            }
            collectiveSnapshot = new Dictionary<string, long>();
            _isInit = true;
        }
    }

    #endregion

    #region individual daily quest user data

    private const int MAX_QUEST_NUMBER = 3;
    /// <summary>
    /// Both limits are compared with &gt; against the last unlocked node id: e.g. node 6 unlocks
    /// quests, and node 9 is the first that allows the popup.
    /// </summary>
    private const int QUEST_UNLOCK_AFTER_LEVEL_ID = 5;
    private const int QUEST_APPEAR_AFTER_LEVEL_ID = 8;

    public static bool IsFirstTimeOfTheDay { get; set; }
    private static PlayerData playerData { get; set; }
    private static System.Random rand = new System.Random();

    /// <summary>
    /// Counter values taken at StartRecordCollective, keyed by collective id plus the quest's
    /// ExtraId and read back by StopRecordCollective.
    /// </summary>
    private static Dictionary<string, long> collectiveSnapshot;

    private static void InitialDailyQuestUser()
    {
        // Unknown ids are replaced first, so every visible slot resolves to a definition before
        // its Tier is read below.
        verifyUserQuestData();
        for (int i = 0; i < MAX_QUEST_NUMBER; ++i)
        {
            PlayerData.QuestData questData = playerData.Quests[i];
            // Quests end at the next local midnight converted to UTC, so both sides of this
            // comparison are in UTC.
            if (questData.QuestEndTime < DateTime.Now.ToUniversalTime())
            {
                var currentQuest = GetQuestById(questData.Id);

                // A finished but unclaimed quest stays in its slot so its reward can still be
                // taken. One replacement from the same tier pair is queued behind it, and once a
                // replacement is queued the slot is left alone.
                if (IsRewardReadyToClaim(currentQuest) && !questData.RewardClaimed)
                {
                    var questList = GetPlayerQuestBySlot(i);
                    if (questList.Count < 2)
                    {
                        CreateHidingQuest(i);
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    // Otherwise the slot takes its queued replacement if one exists, or else a
                    // fresh random quest from the paired tier of the old one.
                    var questList = GetPlayerQuestBySlot(i);
                    if (questList.Count > 1)
                    {
                        questData = PopHidingQuest(i);
                    }
                    else
                    {
                        questData = RandomDailyQuest(currentQuest.Tier);
                    }
                }

                playerData.Quests[i] = questData;
                // Set whenever a slot is rotated or gets a queued replacement.
                IsFirstTimeOfTheDay = true;
            }

        }

        InventoryManager.Instance.SetDirty();
    }

    private static void verifyUserQuestData()
    {
        for(int i=0; i<playerData.Quests.Count; i++)
        {
            PlayerData.QuestData questData = playerData.Quests[i];
            var currentQuest = GetQuestById(questData.Id);
            if (currentQuest == null)
            {
                // Ids are built as "DQT" plus a tier digit, so index 3 holds the tier: e.g.
                // "DQT3002" gives 3, which RandomDailyQuest then swaps to 4.
                playerData.Quests[i] = RandomDailyQuest(Convert.ToInt32(questData.Id[3].ToString()));
            }
        }
    }

    private static void CreateHidingQuest(int slot)
    {
        PlayerData.QuestData questData = playerData.Quests[slot];
        var quest = GetQuestById(questData.Id);
        // The replacement is appended after the visible slots, so indices 0 to 2 never shift.
        playerData.Quests.Add(RandomDailyQuest(quest.Tier));
    }
    
    private static List<PlayerData.QuestData> GetPlayerQuestBySlot(int slot)
    {
        List<PlayerData.QuestData> playerDatas = new List<PlayerData.QuestData>();
        switch (slot)
        {
            case 0:
                // Slot membership is by tier pair across the whole list, so the result holds the
                // visible quest plus any queued ones.
                playerDatas = playerData.Quests.FindAll(q => GetQuestById(q.Id).Tier == 1 || GetQuestById(q.Id).Tier == 2);
                break;
            case 1:
                playerDatas = playerData.Quests.FindAll(q => GetQuestById(q.Id).Tier == 3 || GetQuestById(q.Id).Tier == 4);
                break;
            case 2:
                playerDatas = playerData.Quests.FindAll(q => GetQuestById(q.Id).Tier == 5 || GetQuestById(q.Id).Tier == 6);
                break;
            default:
                break;
        }
        return playerDatas;
    }

    private static PlayerData.QuestData PopHidingQuest(int slot)
    {
        // Takes the matching quest with the latest end time, normally the queued one, whose end is
        // set a day ahead when it is created; that quest is then removed from the list.
        var questList = GetPlayerQuestBySlot(slot);
        var longestQuestEndTimeQuestData = new PlayerData.QuestData();
        foreach (var q in questList)
        {
            if (q.QuestEndTime > longestQuestEndTimeQuestData.QuestEndTime)
            {
                longestQuestEndTimeQuestData = q;
            }
        }
        playerData.Quests.Remove(longestQuestEndTimeQuestData);
        return longestQuestEndTimeQuestData;
    }

    private static PlayerData.QuestData RandomDailyQuest(int tier)
    {
        // Swaps to the other tier of the pair: 1 and 2 swap, as do 3 and 4, and 5 and 6; e.g. an
        // expired tier 4 quest is followed by a tier 3 one.
        if (tier % 2 == 0)
        {
            tier--;
        }
        else
        {
            tier++;
        }

        PlayerData.QuestData questData = new PlayerData.QuestData();
        var dailyQuestList = DailyQuestDataList.DailyQuestList;
        var questWithTier = dailyQuestList.FindAll(q => q.Tier == tier);

        // Picks uniformly among all definitions of that tier.
        var i = rand.Next(questWithTier.Count);
        questData.Id = questWithTier[i].Id;
        questData.Progress = 0;
        questData.RewardClaimed = false;
        // Start is today's local midnight and end is the next one, both in UTC, so the quest lasts
        // until the day rolls over.
        questData.QuestStartTime = DateTime.Today.ToUniversalTime();
        questData.QuestEndTime = DateTime.Today.ToUniversalTime().AddDays(1);

        List<string> extraValue = new List<string>();
        // Adds one extra value per collective step and joins them with commas. A step with no
        // special EventId adds an empty string, so two such steps give ",".
        foreach (var cq in questWithTier[i].CollectiveQuestList)
        {
            extraValue.Add(ProcessExtraEventValue(cq.EventId));
        }

        if (extraValue.Count > 0)
        {
            questData.ExtraId = string.Join(",", extraValue.ToArray());
        }
        else
        {
            questData.ExtraId = string.Empty;
        }

        return questData;
    }

    private static string ProcessExtraEventValue(string type)
    {
        string returnVal = string.Empty;

        switch (type)
        {
            case "RandLevelId":
                // rand.Next excludes its upper bound, hence the +1: with node 12 last unlocked,
                // the level id falls from 1 to 12.
                returnVal = rand.Next(1, UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(true) + 1).ToString();
                break;
            default:
                break;
        }

        return returnVal;
    }

    #endregion

    #region data access

    private static DailyQuestData LoadDailyQuestData()
    {
        string dailyQuestDataXML = FileManager.LoadAppFile("DailyQuestData.xml");
        if (!string.IsNullOrEmpty(dailyQuestDataXML))
        {
            DailyQuestData data = XML.DeserializeObject<DailyQuestData>(dailyQuestDataXML);
            return data;
        }

        return null;
    }

    public static void SaveDailyQuestStatus()
    {
        string XMLString = XML.SerializeObject(playerData);

        // Release builds pass SaveUserFile a key string that LoadDailyQuestStatus uses to decrypt,
        // while debug builds write plain XML, so a file must be read by the same kind of build
        // that wrote it.
        bool isThreadedQueue = CYROTOConfig.inst.ThreadedSaveUserFileOperation;

        if(!Debug.isDebugBuild)
        {
            FileManager.SaveUserFile(CYROTO.AccountId + "/DailyQuestUserData.xml", XMLString, isThreadedQueue, "<quest-data-key>", null);
        }
        else
        {
            FileManager.SaveUserFile(CYROTO.AccountId + "/DailyQuestUserData.xml", XMLString, isThreadedQueue, string.Empty, null);
        }
    }

    public static void LoadDailyQuestStatus()
    {
        string filePath = CYROTO.AccountId + "/DailyQuestUserData.xml";
        string XMLString = FileManager.LoadUserFile(filePath);

        if (XMLString != String.Empty)
        {
            if (!Debug.isDebugBuild)
            {
                try
                {
                    var decipheredXML = StringCipher.Decrypt(XMLString, "<quest-data-key>");
                    playerData = XML.DeserializeObject<PlayerData>(decipheredXML);
                }
                catch (FormatException)
                {
                    GenerateDefaultPlayerData();
                }
            }
            else
            {
                playerData = XML.DeserializeObject<PlayerData>(XMLString);
            }
        }
        else
        {
            // With no saved file, the player also starts from default quests.
            GenerateDefaultPlayerData();
        }
    }

    public static void SetPlayerData(PlayerData data)
    {
        // Incoming data must hold at least the three visible slots; its list is taken over and
        // rotated, otherwise defaults are generated.
        if (data.Quests != null && data.Quests.Count >= MAX_QUEST_NUMBER)
        {
            playerData.Quests = data.Quests;
            InitialDailyQuestUser();
        }
        else
        {
            GenerateDefaultPlayerData();
        }

        // Checked again after rotation, so playerData does not end with fewer than three quests.
        if (playerData.Quests.Count < MAX_QUEST_NUMBER)
        {
            GenerateDefaultPlayerData();
        }
    }

    public static void GenerateDefaultPlayerData()
    {
        playerData = new PlayerData();
        playerData.Quests = new List<PlayerData.QuestData>();

        PlayerData.QuestData questData = new PlayerData.QuestData();
        // Each slot gets one of its two tiers at random, e.g. idx 1 in the first slot gives
        // "DQT2001".
        var idx = rand.Next(2);
        questData.Id = "DQT" + (1 + idx) + "001";
        questData.Progress = 0;
        questData.RewardClaimed = false;
        // The default end time is already past, so the InitialDailyQuestUser call at the end
        // replaces each of these with a freshly dated random quest of the paired tier.
        questData.QuestStartTime = default(DateTime);
        questData.QuestEndTime = default(DateTime);
        questData.ExtraId = string.Empty;
        playerData.Quests.Add(questData);

        PlayerData.QuestData questData2 = new PlayerData.QuestData();
        idx = rand.Next(2);
        questData2.Id = "DQT" + (3 + idx) + "002";
        questData2.Progress = 0;
        questData2.RewardClaimed = false;
        questData2.QuestStartTime = default(DateTime);
        questData2.QuestEndTime = default(DateTime);
        questData2.ExtraId = string.Empty;
        playerData.Quests.Add(questData2);

        PlayerData.QuestData questData3 = new PlayerData.QuestData();
        idx = rand.Next(2);
        questData3.Id = "DQT" + (5 + idx) + "001";
        questData3.Progress = 0;
        questData3.RewardClaimed = false;
        questData3.QuestStartTime = default(DateTime);
        questData3.QuestEndTime = default(DateTime);
        questData3.ExtraId = string.Empty;
        playerData.Quests.Add(questData3);

        InitialDailyQuestUser();
    }

    #endregion

    #region collective manager integration

    public static void StartRecordCollective()
    {
        // Level-period quests that were not finished restart at zero before the snapshot is taken.
        ResetQuestProgrssByPeriodTime(DailyPeriodDefinition.DailyPeriodType.Level);
        collectiveSnapshot = new Dictionary<string, long>();
        foreach (var quest in playerData.Quests)
        {
            if (quest.RewardClaimed)
            {
                //avoid counting claimed quest
                continue;
            }

            var dailyQuestInfo = GetQuestById(quest.Id);
            if (dailyQuestInfo != null)
            {
                foreach (var dailyQuest in dailyQuestInfo.CollectiveQuestList)
                {
                    List<string> extraEventValueList = CurrentUserExtraValue(dailyQuestInfo);
                    string uniqueId = string.Empty;

                    // A quest's random extra values make its key distinct, so a quest aimed at
                    // level 7 does not share a counter with one aimed at level 3.
                    if (quest.ExtraId != null && quest.ExtraId.Length > 0)
                    {
                        uniqueId = quest.ExtraId;
                    }

                    // Quests with the same collective id and ExtraId share one snapshot; this
                    // check keeps the first value and avoids adding a duplicate key.
                    if (!collectiveSnapshot.ContainsKey(dailyQuest.CollectiveId + uniqueId))
                    {
                        var collectiveIdList = dailyQuest.CollectiveId.Split('|').ToList<string>();
                        var EventIdList = dailyQuest.EventValue.Split('|').ToList<string>();
                        long snapshotValue = 0;

                        // With extra values, the count is filtered by them; otherwise it is
                        // filtered by the '|'-separated EventValue entries.
                        if (extraEventValueList.Count > 0)
                        {
                            snapshotValue = CollectiveManager.CountValueByCollectionDataEventIdList(collectiveIdList,extraEventValueList);
                        }
                        else
                        {
                            snapshotValue = CollectiveManager.CountValueByCollectionDataEventValueList(collectiveIdList, EventIdList);
                        }

                        collectiveSnapshot.Add(dailyQuest.CollectiveId + uniqueId, snapshotValue);
                    }
                }
            }
        }

        Prime31.Utils.logObject(collectiveSnapshot);
    }

    public static void StopRecordCollective()
    {
        // Must follow StartRecordCollective: steps whose key was not snapshotted get no progress.
        foreach (var quest in playerData.Quests)
        {
            if (quest.RewardClaimed)
            {
                //avoid calculate claimed quest
                continue;
            }

            var dailyQuestInfo = GetQuestById(quest.Id);
            if (dailyQuestInfo != null)
            {
                foreach (var dailyQuest in dailyQuestInfo.CollectiveQuestList)
                {
                    List<string> extraEventValueList = CurrentUserExtraValue(dailyQuestInfo);
                    string uniqueId = string.Empty;

                    if (quest.ExtraId != null && quest.ExtraId.Length > 0)
                    {
                        uniqueId = quest.ExtraId;
                    }

                    if (collectiveSnapshot.ContainsKey(dailyQuest.CollectiveId + uniqueId))
                    {
                        var collectiveIdList = dailyQuest.CollectiveId.Split('|').ToList<string>();
                        var EventIdList = dailyQuest.EventValue.Split('|').ToList<string>();
                        long stop = 0;

                        if (extraEventValueList.Count > 0)
                        {
                            stop = CollectiveManager.CountValueByCollectionDataEventIdList(collectiveIdList, extraEventValueList);
                        }
                        else
                        {
                            stop = CollectiveManager.CountValueByCollectionDataEventValueList(collectiveIdList, EventIdList);
                        }

                        // Growth since the snapshot, e.g. a counter at 40 that later reads 46 adds
                        // 6 to progress.
                        var diff = stop - collectiveSnapshot[dailyQuest.CollectiveId + uniqueId];

                        // A GoalPoint of -1 only sets progress to -1, and only once the counter
                        // has moved; a progress of -1 is not added to.
                        if (dailyQuest.GoalPoint != -1 && quest.Progress != -1)
                        {
                            quest.Progress += diff;
                        }
                        else if (dailyQuest.GoalPoint == -1 && diff > 0)
                        {
                            quest.Progress = -1;
                        }
                    }
                }
            }
        }

        // The reset runs again after counting, so a Level-period quest that did not reach its goal
        // in this level goes back to 0, as does any negative progress.
        ResetQuestProgrssByPeriodTime(DailyPeriodDefinition.DailyPeriodType.Level);
        InventoryManager.Instance.SetDirty();
    }

    private static void ResetQuestProgrssByPeriodTime(DailyPeriodDefinition.DailyPeriodType period)
    {
        foreach (var quest in playerData.Quests)
        {
            var dailyQuestInfo = GetQuestById(quest.Id);
            if (dailyQuestInfo != null)
            {
                foreach (var dailyQuest in dailyQuestInfo.CollectiveQuestList)
                {
                    // Resets are checked per step: e.g. on a Level quest with goal 10, progress 7
                    // becomes 0 while progress 10 stays; negative progress resets in every period.
                    if ((dailyQuestInfo.Period == period && quest.Progress < dailyQuest.GoalPoint) || quest.Progress < 0)
                    {
                        quest.Progress = 0;
                    }
                }
            }
        }
    }

    #endregion

    #region quest data access

    public static long GetCurrentDailyQuestProgress(DailyQuest dailyQuest)
    {
        var userQuestProgress = playerData.Quests.Find(q => q.Id == dailyQuest.Id);
        // Negative progress and missing quests both read as 0.
        if (userQuestProgress != null && userQuestProgress.Progress >= 0)
        {
            return userQuestProgress.Progress;
        }

        return 0;
    }

    public static List<string> CurrentUserExtraValue(DailyQuest dailyQuest)
    {
        var userQuestProgress = playerData.Quests.Find(q => q.Id == dailyQuest.Id);

        // A lone "," is what two steps without special EventIds produce, so it counts as having no
        // extra values.
        if (userQuestProgress.ExtraId == null || userQuestProgress.ExtraId == string.Empty || userQuestProgress.ExtraId == ",")
        {
            return new List<string>();
        }
        
        var splitString = userQuestProgress.ExtraId.Split(',');
        List<string> returnList = new List<string>(splitString);

        return returnList;
    }

    public static List<PlayerData.QuestData> GetPlayerQuestData()
    {
        return playerData.Quests;
    }

    public static DateTime GetLongestQuestEndTime()
    {
        // Starts from a fresh QuestData, so if no quest ends later, that object's end time is
        // returned.
        var longestQuestEndTimeQuestData = new PlayerData.QuestData();
        foreach(var q in playerData.Quests)
        {
            if (q.QuestEndTime > longestQuestEndTimeQuestData.QuestEndTime)
            {
                longestQuestEndTimeQuestData = q;
            }
        }

        return longestQuestEndTimeQuestData.QuestEndTime;
    }

    public static DailyQuest GetQuestById(string id)
    {
        return DailyQuestDataList.DailyQuestList.Find(q => q.Id == id);
    }

    public static bool IsRewardClaimed(DailyQuest dailyQuest)
    {
        var currentQuest = playerData.Quests.FindIndex(a => a.Id == dailyQuest.Id);
        if (currentQuest == -1)
        {
            return false;
        }
        var quest = playerData.Quests[currentQuest];
        return quest.RewardClaimed;
    }

    public static bool IsRewardReadyToClaim(DailyQuest dailyQuest)
    {
        if (dailyQuest != null)
        {
            var progress = GetCurrentDailyQuestProgress(dailyQuest);
            // The goal comes from the first step with a non-negative GoalPoint, and the ratio is
            // capped at 1: e.g. progress 12 against goal 10 counts as complete.
            var goalPoint = dailyQuest.CollectiveQuestList.Find(q => q.GoalPoint >= 0).GoalPoint;
            var completionPercentage = Math.Min((float)progress / (float)goalPoint, 1f);
            if (completionPercentage >= 1 && !IsRewardClaimed(dailyQuest))
            {
                return true;
            }
        }

        return false;
    }

    public static void SetClaimedReward(DailyQuest dailyQuest)
    {
        var currentQuest = playerData.Quests.FindIndex(a => a.Id == dailyQuest.Id);
        if (currentQuest == -1)
        {
            return;
        }

        playerData.Quests[currentQuest].RewardClaimed = true;
        // Sends a DailyCompleted event for the quest id with value 1, then syncs achievements
        // against the collective save data.
        CollectiveManager.SendEventMessage(CollectiveEventDefinition.EventDataType.DailyCompleted, dailyQuest.Id, 1, false, true);
        AchievementManager.SyncAchievementStatusWithCurrentCollectiveSaveData();
    }

    public static int GetNumberOfQuestReadyToClaim()
    {
        var result = 0;
        int ctr = 0;
        foreach (var quest in playerData.Quests)
        {
            // Only the first three entries, the visible slots, are counted; queued quests are
            // skipped.
            if (ctr == 3)
            {
                break;
            }
            ctr++;
            
            DailyQuest q = GetQuestById(quest.Id);
            if (q != null && IsRewardReadyToClaim(q))
            {
                result++;
            }
        }

        return result;
    }

    public static bool IsUserUnlockingQuestSystem()
    {
        return UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false) > QUEST_UNLOCK_AFTER_LEVEL_ID;
    }

    public static bool IsCanPromptQuestPopup()
    {
        return UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false) > QUEST_APPEAR_AFTER_LEVEL_ID;
    }

    #endregion

    #region DailyQuestRotationInformation

    public static void UpdateQuestRotation()
    {
        // Reruns the expiry pass; a slot holding a known quest that has not expired is left
        // unchanged.
        InitialDailyQuestUser();
    }

    #endregion

}
