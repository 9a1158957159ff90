// Stand-in for UnityEngine.WWWForm and UnityEngine.Networking's UnityWebRequest with the OLD API
// names the game uses (Send, isError, chunkedTransfer) and DownloadHandler. It does real HTTP with
// HttpClient on a background task, which Send's AsyncOperation polls. The setting UNITY_WEB_HOSTS
// ("api.studio.example=127.0.0.1:8765", several separated by commas) maps a host the code names to
// one on this machine, over http; a host not mapped is never contacted: the request fails at once.
// As in that old Unity, isError means a transport failure; an HTTP error status only sets responseCode.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    /// <summary>Form fields, sent URL-encoded.</summary>
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> m_Fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { m_Fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
    }
}

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_Data;
        public string text { get { return m_Data == null ? "" : Encoding.UTF8.GetString(m_Data); } }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { UseProxy = false, AllowAutoRedirect = false });

        readonly HttpRequestMessage m_Request;
        HttpResponseMessage m_Response;
        Task m_Task;

        public DownloadHandler downloadHandler { get; set; }
        public bool chunkedTransfer { get; set; } = true;
        public bool isError { get; private set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }

        UnityWebRequest(string url, HttpMethod method, DownloadHandler handler)
        {
            m_Request = new HttpRequestMessage(method, url);
            downloadHandler = handler;
        }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, HttpMethod.Get, new DownloadHandler()); }
        /// <summary>Headers only: no download handler, as in Unity.</summary>
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, HttpMethod.Head, null); }
        public static UnityWebRequest Post(string uri, WWWForm formData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, HttpMethod.Post, new DownloadHandler());
            r.m_Request.Content = new FormUrlEncodedContent(formData.m_Fields);
            return r;
        }

        public void SetRequestHeader(string name, string value) { m_Request.Headers.TryAddWithoutValidation(name, value); }

        /// <summary>Case-insensitive; null when the response had no such header.</summary>
        public string GetResponseHeader(string name)
        {
            if (m_Response == null) return null;
            if (m_Response.Headers.TryGetValues(name, out IEnumerable<string> v) || m_Response.Content.Headers.TryGetValues(name, out v)) return string.Join(", ", v);
            return null;
        }

        /// <summary>Starts the request; the operation is done when the answer (or the failure) is in.</summary>
        public AsyncOperation Send()
        {
            AsyncOperation op = new AsyncOperation();
            string target = mapHost(m_Request.RequestUri.Authority);
            if (target == null)
            {
                isError = true;
                error = "Cannot resolve destination host";
                op.m_Done = true;
                return op;
            }
            m_Request.RequestUri = new UriBuilder(m_Request.RequestUri) { Scheme = "http", Host = target.Split(':')[0], Port = int.Parse(target.Split(':')[1]) }.Uri;
            if (m_Request.Content != null) m_Request.Headers.TransferEncodingChunked = chunkedTransfer;
            m_Task = run();
            op.m_Poll = () =>
            {
                // A frame stepped faster than real time (a test) waits up to its own length for the answer.
                if (!m_Task.IsCompleted) m_Task.Wait((int)(Math.Min(Time.s_UnscaledDelta, 0.1f) * 1000f));
                return m_Task.IsCompleted;
            };
            return op;
        }

        async Task run()
        {
            try
            {
                m_Response = await s_Client.SendAsync(m_Request);
                responseCode = (long)m_Response.StatusCode;
                if (downloadHandler != null) downloadHandler.m_Data = await m_Response.Content.ReadAsByteArrayAsync();
            }
            catch (HttpRequestException)
            {
                isError = true;
                error = "Cannot connect to destination host";
            }
        }

        /// <summary>The "host:port" on this machine that UNITY_WEB_HOSTS gives for the authority, or null.</summary>
        static string mapHost(string authority)
        {
            string setting = Environment.GetEnvironmentVariable("UNITY_WEB_HOSTS") ?? "";
            foreach (string entry in setting.Split(new[] { ',', ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pair = entry.Split('=');
                if (pair.Length != 2) continue;
                string from = pair[0].Trim();
                if (string.Equals(from, authority, StringComparison.OrdinalIgnoreCase) || string.Equals(from, authority.Split(':')[0], StringComparison.OrdinalIgnoreCase))
                {
                    string to = pair[1].Trim();
                    return to.Contains(":") ? to : to + ":80";
                }
            }
            return null;
        }

        public void Dispose()
        {
            m_Request.Dispose();
            m_Response?.Dispose();
        }
    }
}
