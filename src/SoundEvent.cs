/// <summary>
/// Sound ids of popup events; a member's hash code is its value.
/// </summary>
public enum SoundEvent
{
	POPUP_IN = (int)COMMON_SOUNDS.MainPopUpIn,
	POPUP_OUT = (int)COMMON_SOUNDS.MainPopUpOut,
	BTN_QUIT = (int)COMMON_SOUNDS.SidePanelOut,
	MUTE_BTN_ON = (int)COMMON_SOUNDS.GoldGot,
	FAIL = (int)GAMEPLAY_SOUNDS.BGMFailed
}
