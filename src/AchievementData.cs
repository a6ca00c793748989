using System.Collections.Generic;

/// <summary>
/// Achievement catalogue read from AchievementData.xml.
/// </summary>
public class AchievementData
{
    public List<Achievement> AchievementList { get; set; }
}
