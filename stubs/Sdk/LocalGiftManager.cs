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

    readonly AccountFile<List<Gift>> file = new AccountFile<List<Gift>>("GiftData.xml");

    List<Gift> Gifts
    {
        get { return file.Data; }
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
            Gifts.Add(gift);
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
            Gifts.Remove(gift);
        Save();
        return true;
    }

    void Save()
    {
        file.Save();
    }
}
