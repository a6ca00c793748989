/// <summary>
/// Sound ids of the flyer popups.
/// </summary>
public enum SFX
{
	POPUP1 = (int)COMMON_SOUNDS.MainPopUpIn,
	POPUP2 = (int)COMMON_SOUNDS.MainPopUpOut
}
