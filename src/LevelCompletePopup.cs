/*
 * Plays the win or lose ending animation and music for a finished level, then hands over to the
 * win or fail popup. Init stores the end type, and Start picks the music and starts a ShowTime
 * timer. Whichever runs first, the timer or SkipAnimation, despawns this popup and spawns the
 * follow-up; canSkip makes sure only one of them does.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;
using System;

public class LevelCompletePopup : BasePopup
{
    private TextMesh text1;
    /// <summary>
    /// "Win" selects the win path; any other value is treated as a loss and passed on to FailPopup
    /// as its parameter.
    /// </summary>
    private string endType;
    public float ShowTime = 0;

    bool canSkip;
    public bool SkipInit = false;
    public bool SkipDestroy = false;

    public Animator mainAnimator;

    protected string param;

    public override void Init(string param)
    {
        base.Init(param);
        this.param = param;
        endType = param;
    }

    // Use this for initialization
    public virtual void Start()
    {
        mainAnimator = transform.FindChild("Anim").gameObject.GetComponent<Animator>();
        if (endType.Equals("Win"))
        {
            AudioManager.inst.FadeOutAndPlayLoopedBGMWithIntro(BGM.WIN_INTRO, BGM.WIN_LOOP);
        }
        else
        {
            AudioManager.inst.FadeOutAndPlayLoopedBGMWithIntro(BGM.LOSE_INTRO, BGM.LOSE_LOOP);
        }

        GameScenes.GameSceneManager.inst.SetShowGUI(false);

        StartCoroutine(TerminateMeSelf());
        canSkip = true;
    }

    public override void DespawnPopup() {
        base.DespawnPopup();
        AfterFinishEvent();
        toDestroy = true;
    }

    /// <summary>
    /// Reports done only after despawn has begun and layer 0 of the animator has reached the
    /// LevelComplete_Stage4 state.
    /// </summary>
    public override bool IsFinishedDestroy()
    {

        if (toDestroy)
        {
            if (mainAnimator.GetCurrentAnimatorStateInfo(0).IsName("LevelComplete_Stage4"))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Empty hook run from DespawnPopup, for subclasses to override.
    /// </summary>
    public virtual void AfterFinishEvent()
    {
    }

    // terminate this popup after X seconds
    private IEnumerator TerminateMeSelf()
    {
        yield return new WaitForSeconds(ShowTime);

        // If SkipAnimation already ran, canSkip is false and the timer does nothing.
        if (canSkip == true)
        {
            toDestroy = true;
            canSkip = false;
            PopupInSceneManager.inst.DespawnPopup(this, false, false);

            if (endType.Equals("Win"))
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.WinPopup, string.Empty);
            }
            else
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup, endType);
            }
        }
    }

    // control's key down input
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (released == true && canSkip == true)
        {
        }

        // Always returns true, so this popup consumes all input while it is shown.
        return true;
    }

    public void SkipAnimation()
    {
        if (canSkip == true)
        {
            canSkip = false;
            // canSkip is cleared first, so even if the timer coroutine still fires, it finds
            // canSkip false and does not spawn a second popup.
            StopCoroutine("TerminateMeSelf");

            toDestroy = true;
            PopupInSceneManager.inst.DespawnPopup(this, false, false);

            if (endType.Equals("Win"))
            {
                PopupInSceneManager.inst.SpawnPopup("WinPopup", string.Empty);
            }
            else
            {
                PopupInSceneManager.inst.SpawnPopup(PopupType.FailPopup, endType);
            }
        }


    }
}
