// Stand-in for the Facebook Unity SDK (FB): initialisation state and app events. Events are recorded in memory; nothing leaves the machine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

public static class FB
{
	/// <summary>Every call that would have gone to Facebook, one line each, in order (tests read it).</summary>
	public static readonly List<string> Sent = new List<string>();

	public static bool IsInitialized { get; private set; }

	public static string AppId { get; private set; } = "";

	public static void Init(Action onInitComplete = null, string appId = "")
	{
		AppId = appId ?? "";
		IsInitialized = true;
		if (onInitComplete != null)
			onInitComplete();
	}

	public static void ActivateApp()
	{
		Sent.Add("ActivateApp");
	}

	public static class AppEvents
	{
		public static void LogEvent(string logEvent, float? valueToSum = null, Dictionary<string, object> parameters = null)
		{
			Sent.Add(Line("LogEvent " + logEvent, valueToSum.HasValue ? valueToSum.Value.ToString(CultureInfo.InvariantCulture) : null, parameters));
		}

		public static void LogPurchase(float logPurchase, string currency = "USD", Dictionary<string, object> parameters = null)
		{
			Sent.Add(Line("LogPurchase " + logPurchase.ToString(CultureInfo.InvariantCulture) + " " + currency, null, parameters));
		}
	}

	private static string Line(string head, string value, Dictionary<string, object> parameters)
	{
		var line = new StringBuilder(head);
		if (value != null)
			line.Append(' ').Append(value);
		if (parameters != null) {
			line.Append(" {");
			bool first = true;
			foreach (var pair in parameters) {
				line.Append(first ? "" : ", ").Append(pair.Key).Append('=').Append(Convert.ToString(pair.Value, CultureInfo.InvariantCulture));
				first = false;
			}
			line.Append('}');
		}
		return line.ToString();
	}
}
