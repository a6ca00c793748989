using System;

/// <summary>
/// Remembers which holiday campaigns the player has visited this year, in PersistentStorage under
/// "HolidayVisit_&lt;campaign&gt;" (the value is the year of the visit).
/// </summary>
public static class HolidayVisitRecordManager
{
	private const string KEY_PREFIX = "HolidayVisit_";

	public static bool IsEventAlreadyVisit(string campaignName)
	{
		return PersistentStorage.GetString(KEY_PREFIX + campaignName) == DateTime.Now.Year.ToString();
	}
}
