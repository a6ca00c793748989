/// <summary>
/// Class names used as keys of sequence assets, as other callers pass GetType().Name.
/// </summary>
public static class ClassNameHolder
{
	public const string LEVEL_SELECT_GUI = "LevelSelectGUI";
}
