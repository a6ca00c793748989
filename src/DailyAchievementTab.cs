/// <summary>
/// Tabs of the daily quest and achievement popup, in the order of their tab indices.
/// </summary>
public enum DailyAchievementTab
{
	Daily = 0,
	Achievement = 1
}
