/*
 * At resolve time, plays the prism powder effect and turns on double score and double collect for
 * DurationInTurns, then sets exitDelay to 0.
 */
using GameScenes;
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class PrismPowderFlow : ItemFlow
{
    protected virtual int DurationInTurns
    {
        get {
            return 1;
        }
    }

    protected override void transitionToResolve(State fromState)
    {
        base.transitionToResolve(fromState);
        SFXManager.inst.PlayPrismPowderFX();
        // DurationInTurns is passed for both arguments, so each gets the value 1.
        GameSceneManager.boardManager.EnableDoubleScoreAndDoubleCollect(DurationInTurns, DurationInTurns);
        exitDelay = 0;
    }
}
