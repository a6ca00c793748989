/// <summary>
/// Scene ids; the names are also used as analytics labels.
/// </summary>
public enum SceneID
{
	LevelSelect,
	AdventureScreen,
}
