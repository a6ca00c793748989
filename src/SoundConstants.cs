//
//  Sound constant file
//

/*
 * Common sound enum
 */
public enum COMMON_SOUNDS
{
	/// <summary>
	/// Numbering starts at 1001 and counts up, so LoaderOut is 1002 and GoldGot is 1010.
	/// </summary>
	LoaderIn = 1001,
    LoaderOut,
    SidePanelIn,
    SidePanelOut,
    MainPopUpIn,
    MainPopUpOut,
    FriendSliderIn,
    FriendSliderOut,
	PageFlip,
	GoldGot
}



/// <summary>
/// Unlike the other sound enums here, BGM is numbered from 0. NONE is last at 10, not 0, so an
/// unset BGM value is ADV_INTRO.
/// </summary>
public enum BGM
{
    ADV_INTRO,
    ADV_LOOP,
	GAMEPLAY_INTRO,
	GAMEPLAY_LOOP,
    BOSS_INTRO,
    BOSS_LOOP,
	WIN_INTRO,
	WIN_LOOP,
	LOSE_INTRO,
	LOSE_LOOP,
    NONE
}

public enum ADVENTURE_SOUNDS
{
	/// <summary>
	/// Starts at 2001, so ChapterGateSearchFail is 2012. The sound enums start at separate
	/// thousands (1001, 2001, 3001, 4001, 5001), and none reaches the next base, so their numbers
	/// don't collide.
	/// </summary>
	BGM = 2001,
    LevelTraverse,
    LevelUnlocked,
	WorldDeparture,
	WorldArrival,
	ChapterFinalize,
	ChapterUnlocked,
    PermaShopEntry,
    PermaShopExit,
	ChapterGateSearchResult,
	ChapterGateSearchSuccess,
	ChapterGateSearchFail
}



/*
 * Boss screen sounds
 */
public enum BOSS_SOUNDS
{
	/// <summary>
	/// Starts at 5001, so BossIdle is 5007.
	/// </summary>
	BossWin = 5001,
	BossLosingTheMask,
	BossDefeated,
	BossDamaged,
	BossReadyToAttack,
	BossAttack,
	BossIdle
}


/*
 * Game screen sounds
 */
public enum GAMEPLAY_SOUNDS
{
	/// <summary>
	/// Starts at 3001 and runs to StandardBlockerReduced at 3041.
	/// </summary>
	BGMMain = 3001,
	BGMSuccess,
	BGMFailed,
	
	CubeSelect,
	CubeDeselect,
	CubeSwitch,
	CubeBump,
	CubeBumpMulti,
	CubeDropValid,
	CubeDropInvalid,
	CubePlaceValid,
	CubePlaceInvalid,
	CubeCombineVar01,
	CubeCombineVar02,
	CubeCombineVar03,
	
	EscalationStep01,
	EscalationStep02,
	EscalationStep03,
	EscalationStep04,
	EscalationStep05,
	CubeCollected,
	ObstacleCollected,
	GoalReminding,
	
	TilebombPlaySpawn,
	TilebombCompensationSpawn,
	
	TileblastVertical,
	TileblastHorizontal,
	TileblastCross,
	TileblastSurround,
	TileblastSuper,
	
	InstructionIn,
	InstructionOut,
	GameboardIn,
	GameboardOut,
	
	BonusIn,
	BonusOut,
	
	MoveAdded,
	
	/// <summary>
	/// CubeCombineVar04 comes after MoveAdded, so it is 3038 and not adjacent to CubeCombineVar03
	/// at 3015. Adding sounds only at the end keeps every earlier value unchanged.
	/// </summary>
	CubeCombineVar04,
	
	CubeShatter,
	
	WallBlockerCracked,
	StandardBlockerReduced
}

public enum BOOSTER_SOUNDS
{
	/// <summary>
	/// The Select, Deselect and Execute groups list the same five boosters in the same order, so
	/// matching sounds are 5 apart. For example, ShuffleBoard is 4002, 4007 and 4012. The
	/// brief-booster groups that follow are 3 apart: 4016 to 4018, then 4019 to 4021.
	/// </summary>
	GameBoosterSelectDestroyObject = 4001,
	GameBoosterSelectShuffleBoard,
	GameBoosterSelectNoTimeLimitation,
	GameBoosterSelectRemoveColorCube,
	GameBoosterSelectStunBoss,
	
	GameBoosterDeselectDestroyObject,
	GameBoosterDeselectShuffleBoard,
	GameBoosterDeselectNoTimeLimitation,
	GameBoosterDeselectRemoveColorCube,
	GameBoosterDeselectStunBoss,
	
	GameBoosterExecuteDestroyObject,
	GameBoosterExecuteShuffleBoard,
	GameBoosterExecuteNoTimeLimitation,
	GameBoosterExecuteRemoveColorCube,
	GameBoosterExecuteStunBoss,
	
	BriefBoosterSelectRandomSurroundTilebombs,
	BriefBoosterSelectRandomLineTilebombs,
	BriefBoosterSelectRandomColorTilebombs,
	
	BriefBoosterDeselectRandomSurroundTilebombs,
	BriefBoosterDeselectRandomLineTilebombs,
	BriefBoosterDeselectRandomColorTilebombs
}
