/// <summary>
/// One chapter of the map (LevelData/AdventureData.xml). Its levels run from the level after the
/// previous chapter's LastLevelId to LastLevelId; GateId is the gate node after them, 0 for none.
/// </summary>
public class ChapterData
{
	public int ChapterId;
	public int WorldId;
	public int LastLevelId;
	public bool HasBoss;
	public int GateId;
}
