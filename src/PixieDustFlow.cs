/*
 * Clears the Bottom layer of one chosen tile. A tile is valid only when the base check passes and
 * the tile has a Bottom-layer cube. On the FX strike, the board manager destroys the objects at
 * the struck position in SpecifiedLayerOnly mode for the Bottom layer.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils;
using GameScenes.Utils.Board;
using UnityEngine;

public class PixieDustFlow : ItemFlowSelectOneTile
{
	protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
    {
		if (!base.isValidTile(gameTile))
        {
			return false;
		}

		GenericBoardTileData boardTileData = gameTile.UserData;
		GenericCube cube = boardTileData.GetCubeData(TileLayer.Bottom);

		return cube != null;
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

        // SpecifiedLayerOnly with Bottom confines the removal to the layer whose cube made the
        // tile valid, leaving Top, Mid and TileBomb untouched.
        boardManager.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Bottom, false);
    }
}
