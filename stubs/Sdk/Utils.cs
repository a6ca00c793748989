// Stand-in for the maker's in-house SDK: Utils, its log helper.
public static class Utils
{
    public static void LogWarning(string message)
    {
        UnityEngine.Debug.LogWarning(message);
    }
}
