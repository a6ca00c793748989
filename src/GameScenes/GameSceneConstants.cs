#region GameSceneManager_Constant
/*
	Enumeration of the state of the gameboard scene
*/
namespace GameScenes
{
    /// <summary>
    /// Play is first and so is 0, the value an unset GameSceneState holds. Start and LoadLevel come
    /// after Win and Lose, so they are 4 and 5.
    /// </summary>
    public enum GameSceneState
    {
        Play,
        Pause,
    	Win,
    	Lose,
        Start,
        LoadLevel
    }

    // Enumeration type of event for the gameboard scene
    public enum GAMESCENEMANAGER_EVENT_TYPE
    {
    	QUIT,
    	RESUME,
    	PAUSE,
    	RESET,
    	WIN,
    	LOSE,
    	START,
    	NOMOREMOVE,
    	PLAYTIMEBOMBSEQUENCE,
    	ADDGAMECONSTRAINT,
        /// <summary>
        /// SHOW_GUI follows ADDGAMECONSTRAINT at 9, so it is 10, HIDE_GUI is 11 and
        /// CLOSE_INGAME_OPTION is 12.
        /// </summary>
        SHOW_GUI,
        HIDE_GUI,
        CLOSE_INGAME_OPTION
    };
}
#endregion

#region GameSceneEventCommand_Constant
/*
	Constant value for event driven communication
*/
namespace GameScenes
{
    public enum GameSceneCommandEvent
    {
        /// <summary>
        /// EnableCubeCombine is 0, DisableCubeCombine is 1 and StartSpawnBriefBooster is 2, by
        /// declaration order.
        /// </summary>
        EnableCubeCombine,
        DisableCubeCombine,
        StartSpawnBriefBooster
    }
}
#endregion

#region GameSceneBoardRegistry_Constant
/// <summary>
/// Every member has an explicit number, so values stay fixed even if members are reordered. A new
/// entry needs an unused number; the next free one after Coin is 70.
/// </summary>
public enum BoosterTypeDef
{
	NoBooster = 0,
	FiveMoreMove = 1,
	Random_Surround_Tilebombs = 2,
	Random_Line_Tilebombs = 3,
	Random_Color_Tilebombs = 4,
	DestroyObject = 5,
	ShuffleBoard = 6,
	NoTimeLimitation = 7,
	RemoveColorCube = 8,
	StunBoss = 9,
	PlusMaxHeart = 10,
	GoldIdol = 11,
	DiamondIdol = 12,
	FastHeartCooldown = 13,
	Swap_Cube = 14,
	ExtraEquipSlot = 15,
	MoreInventorySlots = 16,
	BigSnack = 17,
	BoobyTrap = 18,
	CelestialKey = 19,
	LargeBattery = 20,
	MiniGemstone = 21,
	MiniGrenade = 22,
	MiniSnack = 23,
	PixieDust = 24,
	PixieWing = 25,
	PrismPowder = 26,
	ShadowDust = 27,
	SleepingPowder = 28,
	SmallBattery = 29,
	SmallBoobyTrap = 30,
	SmallGemstone = 31,
	SmallGrenade = 32,
	SmokeBomb = 33,
	Snack = 34,
	SpiritPowder = 35,
	StonePowder = 36,
	TeleportStone = 37,
	
	/// <summary>
	/// Conclusion1 to Conclusion30 fill the consecutive block 38 to 67, so ConclusionN equals 37 +
	/// N. For example, Conclusion12 is 49.
	/// </summary>
	Conclusion1 = 38,
	Conclusion2 = 39,
	Conclusion3 = 40,
	Conclusion4 = 41,
	Conclusion5 = 42,
	Conclusion6 = 43,
	Conclusion7 = 44,
	Conclusion8 = 45,
	Conclusion9 = 46,
	Conclusion10 = 47,
	Conclusion11 = 48,
	Conclusion12 = 49,
	Conclusion13 = 50,
	Conclusion14 = 51,
	Conclusion15 = 52,
	Conclusion16 = 53,
	Conclusion17 = 54,
	Conclusion18 = 55,
	Conclusion19 = 56,
	Conclusion20 = 57,
	Conclusion21 = 58,
	Conclusion22 = 59,
	Conclusion23 = 60,
	Conclusion24 = 61,
	Conclusion25 = 62,
	Conclusion26 = 63,
	Conclusion27 = 64,
	Conclusion28 = 65,
	Conclusion29 = 66,
	Conclusion30 = 67,
	/// <summary>
	/// EmergencyBattery and Coin continue directly after the Conclusion block at 68 and 69.
	/// </summary>
	EmergencyBattery = 68,
	Coin = 69,
}

public enum BoosterState
{
	/// <summary>
	/// None is 0, the value of an unset BoosterState.
	/// </summary>
	None,
	Enable,
	Disable,
	Selected,
	Execute
}

public enum ComebackSequenceTo
{
	/// <summary>
	/// None is 0, so an unset ComebackSequenceTo means neither the game scene nor the brief popup.
	/// </summary>
	None,
	GameScene,
	BriefPopup
}
#endregion
