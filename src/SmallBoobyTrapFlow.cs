/*
 * BoobyTrapFlow variant that spawns a SurroundTileBomb instead of a CrossTilebomb; its validity
 * check is unchanged.
 */
using GameScenes.Data.Board;
using GameScenes.Data.GameObject.Cubes;
using GameScenes.Utils.Board;
using UnityEngine;

public class SmallBoobyTrapFlow : BoobyTrapFlow
{
    protected override CubeType TileBombToSpawn
    {
        get
        {
            return CubeType.SurroundTileBomb;
        }
    }
}
