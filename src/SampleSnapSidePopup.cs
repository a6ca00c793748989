/*
 * Minimal side popup that shows on Start and closes through the close button it inherits.
 */
using UnityEngine;
using TALLANOR;

public class SampleSnapSidePopup : SnapSidePopup
{
    public SampleSnapSidePopup()
    {
    }

    public override void Start()
    {
        base.Start();
        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // buttonClose is declared in SnapSidePopup; when it is null, all input is ignored and the
        // method returns false.
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            Debug.Log("Click Check : Clicked");
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            return true;
        }

        return false;
    }

}
