// Stand-in for Prime31 Etcetera for Android (EtceteraAndroid, EtceteraAndroidManager): local notifications and native alerts, kept in memory.
using System;
using System.Collections.Generic;

public static class EtceteraAndroid
{
	public class Notification
	{
		public int Id;
		public long SecondsFromNow;
		public string Title;
		public string Subtitle;
		public string TickerText;
		public string ExtraData;
	}

	public class Alert
	{
		public string Title;
		public string Message;
		public string PositiveButton;
		public string NegativeButton;
	}

	/// <summary>Notifications scheduled and not cancelled or delivered, in order (tests read it).</summary>
	public static readonly List<Notification> Notifications = new List<Notification>();

	/// <summary>The alert on screen, or null.</summary>
	public static Alert ShownAlert { get; private set; }

	public static bool TTSInitialized { get; private set; }

	private static int lastNotificationId;

	public static void initTTS()
	{
		TTSInitialized = true;
	}

	/// <summary>Schedules a notification and answers its id.</summary>
	public static int scheduleNotification(long secondsFromNow, string title, string subtitle, string tickerText, string extraData)
	{
		var notification = new Notification {
			Id = ++lastNotificationId,
			SecondsFromNow = secondsFromNow,
			Title = title,
			Subtitle = subtitle,
			TickerText = tickerText,
			ExtraData = extraData,
		};
		Notifications.Add(notification);
		return notification.Id;
	}

	public static void cancelNotification(int notificationId)
	{
		Notifications.RemoveAll(n => n.Id == notificationId);
	}

	/// <summary>Shows the alert: the host prints it, with its buttons.</summary>
	public static void showAlert(string title, string message, string positiveButton, string negativeButton)
	{
		ShownAlert = new Alert { Title = title, Message = message, PositiveButton = positiveButton, NegativeButton = negativeButton };
		Console.WriteLine("Alert: " + title + ": " + message + " [" + positiveButton + "] [" + negativeButton + "]");
	}

	/// <summary>Presses a button of the alert on screen (the start program's alert command): closes it and raises alertButtonClickedEvent with the button's text.</summary>
	public static void PressAlertButton(string buttonText)
	{
		if (ShownAlert == null)
			throw new ArgumentException("No alert is shown");
		if (buttonText != ShownAlert.PositiveButton && buttonText != ShownAlert.NegativeButton)
			throw new ArgumentException("The alert has no button " + buttonText);
		ShownAlert = null;
		EtceteraAndroidManager.RaiseAlertButtonClicked(buttonText);
	}

	/// <summary>Delivers a scheduled notification (for tests): removes it and raises notificationReceivedEvent with its extra data.</summary>
	public static void DeliverNotification(int notificationId)
	{
		var notification = Notifications.Find(n => n.Id == notificationId);
		if (notification == null)
			throw new ArgumentException("No notification is scheduled with id " + notificationId);
		Notifications.Remove(notification);
		EtceteraAndroidManager.RaiseNotificationReceived(notification.ExtraData);
	}
}

public static class EtceteraAndroidManager
{
	public static event Action<string> alertButtonClickedEvent;
	public static event Action<string> notificationReceivedEvent;

	internal static void RaiseAlertButtonClicked(string buttonText)
	{
		if (alertButtonClickedEvent != null)
			alertButtonClickedEvent(buttonText);
	}

	internal static void RaiseNotificationReceived(string extraData)
	{
		if (notificationReceivedEvent != null)
			notificationReceivedEvent(extraData);
	}
}
