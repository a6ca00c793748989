using UnityEngine;
using System.Collections.Generic;
using System.Xml.Serialization;

public class TutorialPhase
{
    /// <summary>
    /// Name of current Tutorial Stage phase.
    /// </summary>
    public string Name;

    /// <summary>
    /// Runtime-only flag, left out of XML serialization.
    /// </summary>
    [XmlIgnore]
    public bool IsReady;

    /// <summary>
    /// List of valid input in current stage.
    /// </summary>
    public List<string> ValidInputList = new List<string>();

	public string TargetCondition = string.Empty;

    public List<TutorialAnimation> ShowingObjectList = new List<TutorialAnimation>();

    /// <summary>
    /// Determines whether the input is valid in current Tutorial Stage.
    /// </summary>
    /// <returns><c>true</c> if the input is valid; otherwise, <c>false</c>.</returns>
    /// <param name="inputName">Input name.</param>
    public virtual bool IsInputValid(string stageName, string inputName)
    {
        // The entry "Any" accepts every input, and the TargetCondition event is always accepted
        // too.
        bool isExist = ValidInputList.Contains(inputName) || TargetCondition.Equals(inputName) || ValidInputList.Contains("Any");

        return isExist;
    }

    /// <summary>
    /// Move to next if TargetCondition is satisfied.
    /// </summary>
    public virtual bool CheckTargetCondition(string stageName, string eventName)
    {
        // Exact, case-sensitive match; an empty TargetCondition matches only an empty event name.
        if (TargetCondition.Equals(eventName))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Reset this phase to activate again - needed for tutorial stage have more than one phase with the same tag
    /// </summary>
    public virtual void ResetPhase()
    {

    }

    public virtual void Update(Transform prefabTransform)
    {
    }

    public virtual bool CheckIsAnimationPlay(Transform prefabTransform)
    {
        return false;
    }
}
