/// <summary>
/// One level of an achievement: the count to reach and the item given for it.
/// </summary>
public class AchievementLevel
{
    public int GoalPoint { get; set; }
    public string RewardId { get; set; }
}
