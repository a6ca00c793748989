/*
 * Plain data shapes for the quest definitions read from DailyQuestData.xml; each quest lists the
 * collective counters whose growth counts toward its goal.
 */
using UnityEngine;
using System.Collections.Generic;

public class DailyQuestData
{
    public List<DailyQuest> DailyQuestList { get; set; }
}

public class DailyQuest
{
    public string Id { get; set; }
    public int Tier { get; set; }
    public string Name { get; set; }
    public string Description { get; set; }
    public string RewardId { get; set; }
    public DailyPeriodDefinition.DailyPeriodType Period { get; set; }
    public List<CollectiveQuest> CollectiveQuestList { get; set; }
}

public class CollectiveQuest
{
    public string CollectiveId { get; set; }
    public string EventValue { get; set; }
    public string EventId { get; set; }
    /// <summary>
    /// A GoalPoint of -1 marks a step that is tracked by any increase rather than by a count.
    /// </summary>
    public int GoalPoint { get; set; }
}

public class DailyPeriodDefinition
{
    public enum DailyPeriodType { Day, Level };
}
