/*
 * Shows an intro popup that despawns itself when either the close or the OK button reports a
 * press; both buttons do the same thing.
 */
using UnityEngine;
using TALLANOR;

public class AdventIntroPopup : SnapCenterPopup
{
    public Button2D buttonOk;
    public Button2D buttonClose;

    public TextCtrl DetailText;
    public TextCtrl TitleText;

    public override void Start()
    {
        base.Start();

        toShow = true;
    }
    
    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // The close button is checked first, and returning true ends the call, so buttonOk is not
        // processed for the same input.
        if (buttonClose != null)
        {
            if (buttonClose.ProcessInput(pressed, hold, released, ray))
            {
                PopupInSceneManager.inst.DespawnPopup(this, false, false);
                return true;
            }
        }

        if (buttonOk != null)
        {
            if (buttonOk.ProcessInput(pressed, hold, released, ray))
            {
                PopupInSceneManager.inst.DespawnPopup(this, false, false);
                return true;
            }

        }
        
        return false;
    }
    
}
