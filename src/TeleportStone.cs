/*
 * Describes the teleport stone item: Localization.T keys for its texts, the Stuff_TeleportStone
 * icon, required tile selection, unlock at level 29, effect id 17 and booster type TeleportStone,
 * with TeleportStoneFlow as its play behavior.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using UnityEngine.Events;

public class TeleportStone: GenericStuff<TeleportStoneFlow>{
    public override string Name{
        get{
            return Localization.T("STUT4002_Name");
        }
    }
    public override string Description{
        get{
            return Localization.T("STUT4002_Info");
        }
    }
    public override string LongDescription{
        get{
            return Localization.T("STUT4002_Lore");
        }
    }
    public override string IconSprite{
        get{
            return "Stuff_TeleportStone";
        }
    }
    public override bool RequireTileSelect{
        get{
            return true;
        }
    }
    public override int LevelToUnlock{
        get{
            return 29;
        }
    }

    public override int SfxId
    {
        get
        {
            return 17;
        }
    }

    public override BoosterTypeDef BoosterType
    {
        get
        {
            return BoosterTypeDef.TeleportStone;
        }
    }

}
