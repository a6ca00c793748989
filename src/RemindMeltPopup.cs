/*
 * Melt reminder popup whose confirm and cancel paths both resolve to the same check button, so buy
 * and close callbacks attach to one control.
 */
using UnityEngine;
using UnityEngine.UI;

public class RemindMeltPopup : BaseConfirmationPopup
{
    protected override string ConfirmButtonPath { get { return "RootContainer/Main/ButtonContainer/ButtonCheck"; } }

    protected override string CancelButtonPath { get { return "RootContainer/Main/ButtonContainer/ButtonCheck"; } }

    public override void Init()
    {
        base.Init();
        // Title and description come from fixed localization keys, and the override below bypasses
        // the base prefix formatting.
        SetText(Localization.T("MeltRemindHeader"), Localization.T("MeltRemindDesc"), string.Empty);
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
