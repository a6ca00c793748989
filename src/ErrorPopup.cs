/*
 * Minimal popup that shows a fixed apology message on start and despawns itself when its close
 * button takes the press; any other input returns false.
 */
using UnityEngine;

public class ErrorPopup : SnapSidePopup {

    public TextCtrl TextErrorMessage;

    public override void Start()
    {
        base.Start();
        toShow = true;

        TextErrorMessage.Text = "We are sorry. Something went wrong";

    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        if (buttonClose != null && buttonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false);
            return true;
        }
        return false;
    }
}
