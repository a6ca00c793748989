// Stand-in for the InMobi analytics plug-in (InMobiAndroid): sessions and events are recorded in memory; nothing leaves the machine.
using System.Collections.Generic;
using System.Text;

public static class InMobiAndroid
{
	/// <summary>Every call, one line each, in order (tests read it).</summary>
	public static readonly List<string> Sent = new List<string>();

	public static string AppId { get; private set; }

	public static bool InSession { get; private set; }

	/// <summary>
	/// Only stores the id: unlike the plug-in, nothing is initialised, and no line is added to
	/// Sent.
	/// </summary>
	public static void initialize(string appId)
	{
		AppId = appId;
	}

	public static void startSessionManually(Dictionary<string, string> parameters)
	{
		InSession = true;
		Sent.Add(Line("startSession", null, parameters));
	}

	public static void endSessionManually(Dictionary<string, string> parameters)
	{
		InSession = false;
		Sent.Add(Line("endSession", null, parameters));
	}

	public static void tagEvent(string eventName, Dictionary<string, string> parameters)
	{
		Sent.Add(Line("tagEvent", eventName, parameters));
	}

	public static void beginSection(string sectionName, Dictionary<string, string> parameters)
	{
		Sent.Add(Line("beginSection", sectionName, parameters));
	}

	public static void endSection(string sectionName, Dictionary<string, string> parameters)
	{
		Sent.Add(Line("endSection", sectionName, parameters));
	}

	private static string Line(string call, string name, Dictionary<string, string> parameters)
	{
		var line = new StringBuilder(call);
		if (name != null)
			line.Append(' ').Append(name);
		if (parameters != null)
			line.Append(" {").Append(string.Join(", ", Pairs(parameters))).Append('}');
		return line.ToString();
	}

	private static IEnumerable<string> Pairs(Dictionary<string, string> parameters)
	{
		foreach (var pair in parameters)
			yield return pair.Key + "=" + pair.Value;
	}
}
