/// <summary>
/// The frame-rate overlay of development builds: shown while ShowConsole is on.
/// </summary>
public static class HUDFPS
{
	public static bool ShowConsole = false;
}
