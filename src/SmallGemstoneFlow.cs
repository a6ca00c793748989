/*
 * GemstoneFlow variant that adds 5 to the chosen cube instead of 2.
 */
using GameScenes.Data.Board;
using GameScenes.Utils.Board;
using UnityEngine;

public class SmallGemstoneFlow : GemstoneFlow
{
    protected override int IncrementValue
    {
        get
        {
            return 5;
        }
    }
}
