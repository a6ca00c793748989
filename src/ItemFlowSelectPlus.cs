/*
 * Plus-shaped area flow: on entering Resolve, it strikes the selected tile and then its adjacent
 * tiles, sharing the first effect when isOneForAll is true.
 */
using UnityEngine;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes;

public class itemFlowSelectPlus : ItemFlowSelectArea
{
    protected override void transitionToResolve(GameFlow.State fromState)
    {
        base.transitionToResolve(fromState);

        BoardManager bm                                 = GameSceneManager.boardManager;
        GameBoard<GenericBoardTileData> gameBoard       = bm.GetGameBoard();

        // If the selection is not a normal tile, nothing is struck and no callback is set, so
        // waitCount stays zero and Resolve ends on its next update.
        if (!(selectedTile.UserData is NormalBoardTile))
            return;
        
        Transform striker                   = strikeTile(selectedTile);

        foreach (GameTile<GenericBoardTileData> tile in gameBoard.AdjacentTiles((int)selectedTile.X, (int)selectedTile.Y))
            strikeTile(tile, striker);

        SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);
    }
}
