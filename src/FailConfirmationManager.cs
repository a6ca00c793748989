/*
 * Picks a special offer to show when a level is failed. LoadOffersData must run first, reading a
 * JSON file of offers into FailConfirmationData. GetOffer walks the offers in file order and
 * returns the first whose level type, progress threshold and board conditions all hold for the
 * current level, or null if none do. The condition checks read live counts from the current board,
 * and the three iterators at the end list the cube types that each group name sums over.
 */
using GameScenes.Utils.Board;
using System.Collections;
using System.Collections.Generic;
using JsonFx.Json;
using GameScenes;

[System.Serializable]
public class FailConfirmationData
{
    public enum RequirementType
    {
        ObjectiveCount,
        ObjectCount,
        EquippedStick
    }

    public enum LevelType
    {
        Collect,
        Mud,
        Boss,
        Drop,
        /// <summary>
        /// Any has no check in CanOfferToPlayer, so it matches every level objective.
        /// </summary>
        Any
    }

    [System.Serializable]
    public class Package
    {
        public string PackageID;
        public string OfferName;
        public string OfferText;
        public string MoveReplenishItem;
        public string SpecialItem;
        public List<int> Prices;
    }

    [System.Serializable]
    public class Offer
    {
        public string OfferID;
        /// <summary>
        /// The player's last unlocked node id must be at least this value.
        /// </summary>
        public int FurthestLevel;
        public LevelType LevelType;
        public List<OfferCondition> Conditions;
        public Package CheapChoice;
        public Package PowerfulChoice;
    }

    [System.Serializable]
    public class OfferCondition
    {
        public RequirementType Type;
        public string Data;
        public int Value;
    }

    public List<Offer> Offers;
}

public class FailConfirmationManager
{
    private FailConfirmationData offersData;

    public void LoadOffersData(string fileName)
    {
        string dailyQuestDataJson = FileManager.LoadAppFile(fileName);


        JsonReader reader = new JsonReader(dailyQuestDataJson);
        // offersData stays null until this runs, and GetOffer reads it directly.
        offersData = reader.Deserialize<FailConfirmationData>();

        UnityEngine.Debug.Log("file loaded: " + fileName);
    }

    public FailConfirmationData.Offer GetOffer()
    {
        // File order sets priority: when several offers match, the earliest one wins.
        foreach (FailConfirmationData.Offer offer in offersData.Offers)
        {
            if(CanOfferToPlayer(offer) == true)
            {
                return offer;
            }
        }

        return null;
    }

    private bool CanOfferToPlayer(FailConfirmationData.Offer offer)
    {
        // Each level type maps to one objective: Boss to DefeatBoss, Collect to DestroyCube, Mud
        // to DestroyGel and Drop to DropToBottom.
        if(offer.LevelType == FailConfirmationData.LevelType.Boss)
        {
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DefeatBoss) return false;
        }
        else if(offer.LevelType == FailConfirmationData.LevelType.Collect)
        {
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DestroyCube) return false;
        }
        else if(offer.LevelType == FailConfirmationData.LevelType.Mud)
        {
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DestroyGel) return false;
        }
        else if(offer.LevelType == FailConfirmationData.LevelType.Drop)
        {
            if (GameSceneManager.inst.CurrentLevelData.objective != TALRORALevelData.OBJECTIVE.DropToBottom) return false;
        }

        // E.g. FurthestLevel 20 rejects the offer with node 19 unlocked and passes with node 20.
        if(offer.FurthestLevel > UserProgressHandler.GetInstance().Controller.GetLastUnlockedNodeId(false))
        {
            return false;
        }

        BoardManager board = GameSceneManager.CurrentBoardManager;
        
        // With no conditions, or an empty list, the offer passes once level type and progress
        // match.
        if(offer.Conditions == null)
        {
            return true;
        }
        
        // Every condition must hold; the first one that fails rejects the offer.
        foreach (FailConfirmationData.OfferCondition condition in offer.Conditions)
        {
            if(condition.Type == FailConfirmationData.RequirementType.ObjectiveCount)
            {
                int remainCount = 0;
                // Counts objectives still required: e.g. Data "Cubes" with Value 5 passes only
                // while the seven normal cube types together have at least 5 remaining.
                if (condition.Data == "Cubes")
                {
                    foreach(CubeType type in NormalCubeTypes())
                    {
                        remainCount += board.CountRemainingObjective(type);
                    }
                } 
                else if (condition.Data == "StandardBlockers")
                {
                    // As objectives, "StandardBlockers" and "Mud" count only their first type,
                    // unlike the board counts below.
                    remainCount += board.CountRemainingObjective(CubeType.StandardBlocker1);
                }
                else if (condition.Data == "Mud")
                {
                    remainCount += board.CountRemainingObjective(CubeType.TargetTile1);
                }
                else
                {
                    // Any other Data must be an exact CubeType name, since Enum.Parse throws on
                    // unknown names.
                    remainCount = board.CountRemainingObjective((CubeType)System.Enum.Parse(typeof(CubeType), condition.Data));
                }
                if(condition.Value > remainCount)
                {
                    return false;
                }
                
            }
            else if(condition.Type == FailConfirmationData.RequirementType.ObjectCount)
            {
                int inBoardCount = 0;
                // Counts cubes now on the board, summing every variant of the named group.
                if (condition.Data == "Cubes")
                {
                    foreach (CubeType type in NormalCubeTypes())
                    {
                        inBoardCount += board.CountCubeInBoard(type);
                    }
                }
                else if (condition.Data == "StandardBlockers")
                {
                    foreach(CubeType type in StandardBlockerTypes())
                    {
                        inBoardCount += board.CountCubeInBoard(type);
                    }
                }
                else if (condition.Data == "Mud")
                {
                    foreach (CubeType type in MudTypes())
                    {
                        inBoardCount += board.CountCubeInBoard(type);
                    }
                }
                else
                {
                    inBoardCount = board.CountCubeInBoard((CubeType)System.Enum.Parse(typeof(CubeType), condition.Data));
                }

                if (condition.Value > inBoardCount)
                {
                    return false;
                }
            }
            else if (condition.Type == FailConfirmationData.RequirementType.EquippedStick)
            {
                // Data is the id of the item that must currently be equipped.
                if(InventoryManager.Instance.HasItemEquipped(condition.Data) == false)
                {
                    return false;
                }
            }
            else
            {
                // invalid offer 
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// These non-generic iterators yield boxed enum values, which the foreach loops above cast back
    /// to CubeType.
    /// </summary>
    private IEnumerable NormalCubeTypes()
    {
        yield return CubeType.Amethyst;
        yield return CubeType.Sapphire;
        yield return CubeType.Heart;
        yield return CubeType.Ruby;
        yield return CubeType.Star;
        yield return CubeType.Emerald;
        yield return CubeType.Topaz;
    }

    private IEnumerable StandardBlockerTypes()
    {
        yield return CubeType.StandardBlocker1;
        yield return CubeType.StandardBlocker2;
        yield return CubeType.StandardBlocker3;
        yield return CubeType.StandardBlocker4;
        yield return CubeType.StandardBlocker5;
    }

    private IEnumerable MudTypes()
    {
        yield return CubeType.TargetTile1;
        yield return CubeType.TargetTile2;
    }
}
