/*
 * Single-tile flow: on entering Resolve, it plays the item's effect just below the selected tile
 * and registers that tile as the target. Resolve ends once the strike callback has fired, then the
 * item is spent and effect callbacks are unbound.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes;

public class ItemFlowSelectOneTile : ItemFlow
{
    bool        tileProcessed   = false;

    protected override GameFlow.State updateActivate()
    {
        GameFlow.State result   = base.updateActivate();
        // exitDelay is pushed to float.MaxValue so the inherited two-second countdown never spends
        // the item; the strike callback alone ends Resolve.
        exitDelay               = float.MaxValue;
        tileProcessed           = false;

        return result;
    }

    protected override void transitionToResolve(GameFlow.State fromState)
    {
        base.transitionToResolve(fromState);

        Vector3         tilePos     = selectedTile.UserData.TileSceneObject.transform.position;
        // The effect is spawned 35 scaled units lower on screen than the tile's own position.
        float           sfxPosAdd   = -35.0f * Main.APP_SCALE;

        Transform       sfx         = SFXManager.inst.PlayStuffFX((STUFF_FX_TYPE)item.SfxId,
                                                                    tilePos.x, tilePos.y + sfxPosAdd, 0f);

        SFXManager.inst.RegisterStuffFXTileData(sfx, (STUFF_FX_TYPE)item.SfxId, new Vector2(selectedTile.X, selectedTile.Y), CubeType.None);
        SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);
    }

    protected override GameFlow.State updateResolve()
    {
        GameFlow.State result   = base.updateResolve();
        if (tileProcessed)
            result = null;

        if (result == null)
        {
            DischargeOrConsumeItem();
            SFXManager.inst.UnbindAllCallBack();
        }

        return result;
    }

    protected virtual void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        tileProcessed = true;
    }
}
