using UnityEngine;
using System.Xml.Serialization;

public class AnimationControlPhase : TutorialPhase
{
    /// <summary>
    /// Name of the prefab to play animation
    /// </summary>
    public string	PrefabName;
    /// <summary>
    /// Name of the state to play animation
    /// </summary>
    public string	StateName;

    public override void Update(Transform prefabTransform)
    {
    }

    public override bool CheckIsAnimationPlay(Transform prefabTransform)
    {
        // The Animator must be on the given transform itself; without one this always returns
        // false.
        Animator animator = prefabTransform.GetComponent<Animator>();
        if (animator != null)
        {
            // TargetCondition is used as the Animator state name here; the phase counts as playing
            // only in that state, outside a transition and with the StateName bool parameter set.
            if (animator.GetCurrentAnimatorStateInfo(0).IsName(TargetCondition)
                && !animator.IsInTransition(0)
                && animator.GetBool(StateName))
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Determines whether the input is valid in current Tutorial Stage.
    /// </summary>
    /// <returns><c>true</c> if the input is valid; otherwise, <c>false</c>.</returns>
    /// <param name="inputName">Input name.</param>
    public override bool IsInputValid(string stageName, string inputName)
    {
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
