using System.Text.RegularExpressions;

/// <summary>
/// Replaces each [Key] in a text from an XML data file with the localised text of that key.
/// </summary>
public static class XmlTaglocalization
{
	private static readonly Regex tagPattern = new Regex(@"\[(\w+)\]");

	/// <summary>
	/// A tag whose key is unknown, or met before the localisation is loaded, is left as it is.
	/// </summary>
	public static string GetLocalizationTextFromTag(string text)
	{
		if (string.IsNullOrEmpty(text))
		{
			return text;
		}
		return tagPattern.Replace(text, match =>
		{
			string key = match.Groups[1].Value;
			return Localization.CheckFieldName(key) ? Localization.T(key) : match.Value;
		});
	}
}
