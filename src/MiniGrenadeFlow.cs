/*
 * Blasts the contents of one chosen tile. A tile is refused when the base check fails or its Mid
 * layer holds a ShadowMinionBlocker. Otherwise it is accepted only if at least one of the Top,
 * Mid, Bottom or TileBomb layers has a cube. On the FX strike, the board manager destroys the
 * objects in that tile in BlastDamage mode, with Mid given as the layer.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils;
using GameScenes.Utils.Board;
using UnityEngine;

public class MiniGrenadeFlow : ItemFlowSelectOneTile
{
	protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
    {
		if (
			!base.isValidTile(gameTile)
			|| HasCubeOfType(gameTile, TileLayer.Mid, CubeType.ShadowMinionBlocker)
		)
        {
			return false;
		}

		GenericBoardTileData boardTileData = gameTile.UserData;
		GenericCube cubeDataTop = boardTileData.GetCubeData(TileLayer.Top);
		GenericCube cubeDataMid = boardTileData.GetCubeData(TileLayer.Mid);
		GenericCube cubeDataBottom = boardTileData.GetCubeData(TileLayer.Bottom);
		GenericCube cubeDataHumanController = boardTileData.GetCubeData(TileLayer.TileBomb);
		// With all four layers empty the result is false, so the grenade cannot be spent on an
		// empty tile.
		return cubeDataTop != null || cubeDataMid != null || cubeDataBottom != null || cubeDataHumanController != null;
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

        boardManager.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.BlastDamage, TileLayer.Mid);
    }
}
