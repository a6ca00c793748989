// Stand-in for the maker's in-house SDK: PersistentStorage, a typed key/value store kept across runs (in PlayerPrefs).
using UnityEngine;

public static class PersistentStorage
{
    public static bool Exists(string key)
    {
        return PlayerPrefs.HasKey(key);
    }

    /// <summary>Empty when the key holds no string.</summary>
    public static string GetString(string key)
    {
        return PlayerPrefs.GetString(key, string.Empty);
    }

    public static void SetString(string key, string value)
    {
        PlayerPrefs.SetString(key, value);
        PlayerPrefs.Save();
    }

    /// <summary>Writes only a key that does not exist yet; true when it wrote.</summary>
    public static bool SetStringIfNotExist(string key, string value)
    {
        if (Exists(key))
            return false;
        SetString(key, value);
        return true;
    }

    /// <summary>0 when the key holds no int.</summary>
    public static int GetInt(string key)
    {
        return PlayerPrefs.GetInt(key, 0);
    }

    public static void SetInt(string key, int value)
    {
        PlayerPrefs.SetInt(key, value);
        PlayerPrefs.Save();
    }
}
