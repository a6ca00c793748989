/*
 * Describes the smoke bomb item. Its texts come from Localization.T keys and its icon is the
 * Stuff_SmokeBomb sprite. It requires a tile selection and uses effect id 2 and booster type
 * SmokeBomb. Its play behavior lives in SmokeBombFlow, supplied as the generic argument.
 */
using UnityEngine;
using UnityEngine.Events;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes;
public class SmokeBomb :GenericStuff<SmokeBombFlow>{
    public override string Name{
        get{
            return Localization.T("STUT1003_Name");
        }
    }
    public override string Description{
        get{
            return Localization.T("STUT1003_Info");
        }
    }
    public override string LongDescription{
        get{
            return Localization.T("STUT1003_Lore");
        }
    }
    public override string IconSprite{
        get{
            return "Stuff_SmokeBomb";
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
            return 2;
        }
    }
    public override BoosterTypeDef BoosterType
    {
        get
        {
            return BoosterTypeDef.SmokeBomb;
        }
    }
}
