/*
	Enumerations

*/
using System;
using JsonFx.Json;
using UnityEngine;

public enum ObjectState
{
    ActiveIdle,
    Selection,
    Pick,
    Hold,
    Move,
    Switch,
    Drop,
    ReadyToCombine,
    MoveLeft,
    MoveRight,
    MoveUp,
    MoveDown
}



/// <summary>
/// A value type, so assigning or passing it copies all five fields, and changes made to a copy
/// don't reach the original.
/// </summary>
public struct CombinationData
{
    public int x;
    public int y;
    public int xDir;
    public int yDir;
    public int count;
}



/// <summary>
/// Members are numbered implicitly from 0 in declaration order, so None is 19. Inserting a member
/// anywhere but the end shifts the number of every later member, and any value kept as a number
/// would then decode to a different type.
/// </summary>
public enum CubeType
{
    Amethyst,
    Sapphire,
    Heart,
    Ruby,
    Star,
    Emerald,
    Topaz,
    AppleTimeBomb,
    PeachTimeBomb,
    CoconutTimeBomb,
    GrapeTimeBomb,
    StrawberryTimeBomb,
    LemonTimeBomb,
    MangoTimeBomb,
    SurroundTileBomb,
    HorizontalTilebomb,
    VerticalTilebomb,
    CrossTilebomb,
    SuperTileBomb,
    None,
    StandardBlocker1,
    StandardBlocker2,
    StandardBlocker3,
    StandardBlocker4,
    BlastBlocker,
    CreepingBlocker,
    StandardCage,
    TargetTile2,
    TargetTile1,
    ObjectiveGem1,
    ObjectiveGem2,
    SurroundTileBomb2,
    CrossBomb,
    GrandCross,
    SurroundTileBombChild,
    ScreenBomb,
    CrossColor,
    DoubleColor,
    StandardBlocker0,
    StandardBlocker5,
    WallHorizontal1,
    WallVertical1,
    WallHorizontal2,
    WallVertical2,
    Boss,
    ShadowMinionBlocker,
    BeaconRed,
    BeaconGreen,
    BeaconBlue,
    BeaconYellow,
    BeaconPurple,
    BeaconPink,
    BeaconOrange,
    WhiteGem,
    ChargedAmethyst,
    ChargedSapphire,
    ChargedHeart,
    ChargedRuby,
    ChargedStar,
    ChargedEmerald,
    ChargedTopaz,
    ChargeSurroundTileBomb,
    ChargeHorizontalTilebomb,
    ChargeVerticalTilebomb,
    ChargeCrossTilebomb,
    ChargeSuperTileBomb
}



/// <summary>
/// Each feature is a single bit, so one tile can carry several at once. For example, Cage |
/// WallLeft is 1 + 8 = 9. Test membership with a bitwise AND or HasFlag rather than with equality.
/// </summary>
[Flags]
public enum TileFeature
{
    None =          0,
    Cage =          1 << 0,
    PortalIn =      1 << 1,
    PortalOut =     1 << 2,
    WallLeft =      1 << 3,
    WallRight =     1 << 4,
    WallTop =       1 << 5,
    WallBottom =    1 << 6,
}



/// <summary>
/// TileBomb is pinned to 0, and Top, Mid and Bottom follow as 1, 2 and 3.
/// </summary>
public enum TileLayer
{
    TileBomb = 0,
    Top,
    Mid,
    Bottom
}



public enum MoveDirection
{
    Left,
    Right,
    Up, 
    Down
}
