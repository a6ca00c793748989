/*
 * Plain purchase-success notice that shows on Init; OK and Close both just despawn it.
 */
using UnityEngine;
using TALLANOR;

public class ShopSuccessPopup : SnapCenterPopup {

	public Button2D ButtonClose;
    public Button2D ButtonOK;

    public ShopSuccessPopup()
    {
    }

    public override void Start()
    {
        base.Start();
    }

    public override void Init(string param)
    {
        base.Init(param);

        toShow = true;
    }

    public override bool ProcessInput(bool pressed, bool hold, bool released, Ray ray)
    {
        // Both buttons lead to the same despawn, so whichever handles the input first ends
        // processing.
        if (ButtonOK != null && ButtonOK.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            return true;
        }

        if (ButtonClose != null && ButtonClose.ProcessInput(pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup(this, false, false);
            return true;
        }

        return false;
    }
}
