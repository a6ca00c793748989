/*
 * Adds a target tile to one chosen tile. The tile is valid when the base check passes and its
 * Bottom layer is empty or holds TargetTile1. On the strike, an empty Bottom gets TargetTile1 and
 * an existing one gets TargetTile2. The board manager's FreeJellyCount then goes up by one.
 */
using System;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using UnityEngine;

public class ShadowDustFlow : ItemFlowSelectOneTile
{
	protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
	{
        if (!base.isValidTile(gameTile))
        {
            return false;
        }

        GenericBoardTileData boardTileData = gameTile.UserData;
        GenericCube cube = boardTileData.GetCubeData(TileLayer.Bottom);

        return cube == null ||
                cube.Type == CubeType.TargetTile1;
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

        GenericCube cube = tileData.GetCubeData(TileLayer.Bottom);

        // Because isValidTile admitted only an empty Bottom or TargetTile1, the else branch is the
        // TargetTile1 case.
        if (cube == null)
        {
            CubeManager.inst.SpawnCubeInTile(CubeType.TargetTile1, tileData);
        }
        else
        {
            CubeManager.inst.SpawnCubeInTile(CubeType.TargetTile2, tileData);
        }

        // Incremented once per strike, whichever cube was spawned.
        boardManager.FreeJellyCount++;
    }
}
