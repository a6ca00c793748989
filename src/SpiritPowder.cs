/*
 * Describes the spirit powder item: Localization.T keys for its texts, the Stuff_SpiritPowder
 * icon, required tile selection, effect id 1 and booster type SpiritPowder, with SpiritPowderFlow
 * as its play behavior.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class SpiritPowder: GenericStuff<SpiritPowderFlow>{
    public override string Name{
        get{
            return Localization.T("STUT1002_Name");
        }
    }
    public override string Description{
        get{
            return Localization.T("STUT1002_Info");
        }
    }
    public override string LongDescription{
        get{
            return Localization.T("STUT1002_Lore");
        }
    }
    public override string IconSprite{
        get{
            return "Stuff_SpiritPowder";
        }
    }
    public override bool RequireTileSelect{
        get{
            return true;
        }
    }
    public override int SfxId
    {
        get
        {
            return 1;
        }
    }

    public override BoosterTypeDef BoosterType
    {
        get
        {
            return BoosterTypeDef.SpiritPowder;
        }
    }
}
