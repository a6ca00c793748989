/*
 * Runs the smoke bomb on a chosen tile by handing it to the board's shuffle-board booster, then
 * discharges or consumes the item once the board reports completion.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using GameScenes.Utils.Board;
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes;

public class SmokeBombFlow : ItemFlow
{
    protected override bool isValidTile( GameTile<GameScenes.Data.Board.GenericBoardTileData> gameTile )
    {
        if( !base.isValidTile(gameTile))
            return false;

        var boardTile = gameTile.UserData;
        var mid = boardTile.GetCubeData( TileLayer.Mid );

        // Accepts only tiles whose mid cube exists and has a type value from 0 to 6 inclusive.
        if( mid != null && (int)mid.Type >= 0 && (int)mid.Type <= 6)
            return true;

        return false;
    }

    protected override void transitionToResolve( GameFlow.State fromState )
    {
        base.transitionToResolve( fromState );

        
		var boardManager = GameSceneManager.boardManager;
		
		// The completion callback is set before HitTest, so a completion raised during that call
		// still reaches this flow.
		boardManager.OnBoosterComplete = new UnityAction( OnShuffleCompletedCallback );

        BoosterManager.inst.SetSelectedInGameBooster( BoosterTypeDef.ShuffleBoard );
        boardManager.HitTest( lastTouchInput, lastRayInput, lastSwipeDirInput );
        exitDelay = 0f;
    }

    protected override GameFlow.State updateResolve()
    {
        return null;
    }

    private void OnShuffleCompletedCallback()
    {
        var boardManager = GameSceneManager.boardManager;
        // Cleared before discharging so a later booster completion does not run this callback
        // again.
        boardManager.OnBoosterComplete = null;
        DischargeOrConsumeItem();
    }
}
