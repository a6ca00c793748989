/*
 * Runs spirit powder over a selected area through ItemFlowSelect3x3Area. canBeStriked picks the
 * tiles the powder hits. When each strike effect lands, onSfxStrikeCallback destroys only the
 * mid-layer object of that tile. The overridden properties turn on an effect delay bounded between
 * 0 and 0.6.
 */
using System;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class SpiritPowderFlow :ItemFlowSelect3x3Area
{
    protected override bool isOneForAll
    {
        get
        {
            return false;
        }
    }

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
            return 0f;
        }
    }

    protected override float maxSfxDelay
    {
        get
        {
            return 0.6f;
        }
    }
    
    protected override bool canBeStriked( GameTile<GameScenes.Data.Board.GenericBoardTileData> gameTile )
    {
        
        // A tile qualifies only when it passes the base tile check, has a mid cube and nothing on
        // the top layer, and that mid cube is a normal cube whose type is an objective type on
        // this board.
        if( !base.isValidTile(gameTile) )
            return false;
        var boardTile = gameTile.UserData;
        var mid = boardTile.GetCubeData( TileLayer.Mid );
        if( mid == null )
            return false;

        var top = boardTile.GetCubeData( TileLayer.Top );
        if( top != null)
            return false;
        
        var boardManager = GameSceneManager.boardManager;
        if(  boardManager.IsObjectiveType(mid.Type) && mid.IsNormalCube() )
            return true;

        return false;

    }

    protected override void onSfxStrikeCallback( STUFF_FX_TYPE boosterType, UnityEngine.Vector2 targetPositionInBoard, CubeType cubeType )
    {
        base.onSfxStrikeCallback( boosterType, targetPositionInBoard, cubeType );
		
		var boardManager = GameSceneManager.boardManager;
		var board = boardManager.GetGameBoard();
		
		var gameTile = board[ (int)targetPositionInBoard.x, (int)targetPositionInBoard.y];
		var boardTile = gameTile.UserData as NormalBoardTile;
        var mid = boardTile.GetCubeData( TileLayer.Mid );
		
		// SpecifiedLayerOnly with TileLayer.Mid leaves the tile's other layers untouched.
		boardManager.destroyAllObjectInsideTile( targetPositionInBoard, BoardManager.DestroyMode.SpecifiedLayerOnly, TileLayer.Mid, true);
    }
}
