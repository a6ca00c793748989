/// <summary>
/// Sound ids of the level-select map.
/// </summary>
public static class SFXSource
{
	/// <summary>
	/// Each id is the numeric value of its ADVENTURE_SOUNDS member, fixed at compile time. So these
	/// constants can serve as switch case labels, and they follow any renumbering of that enum.
	/// </summary>
	public const int LEVEL_SELECT_JUST_PASSED_LEVEL = (int)ADVENTURE_SOUNDS.LevelUnlocked;
	public const int LEVEL_SELECT_TRANSITION = (int)ADVENTURE_SOUNDS.WorldDeparture;
	public const int LEVEL_SELECT_AVATAR_TRANSITION = (int)ADVENTURE_SOUNDS.LevelTraverse;
	public const int LEVEL_SELECT_REVEAL_LEVEL_NODE = (int)ADVENTURE_SOUNDS.ChapterUnlocked;
	public const int LEVEL_SELECT_PLANET_LAND = (int)ADVENTURE_SOUNDS.WorldArrival;
	public const int GATE_OPEN_PASSPORT = (int)ADVENTURE_SOUNDS.ChapterGateSearchSuccess;
}
