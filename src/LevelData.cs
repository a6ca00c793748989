using System.Collections.Generic;

/// <summary>
/// One level of the level pack (LevelData/LevelDataPack.xml), read with XmlSerializer through its
/// subclass TALRORALevelData. scoreTarget holds the one, two and three star scores in rising order.
/// </summary>
public class LevelData
{
	public int id;
	public string name;
	public string boardName;
	public string backgroundName;
	/// <summary>
	/// Moves or seconds allowed, depending on the level's constraint.
	/// </summary>
	public int objConfig;
	public List<int> targetNumber;
	public List<int> scoreTarget;
}
