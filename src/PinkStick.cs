/*
 * Defines the pink stick, a single-tile item that can target only tiles holding a shadow minion.
 * On entering Resolve, a minion blocker in the mid layer starts its death animation. When the
 * effect strikes, everything on the highest layer that holds a minion is destroyed.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes;

public class PinkStick : GenericStick<PinkStickFlow>
{
    public override string  Name                        { get { return Localization.T("STID0007_Name"); } }
    public override string  Description                 { get { return Localization.T("STID0007_Info"); } }
    public override string  LongDescription             { get { return Localization.T("STID0007_Lore"); } }
    public override string  IconSprite                  { get { return "Stick_Pink"; } }
    public override int     RequiredChargesToActivate   { get { return 3; } }
    public override int     SfxId                       { get { return 24; } }
}

public class PinkStickFlow : ItemFlowSelectOneTile
{
    /// <summary>
    /// Adds a shadow-minion requirement to the base tile rule; the check here is made without
    /// naming a layer.
    /// </summary>
    protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
    {
        bool        result  = base.isValidTile(gameTile);
        return result && GameSceneManager.boardManager.GetCurrentBoardData().HasShadowMinionInTile(gameTile);
    }

    protected override void transitionToResolve(GameFlow.State fromState)
    {
        // The base call plays the effect and registers the callback before the death animation
        // starts.
        base.transitionToResolve(fromState);

        GenericBoardTileData	tileData    = selectedTile.UserData;
        GenericCube				cube        = tileData.GetCubeData(TileLayer.Mid);
        // cube may be null here. A minion found only in the top or bottom layer
        // would give a null mid cube.
        if (cube != null && cube.Type == CubeType.ShadowMinionBlocker)
        {
            ShadowMinionBehaviour   shadowMinion = cube.SceneObject.GetComponent<ShadowMinionBehaviour>();
            shadowMinion.PlayDieAnimation();
        }
    }

    protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        // The base call sets tileProcessed, so Resolve finishes on its next update whatever
        // happens below.
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        BoardManager                bm          = GameSceneManager.boardManager;

        GameBoard<GenericBoardTileData> board       = bm.GetGameBoard();
        GameTile<GenericBoardTileData> tile        = board[(int)targetPositionInBoard.x, (int)targetPositionInBoard.y];
        BoardData                   boardData   = bm.GetCurrentBoardData();

        // Layers are checked top, then mid, then bottom, and only the first with a minion is
        // cleared; for example, minions in both Top and Mid leave the Mid one in place.
        if (boardData.HasShadowMinionInTile(tile, TileLayer.Top))
            bm.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Top, true);
        else
            if (boardData.HasShadowMinionInTile(tile, TileLayer.Mid))
                bm.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Mid, true);
            else
                if (boardData.HasShadowMinionInTile(tile, TileLayer.Bottom))
                    bm.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Bottom, true);
    }
}
