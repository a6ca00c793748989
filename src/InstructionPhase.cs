using UnityEngine;

/// <summary>
/// Popup instruction picture and movie to user.
/// </summary>
public class InstructionPhase : TutorialPhase
{
    public Transform GetTargetTransformObjectFromPrefab()
    {
        // Always returns null.
        Transform targetTransform = null;

        return targetTransform;

    }
    /// <summary>
    /// Determines whether the input is valid in current Tutorial Stage.
    /// </summary>
    /// <returns><c>true</c> if the input is valid; otherwise, <c>false</c>.</returns>
    /// <param name="inputName">Input name.</param>
    public override bool IsInputValid(string stageName, string inputName)
    {
        // Input and events are all rejected here, so something outside this phase must advance it.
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
