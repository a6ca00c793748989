using UnityEngine;
using System.Collections.Generic;

public class ControlInputPhase : TutorialPhase
{
    private List<string> currentValidInput;
    private List<string> currentValidInputList;

    /// <summary>
    /// Determines whether the input is valid in current Tutorial Stage.
    /// </summary>
    /// <returns><c>true</c> if the input is valid; otherwise, <c>false</c>.</returns>
    /// <param name="inputName">Input name.</param>
    public override bool IsInputValid(string stageName, string inputName)
    {
        bool isExist = currentValidInputList.Contains(inputName);

        if (isExist)
        {
            // Only the currently listed inputs are accepted; each accepted one is removed, except
            // the last, which stays for CheckTargetCondition.
            moveToNextValidMove(inputName);
        }

        return isExist;
    }

    /// <summary>
    /// Reset this phase to activate again - needed for tutorial stage have more than one phase with the same tag
    /// </summary>
    public override void ResetPhase()
    {
        currentValidInput = new List<string>();
        currentValidInputList = new List<string>();
        // A copy, so consuming inputs never alters the serialized ValidInputList.
        currentValidInputList.AddRange(ValidInputList);
        if (currentValidInputList.Count > 0)
        {
            currentValidInput.Add(currentValidInputList[0]);
        }
    }

    /// <summary>
    /// Move to next if TargetCondition is satisfied.
    /// </summary>
    public override bool CheckTargetCondition(string stageName, string eventName)
    {
        // Completes only when a single input remains and the event both is that input and appears
        // in TargetCondition.
        if (TargetCondition.Contains(eventName)
            && currentValidInputList.Count == 1
            && currentValidInputList.Contains(eventName))
        {
            return true;
        }
        return false;
    }

    private void moveToNextValidMove(string inputName)
    {
        // The last remaining input is kept, so currentValidInputList never becomes empty once it
        // holds an entry.
        if (currentValidInputList.Count > 1)
        {
            currentValidInputList.Remove(inputName);
            currentValidInput.Add(currentValidInputList[0]);
        }
    }
}
