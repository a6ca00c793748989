/*
 * Item flow that runs the base resolve step, then sets exitDelay to 0.
 */
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class CelestialKeyFlow : ItemFlow
{
    protected override void transitionToResolve(State fromState)
    {
        base.transitionToResolve(fromState);
        exitDelay = 0;
    }
}
