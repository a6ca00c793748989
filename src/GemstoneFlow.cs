/*
 * Raises the value of one chosen cube. A tile qualifies when the base check passes and its Mid
 * layer holds a cube that CubeManager reports as a normal or charge cube. On the FX strike, the
 * Mid cube at the struck position is looked up and its IncrementValue is called with this flow's
 * IncrementValue property: 2 here, 5 in SmallGemstoneFlow.
 */
using System;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class GemstoneFlow : ItemFlowSelectOneTile
{
    protected virtual int IncrementValue
    {
        get
        {
            return 2;
        }
    }

    protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
    {
        if (!base.isValidTile(gameTile))
        {
            return false;
        }

        GenericBoardTileData boardTileData = gameTile.UserData;
        GenericCube cube = boardTileData.GetCubeData(TileLayer.Mid);

        return cube != null && (CubeManager.IsNormalCube(cube.Type) || CubeManager.IsChargeCube(cube.Type));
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
        // The cube is read again at strike time; the call on the next line needs a Mid cube there,
        // as isValidTile required when the tile was picked.
        GenericCube cubeData = tileData.GetCubeData(TileLayer.Mid);
        cubeData.IncrementValue(IncrementValue);
    }
}
