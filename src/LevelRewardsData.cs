/*
 * Serializable reward table giving a type-and-id Reward per level for one, two and three stars,
 * plus the levels that unlock an equip slot.
 */
using System.Collections.Generic;

[System.Serializable]
public class LevelRewardsData
{
    [System.Serializable]
    public class Reward
    {
        public string RewardType;
        public string Id;
    }

    [System.Serializable]
    public class LevelReward
    {
        public int Level;
        public Reward OneStar;
        public Reward TwoStars;
        public Reward ThreeStars;
    }

    public List<LevelReward> LevelRewards;
    
    public List<int> LevelsToUnlockEquipSlot;
}
