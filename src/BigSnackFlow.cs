/*
 * SnackFlow variant whose MovesToAdd is 5, used by BigSnack.
 */
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class BigSnackFlow : SnackFlow
{
    public override int MovesToAdd { get { return 5; } }
}
