/*
 * Applies stone powder to one selected tile through ItemFlowSelectOneTile. isValidTile limits the
 * choice to tiles holding a standard blocker in the mid layer. When the strike effect lands,
 * onSfxStrikeCallback destroys every layer of that tile.
 */
using System;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class StonePowderFlow :ItemFlowSelectOneTile
{
	
    protected override bool isValidTile( GameTile<GameScenes.Data.Board.GenericBoardTileData> gameTile )
    {
        if( !base.isValidTile(gameTile))
            return false;

        var boardTile = gameTile.UserData;
        var mid = boardTile.GetCubeData( TileLayer.Mid );

        // Only StandardBlocker0 through StandardBlocker5 qualify; an empty mid layer or any other
        // cube type is rejected.
        if( mid != null && (mid.Type == CubeType.StandardBlocker0
            || mid.Type == CubeType.StandardBlocker1
            || mid.Type == CubeType.StandardBlocker2
            || mid.Type == CubeType.StandardBlocker3
            || mid.Type == CubeType.StandardBlocker4
            || mid.Type == CubeType.StandardBlocker5))
            return true;

        return false;
    }

    protected override void onSfxStrikeCallback( STUFF_FX_TYPE boosterType, UnityEngine.Vector2 targetPositionInBoard, CubeType cubeType )
    {
        base.onSfxStrikeCallback( boosterType, targetPositionInBoard, cubeType );
		
		var boardManager = GameSceneManager.boardManager;
		var board = boardManager.GetGameBoard();
		
		var gameTile = board[ (int)targetPositionInBoard.x, (int)targetPositionInBoard.y];
		var boardTile = gameTile.UserData;
        var mid = boardTile.GetCubeData( TileLayer.Mid );
		
		// AllLayers clears the whole tile, not just the blocker in the mid layer.
		boardManager.destroyAllObjectInsideTile( targetPositionInBoard, BoardManager.DestroyMode.AllLayers, TileLayer.Mid, true);
    }
}
