// Stand-in for the maker's in-house SDK: FileManager, the app's data files (Application.streamingAssetsPath) and the player's files (Application.persistentDataPath).
using System;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// Paths are relative, with "/" between folders. App files are read-only. User files may be
/// written encrypted (a cipher key) and on a background queue (threaded); reads and deletes wait
/// for queued writes, and the queue is emptied before the process exits.
/// </summary>
public static class FileManager
{
    static readonly object queueLock = new object();
    static Task queue = Task.CompletedTask;
    static bool flushOnExit;

    static string Combine(string root, string path)
    {
        path = (path ?? string.Empty).Replace('\\', '/').TrimStart('/');
        return Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar));
    }

    /// <summary>The file's text, or an empty string when the app has no such file.</summary>
    public static string LoadAppFile(string path)
    {
        string file = Combine(Application.streamingAssetsPath, path);
        return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
    }

    /// <summary>Reads a JSON app file; the ".json" extension may be left out. Default when absent.</summary>
    public static T LoadJson<T>(string path)
    {
        string json = LoadAppFile(path);
        if (json.Length == 0 && !Path.HasExtension(path))
            json = LoadAppFile(path + ".json");
        return json.Length == 0 ? default(T) : JsonConvert.DeserializeObject<T>(json);
    }

    /// <summary>The file's text as saved (still encrypted if it was saved with a key), or an empty string.</summary>
    public static string LoadUserFile(string path)
    {
        Flush();
        string file = Combine(Application.persistentDataPath, path);
        return File.Exists(file) ? File.ReadAllText(file) : string.Empty;
    }

    /// <summary>
    /// Writes the text, encrypted with StringCipher when a cipher key is given. A threaded save is
    /// queued and written on a background thread, where the callback then runs; otherwise the
    /// callback runs before this returns. The callback gets whether the file was written.
    /// </summary>
    public static void SaveUserFile(string path, string text, bool threaded = false, string cipherKey = "", Action<bool> callback = null)
    {
        string file = Combine(Application.persistentDataPath, path);
        string content = string.IsNullOrEmpty(cipherKey) ? (text ?? string.Empty) : StringCipher.Encrypt(text ?? string.Empty, cipherKey);
        if (!threaded)
        {
            Flush();
            bool written = Write(file, content);
            if (callback != null)
                callback(written);
            return;
        }
        lock (queueLock)
        {
            if (!flushOnExit)
            {
                flushOnExit = true;
                AppDomain.CurrentDomain.ProcessExit += (sender, e) => Flush();
            }
            queue = queue.ContinueWith(_ =>
            {
                bool written = Write(file, content);
                try
                {
                    if (callback != null)
                        callback(written);
                }
                catch (Exception e)
                {
                    Debug.LogError("FileManager: save callback for " + file + " failed: " + e);
                }
            }, TaskScheduler.Default);
        }
    }

    public static void DeleteUserFile(string path)
    {
        Flush();
        string file = Combine(Application.persistentDataPath, path);
        if (File.Exists(file))
            File.Delete(file);
    }

    internal static void Flush()
    {
        Task pending;
        lock (queueLock)
            pending = queue;
        pending.Wait();
    }

    static bool Write(string file, string content)
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            File.WriteAllText(file, content, new UTF8Encoding(false));
            return true;
        }
        catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
        {
            Debug.LogError("FileManager: cannot write " + file + ": " + e.Message);
            return false;
        }
    }
}
