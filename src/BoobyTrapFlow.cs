/*
 * Places a tile bomb on one chosen tile. isValidTile accepts a tile only when the base check
 * passes and its TileBomb layer is empty, so a tile never gets a second bomb from this flow. On
 * the FX strike, the cube named by TileBombToSpawn is spawned into the struck tile's data:
 * CrossTilebomb here and SurroundTileBomb in SmallBoobyTrapFlow.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class BoobyTrapFlow : ItemFlowSelectOneTile
{
    protected virtual CubeType TileBombToSpawn
    {
        get
        {
            return CubeType.CrossTilebomb;
        }
    }

	protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
	{
        if (!base.isValidTile(gameTile))
        {
            return false;
        }

        GenericBoardTileData boardTileData = gameTile.UserData;
        GenericCube tileBombCubeData = boardTileData.GetCubeData(TileLayer.TileBomb);

        return tileBombCubeData == null;
	}

	protected override void onSfxStrikeCallback(STUFF_FX_TYPE boosterType, Vector2 targetPositionInBoard, CubeType cubeType)
    {
        base.onSfxStrikeCallback(boosterType, targetPositionInBoard, cubeType);

        var boardManager = GameSceneManager.boardManager;
        var board = boardManager.GetGameBoard();

        // The Vector2 strike position is cast to ints to index the board, so (3.0, 5.0) reads
        // board[3, 5].
        GenericBoardTileData boardTileData = board[
            (int)targetPositionInBoard.x,
            (int)targetPositionInBoard.y
        ].UserData;
        GenericCube genericCube = boardTileData.GetCubeData(TileLayer.TileBomb);

        CubeManager.inst.SpawnCubeInTile(TileBombToSpawn, boardTileData);
    }
}
