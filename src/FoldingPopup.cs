/*
 * Serves as the base for popups that play a fold animation, so that destruction finishes only when
 * that animation is done. Despawning runs the base despawn, calls the AfterFinishEvent hook and
 * marks the popup for destruction. IsFinishedDestroy then reports completion by checking the
 * Animator found under the "Anim" child in Start.
 */
using System;
using UnityEngine;
using TALLANOR;

public class FoldingPopup : BasePopup
{
    public bool SkipInit = false;
    public bool SkipDestroy = false;

    public Animator mainAnimator;
    protected String param;

    // Use this for initialization
    public override void Init(String param)
    {
        base.Init(param);
        this.param = param;
    }

    // Use this for initialization
    public virtual void Start()
    {
        mainAnimator = transform.FindChild("Anim").GetComponent<Animator>();
    }

    /// <summary>
    /// AfterFinishEvent runs before toDestroy is set, so an override still sees the popup as not
    /// destroying.
    /// </summary>
    public override void DespawnPopup ()
    {
        base.DespawnPopup ();
        AfterFinishEvent ();

        toDestroy = true;
    }

    /// <summary>
    /// Done only once toDestroy is set and layer 0 is in the "Destroy" state; a popup with no
    /// Animator counts as done at once.
    /// </summary>
    public override bool IsFinishedDestroy()
    {
        if (toDestroy == true)
        {
            if (mainAnimator != null)
            {
                return mainAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Destroy");
            }
            return true;
        }
        return false;
    }

    public virtual void AfterFinishEvent()
    {
    }
}
