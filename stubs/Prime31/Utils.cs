// Stand-in for Prime31's shared helpers (Prime31.Utils): logObject writes an object's contents to the log.
namespace Prime31
{
	public static class Utils
	{
		/// <summary>Logs the object (dictionaries, lists and their contents) as indented JSON.</summary>
		public static void logObject(object obj)
		{
			UnityEngine.Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(obj, Newtonsoft.Json.Formatting.Indented));
		}
	}
}
