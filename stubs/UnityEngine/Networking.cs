// Stand-in for UnityEngine.WWWForm and UnityEngine.Networking's UnityWebRequest with the OLD API
// names the game uses (Send, isError, chunkedTransfer) and DownloadHandler. It does real HTTP with
// HttpClient on a background task, which Send's AsyncOperation polls. Only hosts on this machine are
// ever contacted: the setting UNITY_WEB_HOSTS (environment variable, entries "host=127.0.0.1:8765"
// separated by commas or semicolons) maps a host the code names to a loopback one, over http. A
// request to a host not mapped fails at once with isError and "Cannot resolve destination host".
// As in that old Unity, isError means a transport failure; an HTTP error status only sets responseCode.
// While a request is out, each frame's poll waits up to that frame's length of real time for it.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields, sent URL-encoded (application/x-www-form-urlencoded, UTF-8).</summary>
    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }

        public Dictionary<string, string> headers
        {
            get { return new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } }; }
        }

        public byte[] data
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                foreach (KeyValuePair<string, string> f in m_Fields)
                {
                    if (sb.Length > 0) sb.Append('&');
                    sb.Append(WebUtility.UrlEncode(f.Key)).Append('=').Append(WebUtility.UrlEncode(f.Value));
                }
                return Encoding.UTF8.GetBytes(sb.ToString());
            }
        }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;
        public byte[] data { get { return m_Data; } }
        /// <summary>The body as UTF-8 text ("" before anything arrived).</summary>
        public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }
        public bool isDone { get; internal set; }
    }

    public sealed class DownloadHandlerBuffer : DownloadHandler { }

    public class UnityWebRequest : IDisposable
    {
        public const string kHttpVerbGET = "GET";
        public const string kHttpVerbHEAD = "HEAD";
        public const string kHttpVerbPOST = "POST";

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler
        {
            UseProxy = false,               // nothing goes through a proxy: only this machine is contacted
            AllowAutoRedirect = false,      // redirects are followed here, each through the host map
            UseCookies = false,
        });
        static readonly HashSet<string> s_Warned = new HashSet<string>();

        readonly Dictionary<string, string> m_RequestHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        byte[] m_Body;
        string m_ContentType;
        Task<Result> m_Task;
        CancellationTokenSource m_Cancel;
        bool m_Sent, m_Disposed;

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        /// <summary>Unity's default is true; the body is then sent with chunked transfer encoding.</summary>
        public bool chunkedTransfer { get; set; } = true;
        public bool isDone { get; private set; }
        /// <summary>A transport failure (no host, no connection, timeout); not an HTTP error status.</summary>
        public bool isError { get; private set; }
        public string error { get; private set; }
        /// <summary>The HTTP status, 0 while none has arrived.</summary>
        public long responseCode { get; private set; }

        public UnityWebRequest() { method = kHttpVerbGET; }
        public UnityWebRequest(string url) : this() { this.url = url; }
        public UnityWebRequest(string url, string method) { this.url = url; this.method = method; }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri, kHttpVerbGET) { downloadHandler = new DownloadHandlerBuffer() };
        }

        /// <summary>Headers only: no download handler, as in Unity.</summary>
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, kHttpVerbHEAD); }

        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, kHttpVerbPOST) { downloadHandler = new DownloadHandlerBuffer() };
            r.m_Body = formData.data;
            r.m_ContentType = formData.headers["Content-Type"];
            return r;
        }

        public void SetRequestHeader(string name, string value)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("Cannot set a Request Header with a null or empty name");
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent; cannot modify headers");
            m_RequestHeaders[name] = value ?? "";
        }

        /// <summary>Case-insensitive; null when the response had no such header.</summary>
        public string GetResponseHeader(string name) { return m_ResponseHeaders.TryGetValue(name, out string v) ? v : null; }

        /// <summary>Starts the request; the operation is done when the answer (or the failure) is in.</summary>
        public AsyncOperation Send()
        {
            if (m_Disposed) throw new ObjectDisposedException(nameof(UnityWebRequest));
            if (m_Sent) throw new InvalidOperationException("UnityWebRequest has already been sent and its request cannot be sent again");
            m_Sent = true;
            AsyncOperation op = new AsyncOperation();
            if (!Uri.TryCreate(url, UriKind.Absolute, out Uri uri) || (uri.Scheme != "http" && uri.Scheme != "https"))
            {
                finish(Result.failed("Malformed URL"));
                op.m_Done = true;
                return op;
            }
            if (mapHost(uri) == null)
            {
                finish(Result.failed("Cannot resolve destination host"));
                op.m_Done = true;
                return op;
            }
            m_Cancel = new CancellationTokenSource();
            string verb = method ?? kHttpVerbGET;
            Dictionary<string, string> headers = new Dictionary<string, string>(m_RequestHeaders, StringComparer.OrdinalIgnoreCase);
            byte[] body = m_Body;
            string contentType = m_ContentType;
            bool chunked = chunkedTransfer;
            CancellationToken token = m_Cancel.Token;
            m_Task = Task.Run(() => run(verb, uri, headers, body, contentType, chunked, token));
            op.m_Poll = () =>
            {
                if (!m_Task.IsCompleted)
                {
                    // Game time keeps to real time while waiting: a poll (once a frame) waits up to
                    // that frame's length for the answer, so frames stepped faster than real time
                    // (a test's Engine.Run) do not outrun the network.
                    int ms = (int)(Math.Min(Time.s_UnscaledDelta, 0.1f) * 1000f);
                    if (ms > 0) ((IAsyncResult)m_Task).AsyncWaitHandle.WaitOne(ms);
                    if (!m_Task.IsCompleted) return false;
                }
                finish(m_Task.Result);
                return true;
            };
            return op;
        }

        public void Dispose()
        {
            if (m_Disposed) return;
            m_Disposed = true;
            if (m_Cancel != null && m_Task != null && !m_Task.IsCompleted) m_Cancel.Cancel();
        }

        void finish(Result r)
        {
            if (isDone) return;
            isDone = true;
            isError = r.error != null;
            error = r.error;
            responseCode = r.code;
            m_ResponseHeaders = r.headers ?? new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            if (downloadHandler != null)
            {
                downloadHandler.m_Data = r.body;
                downloadHandler.isDone = true;
            }
        }

        sealed class Result
        {
            public long code;
            public byte[] body;
            public Dictionary<string, string> headers;
            public string error;
            public static Result failed(string error) { return new Result { error = error }; }
        }

        #region host map

        /// <summary>The entries of UNITY_WEB_HOSTS: a host (or host:port) the code names, and where on this machine.</summary>
        static List<KeyValuePair<string, string>> hostMap()
        {
            List<KeyValuePair<string, string>> map = new List<KeyValuePair<string, string>>();
            string setting = Environment.GetEnvironmentVariable("UNITY_WEB_HOSTS");
            if (string.IsNullOrEmpty(setting)) return map;
            foreach (string entry in setting.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int eq = entry.IndexOf('=');
                if (eq <= 0) continue;
                string from = entry.Substring(0, eq).Trim().ToLowerInvariant();
                string to = entry.Substring(eq + 1).Trim();
                if (to.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) to = to.Substring(7);
                to = to.TrimEnd('/');
                if (from.Length > 0 && to.Length > 0) map.Add(new KeyValuePair<string, string>(from, to));
            }
            return map;
        }

        static bool isLoopback(string host)
        {
            if (string.Equals(host, "localhost", StringComparison.OrdinalIgnoreCase)) return true;
            return IPAddress.TryParse(host.Trim('[', ']'), out IPAddress ip) && IPAddress.IsLoopback(ip);
        }

        /// <summary>
        /// Where the request really goes (http, on this machine), or null when the host is not
        /// mapped. A mapping's own target (as a server's absolute redirect names it) is allowed too.
        /// </summary>
        static Uri mapHost(Uri uri)
        {
            string host = uri.Host.ToLowerInvariant();
            string authority = uri.Authority.ToLowerInvariant();
            foreach (KeyValuePair<string, string> e in hostMap())
            {
                string target;
                if (e.Key == authority || e.Key == host) target = e.Value;
                else if (string.Equals(e.Value, authority, StringComparison.OrdinalIgnoreCase) && uri.Scheme == "http") target = e.Value;
                else continue;
                if (!Uri.TryCreate("http://" + target + "/", UriKind.Absolute, out Uri t) || !isLoopback(t.Host))
                {
                    lock (s_Warned)
                    {
                        if (s_Warned.Add(e.Key + "=" + e.Value))
                            Debug.LogWarning("UNITY_WEB_HOSTS: '" + e.Key + "=" + e.Value + "' ignored: only a host on this machine (loopback) can be a target");
                    }
                    return null;
                }
                UriBuilder b = new UriBuilder(uri) { Scheme = "http", Host = t.Host, Port = t.Port };
                return b.Uri;
            }
            return null;
        }

        #endregion

        #region transport

        static async Task<Result> run(string verb, Uri uri, Dictionary<string, string> headers, byte[] body,
            string contentType, bool chunked, CancellationToken token)
        {
            try
            {
                for (int redirects = 0; ; redirects++)
                {
                    Uri target = mapHost(uri);
                    if (target == null) return Result.failed("Cannot resolve destination host");
                    using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(verb), target))
                    {
                        if (body != null)
                        {
                            req.Content = new ByteArrayContent(body);
                            if (contentType != null) req.Content.Headers.TryAddWithoutValidation("Content-Type", contentType);
                            if (chunked) req.Headers.TransferEncodingChunked = true;
                        }
                        foreach (KeyValuePair<string, string> h in headers)
                        {
                            if (req.Content != null && h.Key.StartsWith("Content-", StringComparison.OrdinalIgnoreCase))
                            {
                                req.Content.Headers.Remove(h.Key);
                                req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                            else req.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                        using (HttpResponseMessage resp = await s_Client.SendAsync(req, HttpCompletionOption.ResponseContentRead, token))
                        {
                            int code = (int)resp.StatusCode;
                            bool redirect = code == 301 || code == 302 || code == 303 || code == 307 || code == 308;
                            if (redirect && resp.Headers.Location != null && redirects < 32)
                            {
                                uri = new Uri(uri, resp.Headers.Location);
                                if (code == 303 || ((code == 301 || code == 302) && verb == "POST"))
                                {
                                    if (verb != "HEAD") verb = "GET";
                                    body = null;
                                }
                                continue;
                            }
                            Dictionary<string, string> got = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Headers) got[h.Key] = string.Join(", ", h.Value);
                            foreach (KeyValuePair<string, IEnumerable<string>> h in resp.Content.Headers) got[h.Key] = string.Join(", ", h.Value);
                            byte[] data = await resp.Content.ReadAsByteArrayAsync(token);
                            return new Result { code = code, body = data, headers = got };
                        }
                    }
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested) { return Result.failed("Request aborted"); }
            catch (OperationCanceledException) { return Result.failed("Request timeout"); }
            catch (HttpRequestException e) { return Result.failed(describe(e)); }
            catch (Exception e) { return Result.failed(e.Message); }
        }

        static string describe(HttpRequestException e)
        {
            for (Exception inner = e.InnerException; inner != null; inner = inner.InnerException)
            {
                if (inner is SocketException se)
                {
                    return se.SocketErrorCode == SocketError.HostNotFound || se.SocketErrorCode == SocketError.NoData
                        ? "Cannot resolve destination host" : "Cannot connect to destination host";
                }
            }
            return e.Message;
        }

        #endregion
    }
}
