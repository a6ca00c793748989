/*
 * Runs the teleport stone by switching the board to the Swap_Cube booster and waiting. When the
 * board reports the booster complete, the callback clears itself and discharges or consumes the
 * item.
 */
using System;
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;
using UnityEngine.Events;


public class TeleportStoneFlow : ItemFlow
{
    protected override bool isValidTile( GameTile<GameScenes.Data.Board.GenericBoardTileData> gameTile )
    {
        if( !base.isValidTile(gameTile))
            return false;

        var boardTile = gameTile.UserData;
        var top = boardTile.GetCubeData( TileLayer.Top );
        // A tile with anything on the top layer is rejected; otherwise the mid cube must be a
        // normal, charge or white cube.
        if( top != null )
            return false;

        var mid = boardTile.GetCubeData( TileLayer.Mid );
        if( mid != null && ( CubeManager.IsNormalCube(mid.Type) || CubeManager.IsChargeCube(mid.Type) || CubeManager.IsWhiteCube(mid.Type) ) )
            return true;

        return false;
    }

    protected override void transitionToResolve( GameFlow.State fromState )
    {
        //transition to Resolve state
		var boardManager = GameSceneManager.boardManager;
		// Unlike SmokeBombFlow, this neither calls the base transition nor runs HitTest; it only
		// installs the callback and selects Swap_Cube.
		boardManager.OnBoosterComplete = new UnityAction( OnTeleportCompletedCallback );

        BoosterManager.inst.SetSelectedInGameBooster( BoosterTypeDef.Swap_Cube );
        exitDelay = 0f;
    }

    protected override GameFlow.State updateResolve()
    {
        return null;
    }

    private void OnTeleportCompletedCallback()
    {
        var boardManager = GameSceneManager.boardManager;
        boardManager.OnBoosterComplete = null;
        DischargeOrConsumeItem();
    }
}
