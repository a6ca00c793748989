/*
 * Area flow that strikes the selected tile and all tiles around it when Resolve begins, then
 * listens for each strike of the effect.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes;

public class ItemFlowSelect3x3Area : ItemFlowSelectArea
{
    protected override void transitionToResolve(GameFlow.State fromState)
    {
        base.transitionToResolve(fromState);

        BoardManager                        bm              = GameSceneManager.boardManager;
        GameBoard<GenericBoardTileData>     gameBoard       = bm.GetGameBoard();

        // The centre is struck first so that its effect object exists and can be shared with the
        // surrounding tiles in one-for-all mode.
        Transform               strikerSfxObj   = strikeTile(selectedTile);

        foreach (GameTile<GenericBoardTileData> tile in gameBoard.SurroundingTiles((int)selectedTile.X, (int)selectedTile.Y))
            strikeTile(tile, strikerSfxObj);
        
        // The strike callback is set after all tiles are struck, and each struck tile has already
        // raised waitCount.
        SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);
    }
}
