/*
 * Area flow that, on entering Resolve, collects every valid tile on the board and plays the item's
 * effect on NumberOfTiles randomly chosen ones. It then waits for that many strike callbacks.
 */
using UnityEngine;
using System.Collections.Generic;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes;

public class ItemFlowSelectRandomTile : ItemFlowSelectArea
{
    protected virtual int NumberOfTiles     { get { return 3; } }

    protected override void transitionToResolve(GameFlow.State fromState)
    {
        base.transitionToResolve(fromState);

        BoardManager                                bm          = GameSceneManager.boardManager;
        GameBoard<GenericBoardTileData>             gameBoard   = bm.GetGameBoard();

        List<GameTile<GenericBoardTileData>>        tileList    = new List<GameTile<GenericBoardTileData>>();
        foreach (GameTile<GenericBoardTileData> tile in gameBoard.AllTilesByRow())
            if (isValidTile(tile))
                tileList.Add(tile);

        int length  = NumberOfTiles;
        // Picks are drawn with replacement, because Random.Range with int bounds excludes the
        // upper bound but nothing removes a chosen tile, so one tile can be struck more than once.
        for(int i = 0; i < length; ++i)
        {
            int                                 idx         = UnityEngine.Random.Range(0, tileList.Count);
            GameTile<GenericBoardTileData>      tile        = tileList[idx];

            PlayStrikeSfx(tile);
        }

        SFXManager.inst.SetupOnStuffFxStrikeCallBack(onSfxStrikeCallback);

        // waitCount is set directly, because PlayStrikeSfx does not count strikes itself; one
        // callback is expected per pick.
        waitCount   = length;
    }
}
