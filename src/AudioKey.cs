/// <summary>
/// Sound ids of the interface buttons.
/// </summary>
public static class AudioKey
{
	public const int ui_sound_confirm = (int)COMMON_SOUNDS.MainPopUpIn;
	public const int ui_sound_cancel = (int)COMMON_SOUNDS.MainPopUpOut;
}
