/*
 * Row flow: on entering Resolve, it plays the item's effect on every valid tile in the selected
 * tile's row, counting one pending strike for each.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes;

public class ItemFlowSelectRow : ItemFlowSelectArea
{
    protected override void transitionToResolve(GameFlow.State fromState)
    {
        base.transitionToResolve(fromState);

        if (!(selectedTile.UserData is NormalBoardTile))
            return;
        
        BoardManager                    bm      = GameSceneManager.boardManager;
        GameBoard<GenericBoardTileData> board   = bm.GetGameBoard();
        // The row is chosen by the selected tile's Y coordinate.
        foreach (GameTile<GenericBoardTileData> tile in board.TilesInRow((int)selectedTile.Y))
        {
            // Invalid tiles in the row, including any blocked by a subclass's isValidTile, are
            // neither struck nor counted.
            if (!isValidTile(tile))
                continue;

            PlayStrikeSfx(tile);
            ++waitCount;
        }

        SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);
    }
}
