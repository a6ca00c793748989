/*
 * A level definition extending LevelData with an objective, a move or time constraint, and a
 * limitation kind with its setting. It also holds target types, bomb and drop-rate options and the
 * allowed boosters. IsHasDropTargetObject reports whether any target is one of the two objective
 * gems.
 */
using UnityEngine;
using System.Collections.Generic;

public class TALRORALevelData : LevelData
{
    public enum OBJECTIVE
    {
        DestroyGel = 0,
        DropToBottom,
        ReachScore,
        DestroyCube,
        DefeatBoss,
        Multiple,
        DestroyAmount,
    }

    public enum CONSTRAINT
    {
        MoveCount,
        TimeAttack,
    }

    public enum LIMITATION_CONSTRAINT
    {
        TileLimitation,
        TimeLimitation,
        AreaLimitation,
    }

    /// <summary>
    /// Explicit numbers pin each target's integer value, so reordering members does not change
    /// them.
    /// </summary>
    public enum TARGET_TYPE
    {
        ObjectiveGem1 = 0,
        ObjectiveGem2 = 1,
        Amethyst = 2,
        Sapphire = 3,
        Heart = 4,
        Ruby = 5,
        Star = 6,
        Emerald = 7,
        Topaz = 8,
        VHBomb = 9,
        SurroundBomb = 10,
        ColorBomb = 11,
        CrossBomb = 12,
        GrandCross = 13,
        LargeSurroundBomb = 14,
        ScreenBomb = 15,
        CrossColor = 16,
        DoubleColor = 17,
        StandardBlocker1 = 18,
        StandardCage = 19,
        BlastBlocker = 20,
        BeaconRed = 21,
        BeaconGreen = 22,
        BeaconBlue = 23,
        BeaconYellow = 24,
        BeaconPurple = 25,
        BeaconPink = 26,
        BeaconOrange = 27,
        WhiteGem = 28,
        TargetTile1 = 29,
    }

    public OBJECTIVE objective = OBJECTIVE.DestroyGel;
    public CONSTRAINT constraint = CONSTRAINT.MoveCount;
    public LIMITATION_CONSTRAINT moveLimitation = LIMITATION_CONSTRAINT.TimeLimitation;
    public List<TARGET_TYPE> targetType;
    /// <summary>
    /// -1 means unset; the level loader replaces it with the default for the chosen limitation
    /// kind.
    /// </summary>
    public int moveLimitationConfig = -1;
    public bool DisableBombCreation = false;
    /// <summary>
    /// Starts at DEFAULT_CONTROLCUBE_DROPRATE, 25, unless the level data overrides it.
    /// </summary>
    public int ControlCubeDroprate = DEFAULT_CONTROLCUBE_DROPRATE; 
    public List<BoosterTypeDef> AvailableBoosters;

    /// <summary>
    /// These defaults fill moveLimitationConfig by limitation kind: tile 1, time 1, area 2.
    /// </summary>
    public const int DEFAULT_TILE_LIMITATION = 1;
    public const int DEFAULT_TIME_LIMITATION = 1;

    public const int DEFAULT_AREA_LIMITATION = 2;

    public const int DEFAULT_CONTROLCUBE_DROPRATE = 25;

    public TALRORALevelData()
    {
        AvailableBoosters = new List<BoosterTypeDef>();
        // Sets the inherited objConfig to 99 for every new level before data is loaded.
        objConfig = 99;
    }

    /// <summary>
    /// Needs targetType to be set; an empty list returns false.
    /// </summary>
    public bool IsHasDropTargetObject()
    {
        foreach (TARGET_TYPE target in targetType)
        {
            if (target == TARGET_TYPE.ObjectiveGem1 ||
                target == TARGET_TYPE.ObjectiveGem2)
                return true;
        }
        return false;
    }
}
