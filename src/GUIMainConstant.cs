/*
 * Groups the enumerations for main-screen, level-select and tutorial GUI states. GUIMainState,
 * GUISubState and IndependentGUIState use explicit values in the thousands or above (1000 to 3000,
 * 1001, 100000), so their numbers don't overlap one another when cast to int. The other enums are
 * numbered from zero.
 */
#region GUISOMatchMakingMain_Constant
/// <summary>
/// No member is 0, so default(GUIMainState), or an uninitialised field of this type, holds a value
/// that matches none of these names.
/// </summary>
public enum GUIMainState
{
    ActiveIdle = 1000,
    FlyIn = 2000,
    FlyOut = 3000
}



public enum GUISubState
{
    None = 0,
    GoalReminder = 1001
}



/*
     Enumeration of the Main Screen GUI child<GUIMainState> state in ActiveIdle mode
*/
public enum IndependentGUIState
{
    /// <summary>
    /// None is 100000 rather than 0, so default(IndependentGUIState) is not None.
    /// </summary>
    None = 100000,
};



public enum LEVEL_SELECT_EVENT_TYPE
{
    /// <summary>
    /// SHOW_GUI is 0, the value of an unset LEVEL_SELECT_EVENT_TYPE, and MOREMOVE_UPDATED is 7.
    /// </summary>
    SHOW_GUI,
    HIDE_GUI,
    UPDATE_USER_INFO,
    UPDATE_PASSPORT,
    PLANE_FLYING,
    LOGIN_STATUS_CHANGED,
    FRIEND_PROGRESS_CHANGED,
    MOREMOVE_UPDATED
}
#endregion

#region GUISwap_Constant
public enum TutorialPhaseType
{
    Instruction,
    Quest
}



public enum TutorialAnimSpriteType
{
    NewBie1,
    NewBie2,
    NewBie3,
    NewBie4,
    NewBie7,
    NewbieBoosterDestroyObj,
    NewbieBoosterRemoveColor,
    NewbieBoosterNoTimeLimit,
    NewbieBoosterShuffle,
    Newbie81,
    Newbie31,
    NewBie14,
    NewBie25,
    Char_Mask,
    Char_Arrow,
    Char_Arrow_Up,
    Level6_3,
    Level11,
    Bubble_Combination,
    Bubble_Sand,
    Bubble_Bucket,
    NewbieBoosterSwapObj,
    Newbie10,
    Newbie5
}



public enum TutorialAnimType
{
    Popup,
    Sprite,
    Hint,
    SetupPositionAndPlayAnimation,
    PlayStateAnimationOnly,
    SetupObjectPositionAndPlayAnimation
}



public enum TutorialAnimPositionType
{
    BottomLeft,
    Center,
    TopLeft
}



public enum TutorialPrefabPositionType
{
    LocalPosition,
    WorldPosition,
    BoardPosition,
    BoardPositionFlipX
}
#endregion
