/*
 * Bag-full popup with fixed localized text. Confirming runs an optional OnConfirmPopupCallBack and
 * then closes, while Activate and Deactivate forward to the base.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class InventoryFullPopup : BaseConfirmationPopup
{
    [HideInInspector]
    public UnityAction OnConfirmPopupCallBack;

    protected override string ConfirmButtonPath { get { return "RootContainer/Main/ButtonContainer/ConfirmButton"; } }

    protected override string CancelButtonPath { get { return "RootContainer/CloseButton/Button"; } }

    public override void Init()
    {
        base.Init();
        // This class's SetText ignores the empty prefix and writes the title and description
        // verbatim.
        SetText(Localization.T("YourBagIsFull"), Localization.T("ConfirmClaimDesc"), string.Empty);
    }

    public override void Activate()
    {
        base.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }

    private void Start()
    {
        // Registered in Start, which Unity runs once per instance, so the confirm listener is
        // added once.
        SetOnBuyCallback(OnClickConfirm);
    }

    /// <summary>
    /// The callback, if set, runs before the popup deactivates.
    /// </summary>
    private void OnClickConfirm()
    {
        if (OnConfirmPopupCallBack != null)
        {
            OnConfirmPopupCallBack();
        }

        Deactivate();
    }

    public override void SetText(string itemName, string itemShortDesc, string prefix = "USE")
    {
        var titleObj = transform.Find("RootContainer/Main/TitleContainer/Text");
        var titleText = titleObj.GetComponent<Text>();
        titleText.text = itemName;

        var descObj = transform.Find("RootContainer/Main/DescriptionContainer/Text");
        var descText = descObj.GetComponent<Text>();
        descText.text = itemShortDesc;
    }
}
