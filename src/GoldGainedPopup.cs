/*
 * Popup that shows gold earned, using a check button as its confirm control and printing the
 * amount with a plus sign, so 25 reads +25.
 */
using UnityEngine;
using UnityEngine.UI;

public class GoldGainedPopup : BaseConfirmationPopup
{
    protected override string ConfirmButtonPath { get { return "RootContainer/Main/ButtonContainer/ButtonCheck"; } }

    public void SetGoldAmount(int gold)
    {
        var iconObj = transform.Find("RootContainer/Main/BodyContainer/ItemSlot/Container/Image/Text");
        var iconImg = iconObj.GetComponent<Text>();
        iconImg.text = "+" + gold.ToString();
    }
}
