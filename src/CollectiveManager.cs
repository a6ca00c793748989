/*
 * Tracks the player's collection progress and level stars in static state shared by every method.
 * Init loads the type definitions from CollectiveData.xml and creates the message queue.
 * SendEventMessage only queues an event. SaveCollectiveData later applies the queued events to
 * playerData's collections and empties the queue. The Count methods sum the stored Collected
 * values, and the star methods read and raise per-level stars. Init must run first: before it,
 * messages are dropped and GenerateDefaultPlayerData has no queue to clear.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class CollectiveManager
{
    /// <summary>
    /// Set once by Init; SendEventMessage ignores events while it is false.
    /// </summary>
    private static bool _isInit = false;

    public static CollectiveData CollectiveDataList { get; private set;}
    public static List<CollectiveMessage> CollectiveMessageList { get; private set;}

    private static PlayerData playerData{ get; set;}

    /// <summary>
    /// True when the loaded player data has no level stars; AddStartCollectiveForPrevVersionUser
    /// then backfills star events.
    /// </summary>
    public static bool IsFirstUserForCollectiveData { get; set; }

    public static bool IsInit
    {
        get { return _isInit; }
    }

    public static void Init()
    {
        // Repeated calls keep the existing queue and definitions.
        if (_isInit) return;
            
        playerData = new PlayerData();
        CollectiveMessageList = new List<CollectiveMessage>();
        
        CollectiveDataList = LoadCollectiveData();
        // With an empty type list, later Find calls on types return null instead of failing on a
        // null list.
        if(CollectiveDataList == null)
        {
            CollectiveDataList = new CollectiveData();
            CollectiveDataList.CollectiveTypeList = new List<CollectiveTypeData>();
        }
        _isInit = true;
    }

    public static List<PlayerData.CollectionData> GetCollectivePlayerData()
    {
        return playerData.Collections;
    }

    private static CollectiveData LoadCollectiveData()
    {
        const string fileName = "CollectiveData.xml";
        var xmlString = FileManager.LoadAppFile(fileName);
        // An empty or missing file yields null, which Init replaces with empty definitions.
        if (!string.IsNullOrEmpty(xmlString)) return XML.DeserializeObject<CollectiveData>(xmlString);

        return null;
    }

    /// <summary>
    /// Nothing is stored here; Replace and Highest only take effect when SaveCollectiveData applies
    /// the message.
    /// </summary>
    public static void SendEventMessage(CollectiveEventDefinition.EventDataType eventDataType, string dataValue = "", int collected = 1, bool replace = false,  bool highest = true)
    {
        if(!_isInit) return;
        
        CollectiveMessage tmpMessage = new CollectiveMessage();
        tmpMessage.EventDataType = eventDataType;
        tmpMessage.ValueData = dataValue;
        tmpMessage.Collected = collected;
        tmpMessage.Replace = replace;
        tmpMessage.Highest = highest;
        
        CollectiveMessageList.Add(tmpMessage);
    }

    /// <summary>
    /// A null eventId sums every value in the collection, otherwise only values whose Id equals it.
    /// For values ("1",2) and ("5",3), null gives 5 and "5" gives 3; an empty string matches only
    /// an empty Id.
    /// </summary>
    public static int CountCollectionDataById(string collectionId, string eventId = null)
    {
        int collected = 0;

        PlayerData.CollectionData type = playerData.Collections.Find(c => c.Id == collectionId);
        if (type == null) return 0;

        if(eventId == null)
        {
            foreach (PlayerData.ValueCollectionData value in type.Values)
            {
                collected += value.Collected;
            }
            return collected;
        }

        foreach (PlayerData.ValueCollectionData value in type.Values)
        {
            if (eventId == value.Id) collected += value.Collected;
        }

        return collected;
    }

    /// <summary>
    /// Unlike CountCollectionDataById, null and empty both mean all values; any other value is
    /// first translated to its event Id through the definitions.
    /// </summary>
    public static int CountCollectionDataByEventValue(string collectionId, string eventValue = null)
    {
        int collected = 0;
        
        PlayerData.CollectionData type = playerData.Collections.Find(c => c.Id == collectionId);
        if (type == null) return 0;

        if(eventValue == null || eventValue == string.Empty)
        {
            foreach (PlayerData.ValueCollectionData value in type.Values)
            {
                collected += value.Collected;
            }
            return collected;
        }

        foreach (PlayerData.ValueCollectionData value in type.Values)
        {
            // The lookup gives the same Id on every pass; a value with no event maps to an empty
            // string.
            var eventId = FindCollectiveIDByEventValue(collectionId, eventValue);
            if (eventId == value.Id) collected += value.Collected;
        }

        return collected;
    }

    /// <summary>
    /// A null list sums every value. Otherwise each list entry adds on its own, so an empty entry
    /// adds every value and a repeated entry counts twice. With entries {"", "a"}, where "a" maps
    /// to Id "1", a stored ("1",4) adds 8.
    /// </summary>
    public static long CountValueByCollectionDataEventValueList(List<string> collectionIdList, List<string> eventValues = null)
    {
        long total = 0;

        foreach (var collectionId in collectionIdList)
        {
            var data = playerData.Collections.Find(c => c.Id == collectionId);
            if (data == null) continue;
            
            foreach (var value in data.Values)
            {
                if (eventValues == null)
                {
                    total += value.Collected;
                    continue;
                }

                foreach (var eventValue in eventValues)
                {
                    if (eventValue == string.Empty)
                    {
                        total += value.Collected;
                        continue;
                    }

                    var eventId = FindCollectiveIDByEventValue(collectionId, eventValue);
                    if (eventId == value.Id) total += value.Collected;
                }
            }
        }
        
        return total;
    }

    /// <summary>
    /// Same counting as the event-value version, but entries are matched against stored Ids
    /// directly, with no definition lookup.
    /// </summary>
    public static int CountValueByCollectionDataEventIdList(List<string> collectionIdList, List<string> eventIds = null)
    {
        int total = 0;

        foreach (var collectionId in collectionIdList)
        {
            var data = playerData.Collections.Find(c => c.Id == collectionId);
            if (data == null) continue;
            
            foreach (var value in data.Values)
            {
                if (eventIds == null)
                {
                    total += value.Collected;
                    continue;
                }

                foreach (var eventId in eventIds)
                {
                    if (eventId == string.Empty)
                    {
                        total += value.Collected;
                        continue;
                    }

                    if (eventId == value.Id) total += value.Collected;
                }
            }
        }
        
        return total;
    }
    
    /// <summary>
    /// Swaps in a new list rather than clearing the old one.
    /// </summary>
    public static void ClearMessage()
    {
        CollectiveMessageList = new List<CollectiveMessage>();
    }

    /// <summary>
    /// Reads the per-account file named from the account id. Non-debug builds decrypt it with a
    /// fixed key before parsing and fall back to defaults on FormatException. Debug builds parse
    /// the plain XML. An empty file also gives defaults.
    /// </summary>
    private static void LoadCollectiveSaveData()
    {
		const string collectiveSavedataFile = "/CollectiveUserData.xml";
        var saveFile = PPLSDK.AccountId + collectiveSavedataFile;
        var dataXml = FileManager.LoadUserFile(saveFile);

        if (dataXml != string.Empty)
        {
            if (!Debug.isDebugBuild)
            {
                try
                {
                    string encryptXml = StringCipher.Decrypt(dataXml, "CIPHER_KEY_PLACEHOLDER");
                    playerData = XML.DeserializeObject<PlayerData>(encryptXml);
                    if (playerData.UserLevelStars.Count != 0) IsFirstUserForCollectiveData = false;
                    else IsFirstUserForCollectiveData = true;
                }
                catch (System.FormatException)
                {
                    GenerateDefaultPlayerData();
                }
            }
            else
            {
                playerData = XML.DeserializeObject<PlayerData>(dataXml);
                if (playerData.UserLevelStars.Count != 0) IsFirstUserForCollectiveData = false;
                else IsFirstUserForCollectiveData = true;
            }
        }
        else
		{
			GenerateDefaultPlayerData();
		}
    }
    
    /// <summary>
    /// Collections and stars are taken separately. Empty or null collections reset everything
    /// through GenerateDefaultPlayerData, which replaces playerData and clears queued messages. The
    /// stars are then copied onto that new object.
    /// </summary>
    public static void SetPlayerData(PlayerData data)
    {
        if (data.Collections != null && data.Collections.Count > 0)
            playerData.Collections = data.Collections;
        else
            GenerateDefaultPlayerData();
                    
        if (data.UserLevelStars != null && data.UserLevelStars.Count > 0)
            playerData.UserLevelStars = data.UserLevelStars;
        else
        {
            playerData.UserLevelStars = new List<PlayerData.LevelStarsData>();
            IsFirstUserForCollectiveData = true;
        }
    }
    
    public static void SaveCollectiveData()
    {
        // With no collections, the queue is left untouched for a later call.
        if (playerData.Collections == null) return;

        foreach (var message in CollectiveMessageList)
        {
            var collectiveType =
                CollectiveDataList.CollectiveTypeList.Find(c => c.Type == message.EventDataType);
            // Messages whose type has no definition are skipped but are still cleared at the end.
            if (collectiveType == null) continue;
            
            var eventData = collectiveType.CollectEventDataList.Find(c => c.Value == message.ValueData);
            // An unmatched value falls back to the type's first event, so the type needs at least
            // one event.
            if (eventData == null) eventData = collectiveType.CollectEventDataList[0];
            
            var isCollectionExist = playerData.Collections.FindIndex(c => c.Id == collectiveType.Id) != -1;
            if (isCollectionExist)
            {
                foreach (var collection in playerData.Collections)
                {
                    if (collection.Id != collectiveType.Id) continue;

                    var isValueExist = collection.Values.FindIndex
                    (c => eventData.IsHasId() ? c.Id == eventData.Id : c.Id == message.ValueData) != -1;

                    if (isValueExist)
                    {
                        collection.Values.Where
                        (w => w.Id == eventData.Id || w.Id == message.ValueData).ToList().ForEach(s =>
                        {
                            if (message.Replace)
                            {
                                // With a stored 5 and a message of 3, Replace with Highest keeps
                                // 5, Replace alone sets 3, and no Replace adds to 8.
                                if (message.Highest && s.Collected < message.Collected
                                    || !message.Highest)
                                {
                                    s.Collected = message.Collected;
                                }
                            }
                            else
                            {
                                s.Collected += message.Collected;
                            }
                        });
                    }
                    else
                    {
                        var tmpValue = new PlayerData.ValueCollectionData();
                        // First entry for this key starts at the message's count, whatever Replace
                        // says.
                        tmpValue.Id = eventData.IsHasId() ? eventData.Id : message.ValueData;
                        tmpValue.Collected = message.Collected;
                        collection.Values.Add(tmpValue);
                    }
                }
            }
            else
            {
                // First event of a type creates its collection with a single value.
                var tmpCollection = new PlayerData.CollectionData();
                tmpCollection.Id = collectiveType.Id;
                tmpCollection.Values = new List<PlayerData.ValueCollectionData>();

                var tmpValue = new PlayerData.ValueCollectionData();
                tmpValue.Id = eventData.IsHasId() ? eventData.Id : message.ValueData;
                tmpValue.Collected = message.Collected;
                tmpCollection.Values.Add(tmpValue);

                playerData.Collections.Add(tmpCollection);
            }
        }

        // Marks the inventory for saving before emptying the queue.
        InventoryManager.Instance.SetDirty();
        ClearMessage();
    }
    
    public static string FindCollectiveIDByEventValue(string collectiveId, string value)
    {
        // Returns an empty string when the type has this Id but no event has the value.
        return CollectiveDataList.CollectiveTypeList.Find
        (c => c.Id == collectiveId).GetCollectEventIdByValue(value);
    }

    public static void AddStartCollectiveForPrevVersionUser(int levelId)
    {
        // Backfills a level only for a first user, or when the level has no star record yet, using
        // the star count from the progress controller.
        if (IsFirstUserForCollectiveData || !IsHasLevelStar(levelId))
        {
            var star = UserProgressHandler.GetInstance().Controller.GetLevelStar(levelId);
            if (star <= 0) return;

            var eventType = CollectiveEventDefinition.EventDataType.EarnedOneStar;
            // 2 and 3 pick their own events; any other positive count stays EarnedOneStar.
            switch (star)
            {
                case 2:
                    eventType = CollectiveEventDefinition.EventDataType.EarnedTwoStar;
                    break;
                case 3:
                    eventType = CollectiveEventDefinition.EventDataType.EarnedThreeStar;
                    break;
            }
            SetLevelStar(levelId, star);
            // The star is stored at once, while the event waits for SaveCollectiveData; the level
            // id is the event value.
            SendEventMessage(eventType, levelId.ToString());
        }
    }

    public static int GetLevelStar(int levelId)
    {
        var level = playerData.UserLevelStars.Find(l => l.LevelId == levelId);
        if (level != null) return level.Star;
        // Levels without a record report 0.
        return 0;
    }

    private static bool IsHasLevelStar(int levelId)
    {
        var level = playerData.UserLevelStars.Find(l => l.LevelId == levelId);
        return !(level == null);
    }

    public static void SetLevelStar(int levelId, int star)
    {
        var level = playerData.UserLevelStars.FindIndex(l => l.LevelId == levelId);
        if (level == -1)
            playerData.UserLevelStars.Add(new PlayerData.LevelStarsData(){LevelId = levelId, Star = star});
        else
        {
            // Stars only rise: a stored 2 stays 2 for star 1 and becomes 3 for star 3.
            if (playerData.UserLevelStars[level].Star < star)
                playerData.UserLevelStars[level].Star = star;
        }
    }

    /// <summary>
    /// Sums Star over all recorded levels; 0 when none.
    /// </summary>
    public static int GetTotalUserStars()
    {
        var totalUserStars = 0;

        foreach (var level in playerData.UserLevelStars)
        {
            totalUserStars += level.Star;
        }

        return totalUserStars;
    }

    /// <summary>
    /// Drops queued messages, then builds fresh data: one seeded collection with value ("1",1), no
    /// stars, and the first-user flag set.
    /// </summary>
    public static void GenerateDefaultPlayerData()
    {
        CollectiveMessageList.Clear();
        playerData = new PlayerData();
        playerData.Collections = new List<PlayerData.CollectionData>();
        var testData = new PlayerData.CollectionData();
        testData.Id = "CDID0026";
        testData.Values = new List<PlayerData.ValueCollectionData>()
        {
            new PlayerData.ValueCollectionData(){Id = "1", Collected = 1}
        };
        playerData.Collections.Add(testData);

        playerData.UserLevelStars = new List<PlayerData.LevelStarsData>();
        IsFirstUserForCollectiveData = true;
    }

    public static List<PlayerData.LevelStarsData> GetUserLevelStar()
    {
        return playerData.UserLevelStars;
    }
}

/// <summary>
/// A queued event for SaveCollectiveData: its type, value key, amount and how the amount is
/// applied.
/// </summary>
public class CollectiveMessage
{
    public CollectiveEventDefinition.EventDataType EventDataType { get; set; }
    public string ValueData { get; set; }
    public int Collected { get; set; }
    public bool Replace { get; set; }
    public bool Highest { get; set; }
}
