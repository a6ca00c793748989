/// <summary>
/// Schedules the reminders when the player leaves the game.
/// </summary>
public static class LocalNotificationSlim
{
	public static void StartNotification()
	{
		// Init does its work only once; the reminders of the last session are cancelled there.
		LocalNotificationUtility.Init();
		LocalNotificationUtility.StartLocalNotification();
	}
}
