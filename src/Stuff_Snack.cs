/*
 * Defines the snack item and its flow. Snack supplies Localization.T keys for its texts, the
 * Stuff_Snack icon, required tile selection, unlock at 32 stars, effect id 14 and booster type
 * Snack. After the confirm popup, SnackFlow plays the item's effect at the moves counter and adds
 * MovesToAdd moves when that effect's strike callback fires.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class Snack: GenericStuff<SnackFlow>{
    public override string Name{
        get{
            return Localization.T("STUT3002_Name");
        }
    }
    public override string Description{
        get{
            return Localization.T("STUT3002_Info");
        }
    }
    public override string LongDescription{
        get{
            return Localization.T("STUT3002_Lore");
        }
    }
    public override string IconSprite{
        get{
            return "Stuff_Snack";
        }
    }
    public override bool RequireTileSelect{
        get{
            return true;
        }
    }
    public override int StarsToUnlock{
        get{
            return 32;
        }
    }

    public override int SfxId
    {
        get
        {
            return 14;
        }
    }

    public override BoosterTypeDef BoosterType
    {
        get
        {
            return BoosterTypeDef.Snack;
        }
    }

}

public class SnackFlow : ItemWithConfirmPopupFlow{
    /// <summary>
    /// Three extra moves by default; the property is virtual, so a derived flow can change the
    /// amount.
    /// </summary>
    public virtual int MovesToAdd{
        get{
            return 3;
        }
    }

    protected override void OnConfirmCallback()
    {
        base.OnConfirmCallback();
        Vector3 movesWorldPos = GUIManager.inst.GetMoveTextWorldPos();
        var sfxObject = SFXManager.inst.PlayStuffFX( (STUFF_FX_TYPE)item.SfxId, movesWorldPos.x, movesWorldPos.y, 0f );
        // The effect is drawn at 1.5 times its size in x and y.
        sfxObject.localScale = new Vector3(1.5f, 1.5f, 1f);

        // Registered with board position (0,0) and CubeType.None, since the effect is placed at
        // the moves counter rather than on a board tile.
        SFXManager.inst.RegisterStuffFXTileData( sfxObject, (STUFF_FX_TYPE)item.SfxId, (Vector2)Vector3.zero, CubeType.None);
        SFXManager.inst.SetupOnStuffFxStrikeCallBack(new SFXManager.StuffFxObjectIsDestroyDelegate( onSfxStrikeCallback ) );
    }

    protected override void onSfxStrikeCallback( STUFF_FX_TYPE boosterType,  UnityEngine.Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback( boosterType, targetPositionInBoard, cubeType );
		var boardManager = GameSceneManager.boardManager;
		boardManager.AddMoveWithItem( MovesToAdd );
    }


}
