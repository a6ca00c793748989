/// <summary>
/// One reminder of LocalNotificationData.xml: Id is the scheduled notification's id (-1 when none),
/// TimeCount the seconds until it shows (-1 turns it off).
/// </summary>
public class NotificationData
{
	public long Id;
	public int Index;
	public string Title;
	public string Content;
	public int TimeCount;
}
