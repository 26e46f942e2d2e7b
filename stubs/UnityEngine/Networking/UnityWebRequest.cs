// Stand-in for UnityEngine.Networking.UnityWebRequest: GET and POST through HttpClient, plain file reads for
// local paths; the request finishes on a frame after its answer has arrived.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_data;
        public byte[] data { get { return m_data; } }
        public string text { get { return m_data == null ? null : Encoding.UTF8.GetString(m_data); } }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
        internal void Finish() { Complete(); }
    }

    public class UnityWebRequest : IDisposable
    {
        static readonly HttpClient s_client = new HttpClient(new SocketsHttpHandler { UseProxy = false }) { Timeout = Timeout.InfiniteTimeSpan };
        byte[] m_body;
        string m_contentType;
        UnityWebRequestAsyncOperation m_op;

        public UnityWebRequest(string url, string method)
        {
            this.url = url;
            this.method = method;
            downloadHandler = new DownloadHandler();
        }

        public string url { get; set; }
        public string method { get; set; }
        public int timeout { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; private set; }
        public long responseCode { get; private set; }
        public bool isNetworkError { get; private set; }
        public bool isHttpError { get { return responseCode >= 400; } }
        public bool isDone { get { return m_op != null && m_op.isDone; } }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET"); }

        /// <summary>A POST whose body is the given string, form-encoded as Unity sends it.</summary>
        public static UnityWebRequest Post(string uri, string postData)
        {
            UnityWebRequest r = new UnityWebRequest(uri, "POST");
            r.m_body = Encoding.UTF8.GetBytes(Uri.EscapeDataString(postData ?? ""));
            r.m_contentType = "application/x-www-form-urlencoded";
            return r;
        }


        /// <summary>
        /// Nothing stops a second send: each call starts another fetch with a new operation. Unity
        /// throws InvalidOperationException when a request that was already sent is sent again.
        /// </summary>
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            m_op = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Fetch).ContinueWith(_ => Engine.NextFrame(m_op.Finish));
            return m_op;
        }

        static bool IsLocal(string url, out string path)
        {
            path = url;
            if (url.StartsWith("file://")) { path = new Uri(url).LocalPath; return true; }
            return !url.Contains("://");
        }

        async Task Fetch()
        {
            string path;
            if (IsLocal(url, out path))
            {
                if (File.Exists(path)) { downloadHandler.m_data = File.ReadAllBytes(path); responseCode = 200; }
                else { error = "Cannot connect to destination host"; isNetworkError = true; }
                return;
            }
            using (CancellationTokenSource cts = new CancellationTokenSource(timeout > 0 ? TimeSpan.FromSeconds(timeout) : Timeout.InfiniteTimeSpan))
            using (HttpRequestMessage req = new HttpRequestMessage(new HttpMethod(method), url))
            {
                if (m_body != null)
                {
                    req.Content = new ByteArrayContent(m_body);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", m_contentType);
                }
                try
                {
                    using (HttpResponseMessage rsp = await s_client.SendAsync(req, cts.Token))
                    {
                        responseCode = (long)rsp.StatusCode;
                        downloadHandler.m_data = await rsp.Content.ReadAsByteArrayAsync(cts.Token);
                        if (responseCode >= 400) error = "HTTP/1.1 " + responseCode + " " + rsp.ReasonPhrase;
                    }
                }
                catch (OperationCanceledException) { error = "Request timeout"; isNetworkError = true; }
                catch (HttpRequestException e) { error = e.Message; isNetworkError = true; }
            }
        }

        /// <summary>
        /// Frees nothing, unlike Unity's Dispose, which releases the native request and its
        /// handlers.
        /// </summary>
        public void Dispose() { }
    }
}
