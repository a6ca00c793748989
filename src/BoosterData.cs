/*
 * Holds the booster table that BoosterManager loads from XML, plus lookup tables that tie booster
 * types to string keys. BoosterData wraps the list of Booster entries, and BoosterManager searches
 * that list by type. Each entry carries a usage code, a cost, the level after which it unlocks and
 * an unlock flag. BoosterDict supplies the keys BoosterManager passes to GiftManager when adding
 * or counting boosters. BoosterStatus holds the selection state the GUI shows for one booster,
 * kept apart from the table entries. BoosterConfig groups start-game and in-game booster types
 * with a level objective and constraint.
 */
using System.Collections.Generic;
using bp.Utils.Common;
using UnityEngine;

/// <summary>
/// 所有項目列表
/// </summary>
public class BoosterData
{
    /// <summary>
    /// 項目列表
    /// </summary>
    public List<Booster> Boosters;

    //专用来定义特定道具与userDefStr的对应关系
    public static readonly Dictionary<BoosterTypeDef, string> PermanentBoosterDict =
        new Dictionary<BoosterTypeDef, string>()
        {
            {BoosterTypeDef.PlusMaxHeart, "plusMaxHeart"},
            {BoosterTypeDef.DiamondIdol, "diamondTouch"},
            {BoosterTypeDef.FastHeartCooldown, "fastHeartCooldown"},
            {BoosterTypeDef.GoldIdol, "goldTouch"},
            {BoosterTypeDef.ExtraEquipSlot, "extraEquipSlot"},
        };


    //专用来定义特定道具与userDefStr的对应关系
    public static readonly Dictionary<BoosterTypeDef, string> BoosterDict =
        new Dictionary<BoosterTypeDef, string>()
        {
            {BoosterTypeDef.DestroyObject, "destroy_object"},
            {BoosterTypeDef.FiveMoreMove, "five_more_move"},
            {BoosterTypeDef.NoTimeLimitation, "no_time_limitation"},
            {BoosterTypeDef.Random_Color_Tilebombs, "random_color_tilebombs"},
            {BoosterTypeDef.Random_Line_Tilebombs, "random_line_tilebombs"},
            {BoosterTypeDef.Random_Surround_Tilebombs, "random_surround_tilebombs"},
            {BoosterTypeDef.RemoveColorCube, "remove_color_cube"},
            {BoosterTypeDef.ShuffleBoard, "shuffle_board"},
            {BoosterTypeDef.StunBoss, "stun_boss"},
            {BoosterTypeDef.Swap_Cube, "swap_cube"},

            {BoosterTypeDef.MoreInventorySlots, "MoreInventorySlots"},
            {BoosterTypeDef.BigSnack, "BigSnack"},
            {BoosterTypeDef.BoobyTrap, "BoobyTrap"},
            {BoosterTypeDef.CelestialKey, "CelestialKey"},
            {BoosterTypeDef.LargeBattery, "LargeBattery"},
            {BoosterTypeDef.MiniGemstone, "MiniGemstone"},
            {BoosterTypeDef.MiniGrenade, "MiniGrenade"},
            {BoosterTypeDef.MiniSnack, "MiniSnack"},
            {BoosterTypeDef.PixieDust, "PixieDust"},
            {BoosterTypeDef.PixieWing, "PixieWing"},
            {BoosterTypeDef.PrismPowder, "PrismPowder"},
            {BoosterTypeDef.ShadowDust, "ShadowDust"},
            {BoosterTypeDef.SleepingPowder, "SleepingPowder"},
            {BoosterTypeDef.SmallBattery, "SmallBattery"},
            {BoosterTypeDef.SmallBoobyTrap, "SmallBoobyTrap"},
            {BoosterTypeDef.SmallGemstone, "SmallGemstone"},
            {BoosterTypeDef.SmallGrenade, "SmallGrenade"},
            {BoosterTypeDef.SmokeBomb, "SmokeBomb"},
            {BoosterTypeDef.Snack, "Snack"},
            {BoosterTypeDef.SpiritPowder, "SpiritPowder"},
            {BoosterTypeDef.StonePowder, "StonePowder"},
            {BoosterTypeDef.TeleportStone, "TeleportStone"},
            {BoosterTypeDef.Conclusion1, "Conclusion1"},
            {BoosterTypeDef.Conclusion2, "Conclusion2"},
            {BoosterTypeDef.Conclusion3, "Conclusion3"},
            {BoosterTypeDef.Conclusion4, "Conclusion4"},
            {BoosterTypeDef.Conclusion5, "Conclusion5"},
            {BoosterTypeDef.Conclusion6, "Conclusion6"},
            {BoosterTypeDef.Conclusion7, "Conclusion7"},
            {BoosterTypeDef.Conclusion8, "Conclusion8"},
            {BoosterTypeDef.Conclusion9, "Conclusion9"},
            {BoosterTypeDef.Conclusion10, "Conclusion10"},
            {BoosterTypeDef.Conclusion11, "Conclusion11"},
            {BoosterTypeDef.Conclusion12, "Conclusion12"},
            {BoosterTypeDef.Conclusion13, "Conclusion13"},
            {BoosterTypeDef.Conclusion14, "Conclusion14"},
            {BoosterTypeDef.Conclusion15, "Conclusion15"},
            {BoosterTypeDef.Conclusion16, "Conclusion16"},
            {BoosterTypeDef.Conclusion17, "Conclusion17"},
            {BoosterTypeDef.Conclusion18, "Conclusion18"},
            {BoosterTypeDef.Conclusion19, "Conclusion19"},
            {BoosterTypeDef.Conclusion20, "Conclusion20"},
            {BoosterTypeDef.Conclusion21, "Conclusion21"},
            {BoosterTypeDef.Conclusion22, "Conclusion22"},
            {BoosterTypeDef.Conclusion23, "Conclusion23"},
            {BoosterTypeDef.Conclusion24, "Conclusion24"},
            {BoosterTypeDef.Conclusion25, "Conclusion25"},
            {BoosterTypeDef.Conclusion26, "Conclusion26"},
            {BoosterTypeDef.Conclusion27, "Conclusion27"},
            {BoosterTypeDef.Conclusion28, "Conclusion28"},
            {BoosterTypeDef.Conclusion29, "Conclusion29"},
            {BoosterTypeDef.Conclusion30, "Conclusion30"},
            {BoosterTypeDef.EmergencyBattery, "EmergencyBattery"}
            
        };
}

