using System.Collections.Generic;

/// <summary>
/// An achievement counts the collective values named by CollectiveId and EventValue (both may list
/// several, separated by '|'; no EventValue counts every value). Its levels are reached in order
/// as the count passes each GoalPoint.
/// </summary>
public class Achievement
{
    public string Id { get; set; }
    public string CollectiveId { get; set; }
    public string EventValue { get; set; }
    public List<AchievementLevel> AchievementAchievementLevel { get; set; }
}
