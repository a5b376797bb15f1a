// Stand-in for the HTTP client library the game imports as BestHTTP, written from the callers:
// client settings, a GET request served from local files only (no network), and the upkeep of
// the response cache folder.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace BestHTTP
{
    public static class HTTPManager
    {
        public static bool UseAlternateSSLDefaultValue { get; set; } = true;
        public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
        public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);
    }

    public delegate void OnRequestFinishedDelegate(HTTPRequest req, HTTPResponse resp);

    /// <summary>Send() reads a file:// URI from disk (missing: 404) and fails any other URI
    /// (resp null, Exception set); the callback runs at once, inside Send().</summary>
    public class HTTPRequest
    {
        internal HTTPRequest() { }

        public HTTPRequest(Uri uri, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            Callback = callback;
        }

        public Uri Uri { get; }
        public OnRequestFinishedDelegate Callback { get; set; }
        public HTTPResponse Response { get; private set; }
        public Exception Exception { get; set; }

        public HTTPRequest Send()
        {
            if (Uri != null && Uri.IsFile)
                Response = File.Exists(Uri.LocalPath) ? new HTTPResponse(200, File.ReadAllBytes(Uri.LocalPath)) : new HTTPResponse(404, new byte[0]);
            else
                Exception = new InvalidOperationException($"No network in this build: {Uri}");
            Callback?.Invoke(this, Response);
            return this;
        }
    }

    public class HTTPResponse
    {
        public HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data;
        }

        public int StatusCode { get; }
        public byte[] Data { get; }
        public bool IsSuccess => StatusCode >= 200 && StatusCode < 300;
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
    }
}

namespace BestHTTP.Caching
{
    public class HTTPCacheMaintananceParams
    {
        public HTTPCacheMaintananceParams(TimeSpan deleteOlder, ulong maxCacheSize)
        {
            DeleteOlder = deleteOlder;
            MaxCacheSize = maxCacheSize;
        }

        public TimeSpan DeleteOlder { get; }
        public ulong MaxCacheSize { get; }
    }

    public static class HTTPCacheService
    {
        /// <summary>In persistentDataPath/HTTPCache: deletes the files last written more than DeleteOlder
        /// ago, then the oldest of the rest until their total is at most MaxCacheSize. Runs at once.</summary>
        public static void BeginMaintainence(HTTPCacheMaintananceParams maintananceParam)
        {
            var folder = Path.Combine(Application.persistentDataPath, "HTTPCache");
            if (!Directory.Exists(folder)) return;

            var deleteBefore = DateTime.UtcNow - maintananceParam.DeleteOlder;
            var files = new DirectoryInfo(folder).GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.LastWriteTimeUtc).ToList();
            ulong total = 0;
            foreach (var f in files) total += (ulong)f.Length;

            foreach (var f in files)
            {
                if (f.LastWriteTimeUtc >= deleteBefore && total <= maintananceParam.MaxCacheSize) break;
                try
                {
                    var length = (ulong)f.Length;
                    f.Delete();
                    total -= length;
                }
                catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
                {
                    Debug.Log($"HTTPCache: could not delete {f.Name}: {e.Message}");
                }
            }
        }
    }
}
