// Stand-in for the Unity engine: UnityWebRequest and its async operation. Requests are real: HTTP
// on a worker thread (the frames and coroutines go on meanwhile) and file:// URLs (or rooted local
// paths) read from disk. Every web request goes to this machine: the environment variable
// UNITY_WEB_BASE (e.g. http://127.0.0.1:8080/) takes relative URLs, and absolute http(s) URLs keep
// their path and query but take its scheme, host and port. Without it a web request fails at once
// with ConnectionError "Cannot resolve destination host".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine.Networking
{
    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        readonly UnityWebRequest request;
        internal UnityWebRequestAsyncOperation(UnityWebRequest request) { this.request = request; }
        public override bool isDone => request.isDone;
    }

    public class UnityWebRequest : IDisposable
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        internal const string BaseVariable = "UNITY_WEB_BASE";
        // Requests on the network now: while there are any, a frame lasts its real time.
        internal static int inFlight;
        /// <summary>
        /// Unity's redirectLimit defaults to 32 and can be changed. Here the limit is fixed at
        /// eight hops: hops 0 to 7 follow a Location header, and a ninth 3xx answer is kept as the
        /// final response, which ends with Success because its code is below 400.
        /// </summary>
        const int MaxRedirects = 8;
        readonly List<KeyValuePair<string, string>> headers = new List<KeyValuePair<string, string>>();
        string verb = "GET";
        volatile bool done;
        volatile float progress;
        volatile HttpWebRequest active;
        bool sent, disposed;

        public UnityWebRequest(string url) { this.url = url; }
        public UnityWebRequest(string url, string method) : this(url) { this.method = method; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest(uri) { downloadHandler = new DownloadHandlerBuffer() };
        // The form string goes URL-encoded as the body; callers may replace the upload handler.
        public static UnityWebRequest PostWwwForm(string uri, string form) => new UnityWebRequest(uri, "POST")
        {
            downloadHandler = new DownloadHandlerBuffer(),
            uploadHandler = string.IsNullOrEmpty(form) ? null
                : new UploadHandlerRaw(Encoding.UTF8.GetBytes(Uri.EscapeDataString(form))) { contentType = "application/x-www-form-urlencoded" },
        };

        public string url { get; }
        public string method { get => verb; set => verb = string.IsNullOrEmpty(value) ? "GET" : value.ToUpperInvariant(); }
        public DownloadHandler downloadHandler { get; set; }
        public UploadHandler uploadHandler { get; set; }
        public Result result { get; private set; } = Result.InProgress;
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isDone => done;
        public float downloadProgress => done ? 1f : progress;

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a request header with a null or empty name");
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            headers.RemoveAll(h => string.Equals(h.Key, name, StringComparison.OrdinalIgnoreCase));
            headers.Add(new KeyValuePair<string, string>(name, value));
        }

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            if (disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (sent) throw new InvalidOperationException("UnityWebRequest has already been sent; its request cannot be sent again");
            sent = true;
            var op = new UnityWebRequestAsyncOperation(this);
            Uri target = Resolve(url, out string failure);
            if (target == null) Finish(Result.ConnectionError, failure);
            // Its own thread: a blocking send on the pool starves the pool under Mono.
            else
            {
                Interlocked.Increment(ref inFlight);
                new Thread(() => { try { Run(target); } finally { Interlocked.Decrement(ref inFlight); } }) { IsBackground = true, Name = "UnityWebRequest" }.Start();
            }
            return op;
        }

        // In flight, disposing aborts the transfer.
        public void Dispose()
        {
            // In Unity, disposeDownloadHandlerOnDispose and disposeUploadHandlerOnDispose default
            // to true, so Dispose also disposes both handlers. This Dispose leaves both handlers
            // alone; it only marks the request and aborts a connection that is still live.
            disposed = true;
            try { active?.Abort(); } catch (Exception) { }
        }

        // Where a URL goes: a local file, or the web base. Null (with the engine's error text) when
        // it can go nowhere.
        internal static Uri Resolve(string url, out string failure)
        {
            failure = "Cannot resolve destination host";
            if (string.IsNullOrEmpty(url)) { failure = "Invalid URL"; return null; }
            bool hostRelative = url.StartsWith("//") || url.StartsWith(@"\\");
            Uri abs = null;
            if (!hostRelative && Uri.TryCreate(url, UriKind.Absolute, out abs) && abs.IsFile)
            {
                if (!abs.IsUnc) return abs;
                failure = "Cannot connect to destination host";
                return null;
            }
            if (!hostRelative && !url.Contains("://") && (url.StartsWith("/") || (url.Length > 2 && url[1] == ':'))) return new Uri(Path.GetFullPath(url));
            bool web = abs != null && (abs.Scheme == Uri.UriSchemeHttp || abs.Scheme == Uri.UriSchemeHttps);
            if (abs != null && !web) { failure = "Unsupported Protocol"; return null; }
            string baseText = Environment.GetEnvironmentVariable(BaseVariable);
            if (string.IsNullOrWhiteSpace(baseText) || !Uri.TryCreate(baseText.EndsWith("/") ? baseText : baseText + "/", UriKind.Absolute, out Uri root)
                || (root.Scheme != Uri.UriSchemeHttp && root.Scheme != Uri.UriSchemeHttps)) return null;
            Uri target = web ? abs : Uri.TryCreate(root, url, out Uri rel) ? rel : null;
            if (target == null) { failure = "Invalid URL"; return null; }
            return new Uri(root.GetLeftPart(UriPartial.Authority) + target.PathAndQuery);
        }

        void Run(Uri target)
        {
            try
            {
                if (target.IsFile) { ReadFile(target.LocalPath); return; }
                for (int hop = 0; ; hop++)
                {
                    HttpWebRequest hw = (HttpWebRequest)WebRequest.Create(target);
                    hw.Proxy = null;
                    hw.AllowAutoRedirect = false;
                    hw.Method = verb;
                    foreach (var h in headers) SetHeader(hw, h.Key, h.Value);
                    byte[] body = uploadHandler?.data;
                    if (body != null && verb != "GET" && verb != "HEAD")
                    {
                        if (string.IsNullOrEmpty(hw.ContentType)) hw.ContentType = uploadHandler.contentType ?? "application/octet-stream";
                        hw.ContentLength = body.Length;
                        using (Stream s = hw.GetRequestStream()) s.Write(body, 0, body.Length);
                    }
                    active = hw;
                    if (disposed) hw.Abort();
                    HttpWebResponse resp;
                    try { resp = (HttpWebResponse)hw.GetResponse(); }
                    catch (WebException e) when (e.Response is HttpWebResponse r) { resp = r; }
                    using (resp)
                    {
                        int code = (int)resp.StatusCode;
                        string location = resp.Headers["Location"];
                        if (code >= 300 && code < 400 && location != null && hop < MaxRedirects)
                        {
                            Uri next = Resolve(new Uri(target, location).ToString(), out string failure);
                            if (next == null || next.IsFile) { responseCode = code; Finish(Result.ConnectionError, failure); return; }
                            if (code == 303) verb = "GET";
                            target = next;
                            continue;
                        }
                        responseCode = code;
                        if (!Receive(resp.GetResponseStream(), resp.ContentLength)) return;
                        if (code >= 400) Finish(Result.ProtocolError, "HTTP/1.1 " + code + " " + resp.StatusDescription);
                        else Finish(Result.Success, null);
                        return;
                    }
                }
            }
            catch (WebException e) { Abort(Message(e)); }
            catch (Exception e) { Abort(e.Message); }
        }

        static string Message(WebException e)
        {
            switch (e.Status)
            {
                case WebExceptionStatus.NameResolutionFailure: return "Cannot resolve destination host";
                case WebExceptionStatus.Timeout: return "Request timeout";
                case WebExceptionStatus.RequestCanceled: return "Request aborted";
                case WebExceptionStatus.TrustFailure: case WebExceptionStatus.SecureChannelFailure: return "Unable to complete SSL connection";
                default: return "Cannot connect to destination host";
            }
        }

        static void SetHeader(HttpWebRequest hw, string name, string value)
        {
            switch (name.ToLowerInvariant())
            {
                case "content-type": hw.ContentType = value; break;
                case "accept": hw.Accept = value; break;
                case "user-agent": hw.UserAgent = value; break;
                case "referer": hw.Referer = value; break;
                case "content-length": case "host": case "connection": break;
                default: hw.Headers[name] = value; break;
            }
        }

        void ReadFile(string path)
        {
            if (!File.Exists(path)) { Finish(Result.ConnectionError, "Cannot connect to destination host"); return; }
            using (FileStream s = File.OpenRead(path))
                if (Receive(s, s.Length)) Finish(Result.Success, null);
        }

        // Streams the body into the download handler. A failing read throws (a connection error);
        // a handler that cannot take the data ends the request with DataProcessingError.
        bool Receive(Stream body, long length)
        {
            DownloadHandler handler = downloadHandler;
            byte[] buffer = new byte[81920];
            long got = 0;
            if (handler != null && !Feed(handler.Begin)) return false;
            for (int n; (n = body.Read(buffer, 0, buffer.Length)) > 0;)
            {
                if (handler != null && !Feed(() => handler.Write(buffer, n))) return false;
                got += n;
                if (length > 0) progress = Math.Min(1f, (float)got / length);
            }
            if (length > 0 && got < length) throw new IOException("Transfer closed with outstanding read data remaining");
            return handler == null || Feed(() => handler.End(true));
        }

        bool Feed(Action step)
        {
            try { step(); return true; }
            catch (Exception e)
            {
                try { downloadHandler.End(false); } catch (Exception) { }
                Finish(Result.DataProcessingError, e.Message);
                return false;
            }
        }

        void Abort(string message)
        {
            try { downloadHandler?.End(false); } catch (Exception) { }
            Finish(Result.ConnectionError, message);
        }

        // The worker sets the fields first and flips done last.
        void Finish(Result r, string message)
        {
            active = null;
            result = r;
            error = message;
            done = true;
        }
    }
}
