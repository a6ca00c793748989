// Stand-in for the Unity engine (UnityEngine): WWW; no network here, a file:// address reads the file, any other answers an error.
using System;
using System.IO;
using System.Text;

namespace UnityEngine {
    public class WWW : IDisposable {
        readonly byte[] data;

        public WWW(string url) {
            this.url = url;
            if (url != null && url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) {
                string path = Uri.UnescapeDataString(url.Substring("file://".Length));
                try { data = File.ReadAllBytes(path); }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException) { error = "Couldn't open file " + path; }
            } else {
                error = "Cannot connect to destination host";
            }
            data = data ?? new byte[0];
        }

        public string url { get; }
        public string error { get; }
        public bool isDone { get { return true; } }
        public float progress { get { return 1f; } }
        public byte[] bytes { get { return data; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        /// <summary>Images are not decoded: a blank texture.</summary>
        public Texture2D texture { get { return (Texture2D)BlankAssets.CreateBlankAsset(typeof(Texture2D), url); } }

        public void Dispose() { }
    }
}
