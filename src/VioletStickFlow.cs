/*
 * Hits one chosen tile. A tile is valid when the base check passes and its Mid layer holds no
 * ShadowMinionBlocker. On the strike, the board manager first tries to stun a shadow minion in the
 * tile's Mid layer. Only when that returns false is everything in the tile destroyed with
 * AllLayers mode.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class VioletStickFlow : ItemFlowSelectOneTile
{
	protected override bool isValidTile(GameTile<GenericBoardTileData> gameTile)
	{
		return
			base.isValidTile(gameTile)
			&& !HasCubeOfType(gameTile, TileLayer.Mid, CubeType.ShadowMinionBlocker)
			;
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

        // The tile data is cast to NormalBoardTile for the stun attempt; a successful stun leaves
        // the tile's contents in place.
        if (!boardManager.TryStunShadowMinion(
            (NormalBoardTile)tileData,
            TileLayer.Mid
        ))
        {
            boardManager.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.AllLayers, TileLayer.Mid);
        }
    }
}
