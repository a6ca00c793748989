/*
 * Strikes tiles in a 3x3 area with a blast. The sfx delay is enabled over a range of 0 to 0.5.
 * Tiles whose Mid layer holds a ShadowMinionBlocker cannot be struck. Each strike destroys the
 * objects at its position in BlastDamage mode, with Mid given as the layer.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class RedStickFlow : ItemFlowSelect3x3Area
{
    protected override bool enableSfxDelay
    {
        get
        {
            return true;
        }
    }

    protected override float minSfxDelay
    {
        get
        {
            return 0;
        }
    }

    protected override float maxSfxDelay
    {
        get
        {
            return .5f;
        }
    }


    /// <summary>
    /// Adds to the base test: a Mid-layer ShadowMinionBlocker keeps this tile from being struck,
    /// while other tiles in the area are judged on their own.
    /// </summary>
    protected override bool canBeStriked(GameTile<GenericBoardTileData> gameTile)
    {
        return base.canBeStriked(gameTile)
            && !HasCubeOfType(gameTile, TileLayer.Mid, CubeType.ShadowMinionBlocker);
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
