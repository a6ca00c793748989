/*
 * Shows a free-gold prize whose amount text is taken as-is from the Init parameter; pressing OK
 * closes it and opens the fake shop popup.
 */
using System;
using UnityEngine;

public class FreeGoldPrizePopup : FoldingPopup
{
    public tk2dTextMesh AmountText;

    public TALLANOR.Button2D ButtonOK;

    public override void Init (string param)
    {
        // The parameter is shown as raw text before base.Init stores it; for example, Init("250")
        // displays "250".
        AmountText.text = param;

        base.Init (param);
    }

    public override void Start ()
    {
        base.Start ();

        toShow = true;
        AudioManager.inst.PlaySound (SfxType.Popup_SummaryPanelWin, 0);
    }

    public override bool ProcessInput (bool pressed, bool hold, bool released, Ray ray)
    {
        if (ButtonOK != null && ButtonOK.ProcessInput (pressed, hold, released, ray))
        {
            PopupInSceneManager.inst.DespawnPopup (this, false, false);
            // The fake shop opens only after this popup has been despawned.
            PopupInSceneManager.inst.SpawnPopup (PopupType.FakeShopPopup, String.Empty);
            return true;
        }

        return false;
    }
}
