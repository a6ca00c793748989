/*
 * Describes the stone powder item: Localization.T keys for its texts, the Stuff_StonePowder icon,
 * required tile selection, unlock at level 6, effect id 5 and booster type StonePowder, with
 * StonePowderFlow as its play behavior.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class StonePowder: GenericStuff<StonePowderFlow>{
    public override string Name{
        get{
            return Localization.T("STUT1006_Name");
        }
    }
    public override string Description{
        get{
            return Localization.T("STUT1006_Info");
        }
    }
    public override string LongDescription{
        get{
            return Localization.T("STUT1006_Lore");
        }
    }
    public override string IconSprite{
        get{
            return "Stuff_StonePowder";
        }
    }
    public override bool RequireTileSelect{
        get{
            return true;
        }
    }
    public override int LevelToUnlock{
        get{
            return 6;
        }
    }

    public override int SfxId
    {
        get
        {
            return 5;
        }
    }

    public override BoosterTypeDef BoosterType
    {
        get
        {
            return BoosterTypeDef.StonePowder;
        }
    }
}
