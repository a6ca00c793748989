// Stand-in for the maker's in-house SDK: the gift manager (PPLSDK.GiftManager / CYROTO.GiftManager), gift counts kept per account.
using System.Collections.Generic;

/// <summary>
/// Counts gifts by key and level (level 0 for gifts that belong to no level, such as boosters).
/// The list starts empty and is saved per account in "&lt;AccountId&gt;/GiftData.xml".
/// </summary>
public class LocalGiftManager
{
    public class Gift
    {
        public string Key;
        public int LevelId;
        public int Count;
    }

    List<Gift> gifts;
    string giftsFile;

    static string GiftFile { get { return PPLSDK.AccountId + "/GiftData.xml"; } }

    List<Gift> Gifts
    {
        get
        {
            string file = UnityEngine.Application.persistentDataPath + "/" + GiftFile;
            if (gifts == null || giftsFile != file)
            {
                giftsFile = file;
                string xml = FileManager.LoadUserFile(GiftFile);
                gifts = string.IsNullOrEmpty(xml) ? new List<Gift>() : XML.DeserializeObject<List<Gift>>(xml);
            }
            return gifts;
        }
    }

    Gift Find(string key, int levelId)
    {
        return Gifts.Find(g => g.Key == key && g.LevelId == levelId);
    }

    public void AddGift(string key, int levelId = 0, int count = 1)
    {
        if (count <= 0)
            return;
        Gift gift = Find(key, levelId);
        if (gift == null)
        {
            gift = new Gift { Key = key, LevelId = levelId };
            gifts.Add(gift);
        }
        gift.Count += count;
        Save();
    }

    public int GetGiftCount(string key, int levelId = 0)
    {
        Gift gift = Find(key, levelId);
        return gift == null ? 0 : gift.Count;
    }

    /// <summary>Takes one gift; false when there is none.</summary>
    public bool UseGift(string key, int levelId = 0)
    {
        Gift gift = Find(key, levelId);
        if (gift == null || gift.Count <= 0)
            return false;
        gift.Count--;
        if (gift.Count == 0)
            gifts.Remove(gift);
        Save();
        return true;
    }

    void Save()
    {
        FileManager.SaveUserFile(GiftFile, XML.SerializeObject(gifts));
    }
}
