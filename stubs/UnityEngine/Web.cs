// Stand-in for the web servers that the game talks to (UnityWebRequest, WWW, asset bundles):
// scheme://host/path is the file web/host/path beside the program (stubs/web in the source); a
// missing file is a 404 with empty text, and every answer carries a Date header with the
// machine's current time, as a web server's does. A device that is not reachable
// (Application.internetReachability) gets a network error and no answer.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine {
    public static class WebServer {
        public static string root = Path.Combine(AppContext.BaseDirectory, "web");
        /// <summary>The file that stands for url, or null when there is none (a 404).</summary>
        public static string FileOf(string url) {
            if (Application.internetReachability == NetworkReachability.NotReachable) return null;
            Uri uri = new Uri(url);
            string file = Path.Combine(root, uri.Host, uri.AbsolutePath.TrimStart('/'));
            return File.Exists(file) ? file : null;
        }
        public static string Date() { return DateTime.UtcNow.ToString("R"); }
    }

    public class AsyncOperation : YieldInstruction {
        public bool isDone = true;
    }

    public class WWW {
        public string text { get; }
        public string error { get; }
        public AssetBundle assetBundle { get; }
        public WWW(string url) {
            string file = WebServer.FileOf(url);
            text = file == null ? "" : File.ReadAllText(file);
            error = file == null ? "404 Not Found" : null;
            if (file != null) assetBundle = new AssetBundle { name = Path.GetFileName(file) };
        }
        public static WWW LoadFromCacheOrDownload(string url, int version) { return new WWW(url); }
        public void Dispose() { }
    }

    public static class Caching {
        public static bool ready { get { return true; } }
    }

    /// <summary>An asset bundle is a file named as the bundle; its assets are blank placeholders.</summary>
    public class AssetBundle : Object {
        public Object LoadAsset(string name) { return new GameObject(name) { asset = true }; }
    }
}

namespace UnityEngine.Networking {
    public class DownloadHandler {
        public string text { get; internal set; }
    }

    public class UnityWebRequest {
        readonly string url;
        readonly Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public long responseCode { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public bool isNetworkError { get; private set; }
        public DownloadHandler downloadHandler { get; } = new DownloadHandler();
        UnityWebRequest(string url) { this.url = url; }
        public static UnityWebRequest Get(string url) { return new UnityWebRequest(url); }
        internal static UnityWebRequest Answer(long code) {
            bool unreachable = Application.internetReachability == NetworkReachability.NotReachable;
            return new UnityWebRequest("") { responseCode = unreachable ? 0 : code, isNetworkError = unreachable };
        }
        public AsyncOperation Send() {
            string file = WebServer.FileOf(url);
            isNetworkError = Application.internetReachability == NetworkReachability.NotReachable;
            responseCode = isNetworkError ? 0 : file == null ? 404 : 200;
            downloadHandler.text = file == null ? "" : File.ReadAllText(file);
            if (!isNetworkError) headers["Date"] = WebServer.Date();
            return new AsyncOperation();
        }
        public AsyncOperation SendWebRequest() { return Send(); }
        public string GetResponseHeader(string name) { return headers.TryGetValue(name, out string v) ? v : null; }
        public void Dispose() { }
    }
}
