/*
 * SnackFlow variant whose MovesToAdd is 1, used by MiniSnack.
 */
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class MiniSnackFlow : SnackFlow
{
    public override int MovesToAdd { get { return 1; } }
}
