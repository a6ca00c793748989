/*
 * Clears the Bottom layer over a 3x3 area chosen through ItemFlowSelect3x3Area, with isOneForAll
 * switched on. The strike callback destroys only Bottom-layer objects at the position it is given,
 * in SpecifiedLayerOnly mode.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Utils;
using GameScenes.Utils.Board;
using UnityEngine;

public class PixieWingFlow : ItemFlowSelect3x3Area
{
    /// <summary>
    /// Turned on for this item; the 3x3 base class decides what the flag changes.
    /// </summary>
    protected override bool isOneForAll
    {
        get
        {
            return true;
        }
    }

    protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        var boardManager = GameSceneManager.boardManager;
        var board = boardManager.GetGameBoard();

        GenericBoardTileData tileData = board[
            (int)targetPositionInBoard.x,
            (int)targetPositionInBoard.y
        ].UserData;
        boardManager.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Bottom, false);
    }
}
