using UnityEngine;

public class GameplayCommandPhase : TutorialPhase
{
    public bool DisableCombineCube = false;

    /// <summary>
    /// Determines whether the input is valid in current Tutorial Stage.
    /// </summary>
    /// <returns><c>true</c> if the input is valid; otherwise, <c>false</c>.</returns>
    /// <param name="inputName">Input name.</param>
    public override bool IsInputValid(string stageName, string inputName)
    {
        // This phase accepts no input and never completes on its own events.
        return false;
    }

    /// <summary>
    /// Move to next if TargetCondition is satisfied.
    /// </summary>
    public override bool CheckTargetCondition(string stageName, string eventName)
    {
        return false;
    }
}