/// <summary>
/// /項目狀態跟玩家輸入很有關係，所以宣告獨立的類別來管理
/// </summary>
public class BoosterStatus
{
    /// <summary>
    /// 項目種類
    /// </summary>
    public BoosterTypeDef BoosterType { get; set; }
    /// <summary>
    /// 項目狀態
    /// </summary>
    public BoosterState CurrentState { get; set; }
}

/// <summary>
/// 包含了一個項目每一筆資料
/// </summary>
public class Booster
{
    /// <summary>
    /// 項目ID
    /// </summary>
    public BoosterTypeDef BoosterType;
    /// <summary>
    /// 道具使用時機
    /// </summary>
    public int UsageType = BoosterUsageTypeDef.StartGame;
    /// <summary>
    /// 價格
    /// </summary>
    public int Cost = 9;
    /// <summary>
    /// //開啟此道具限制的最低關卡等級
    /// </summary>
    public int AvailableAfterLevel = 10;

    
    /// <summary>
    /// Recomputed by BoosterManager.updateAllBoosterStatus, which overwrites any stored value. It
    /// becomes true when AvailableAfterLevel is below the last unlocked node id: 10 against 11
    /// gives true, and 10 against 10 gives false.
    /// </summary>
    public bool UnlockBooster = false;

}

/// <summary>
/// Usage codes compared against Booster.UsageType. GetAvaliableBoosterByType and
/// SetActiveBoosterStatus compare by equality, but AddStartBooster tests bits with &amp;. With
/// these numbers, usages 3 and 5 also pass the StartGame test (3 &amp; 1 and 5 &amp; 1 are 1), and
/// 5 passes the PermanantBooster test (5 &amp; 4 is 4).
/// </summary>
public struct BoosterUsageTypeDef
{
    /// <summary>
    /// Booster.UsageType starts from this value, so a Booster built with new counts as a start-game
    /// booster until its usage is changed.
    /// </summary>
    public static int StartGame = 1;
    public static int InGame = 2;
    public static int EndGame = 3;
    public static int PermanantBooster = 4;
    public static int UpgradableBooster = 5;
}

/// <summary>
/// Pairs a level objective and constraint with the booster types offered at level start and during
/// play.
/// </summary>
public class BoosterConfig
{
    public TALRORALevelData.OBJECTIVE Objective;

    public TALRORALevelData.CONSTRAINT Constraint;

    public BoosterTypeDef[] StartGameBooster;

    public BoosterTypeDef[] InGameBooster;
}
