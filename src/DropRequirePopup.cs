/*
 * Confirmation popup that sets its own close button path; its lifecycle overrides forward to the
 * base unchanged.
 */
using UnityEngine;
using UnityEngine.UI;

public class DropRequirePopup : BaseConfirmationPopup
{
    protected override string ConfirmButtonPath { get { return string.Empty; } }
    protected override string CancelButtonPath { get { return "RootContainer/Main/ButtonContainer/CloseButton"; } }

    public override void Init()
    {
        base.Init();
    }

    public override void Activate()
    {
        base.Activate();
    }

    public override void Deactivate()
    {
        base.Deactivate();
    }

    /// <summary>
    /// Writes itemName as the title verbatim, ignoring prefix, where the base would wrap it as
    /// prefix 'name'?, and leaves the confirm button label untouched.
    /// </summary>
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
