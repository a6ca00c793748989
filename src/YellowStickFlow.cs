/*
 * Hits tiles picked through ItemFlowSelectRandomTile, asking for 3 of them. A tile is valid when
 * the base check passes and its Mid layer holds no ShadowMinionBlocker. At each struck position,
 * the flow first tries to stun a shadow minion in Mid and destroys all layers only if the stun
 * fails.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class YellowStickFlow : ItemFlowSelectRandomTile
{
    /// <summary>
    /// The tile count handed to ItemFlowSelectRandomTile.
    /// </summary>
    protected override int NumberOfTiles
    {
        get {
            return 3;
        }
    }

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

        // A successful stun ends the strike here; otherwise the tile is cleared with AllLayers
        // mode.
        if (!boardManager.TryStunShadowMinion(
            (NormalBoardTile)tileData,
            TileLayer.Mid
        ))
        {
            boardManager.destroyAllObjectInsideTile(targetPositionInBoard, BoardManager.DestroyMode.AllLayers, TileLayer.Mid);
        }
    }
}
