/// <summary>
/// Sound ids of the summary panels.
/// </summary>
public static class SfxType
{
	public const int Popup_SummaryPanelWin = (int)COMMON_SOUNDS.MainPopUpIn;
	public const int Popup_SummaryPanelLost = (int)COMMON_SOUNDS.MainPopUpOut;
}
