/*
 * Shows a folding notice that no combination is available and despawns on any press. Its
 * AfterFinishEvent plays a second sound and reports through the callback with an empty string.
 */
using GameScenes;
using UnityEngine;
using TALLANOR;
using PathologicalGames;

public class NoCombinationFlyerPopup : FoldingPopup
{
    public Transform objText;
    public Transform paperBG;

    public NoCombinationFlyerPopup()
    {
    }

    // Init is called once the instance is created
    public override void Init(string param)
    {
        base.Init(param);
    }

    // Use this for initialization
    public override void Start()
    {
        base.Start();
        objText.GetComponent<TextCtrl>().Text = Localization.T("NoCombineText");
        toShow = true;
        AudioManager.inst.PlaySound((int)SFX.POPUP1, 0);
    }

    // control's key down input
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // Once despawn has begun, further presses do nothing.
        if (toDestroy == true)
        {
            return false;
        }

        if (pressed)
        {
            PopupInSceneManager.inst.DespawnPopup(this);
        }
        return false;
    }

    public override void AfterFinishEvent()
    {
        // The callback, if set, always receives an empty string, after the sound starts.
        AudioManager.inst.PlaySound((int)SFX.POPUP2, 0);
        if (callback != null)
        {
            callback(string.Empty);
        }
    }
}
