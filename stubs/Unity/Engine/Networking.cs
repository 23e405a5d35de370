// Stand-in for the Unity engine (UnityEngine.Networking): web requests over real HTTP (System.Net.Http) and file:// reads, on a background task.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Unlike Unity's class, this one has no Dispose and no timeout setting, and GET is the only
    /// request it can make.
    /// </summary>
    public class UnityWebRequest
    {
        /// <summary>
        /// Lacks Unity's DataProcessingError value.
        /// </summary>
        public enum Result
        {
            InProgress,
            Success,
            ConnectionError,
            ProtocolError,
        }

        /// <summary>
        /// Every request here fails after ten seconds, while Unity's default timeout of 0 waits
        /// without limit; such a failure shows up as a ConnectionError carrying the client's
        /// message.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
        private static readonly List<Task> Pending = new List<Task>();
        private volatile bool done;
        private long received;
        private long total;

        private UnityWebRequest(string url)
        {
            this.url = url;
        }

        public static UnityWebRequest Get(string uri)
        {
            return new UnityWebRequest(uri);
        }

        public string url { get; }

        public Result result { get; private set; } = Result.InProgress;

        public string error { get; private set; }

        public long responseCode { get; private set; }

        public DownloadHandler downloadHandler { get; } = new DownloadHandler();

        public bool isDone => done;

        public float downloadProgress => done ? 1f : total > 0 ? (float)received / total : 0f;

        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            lock (Pending)
            {
                Pending.Add(Task.Run(Fetch));
            }
            return new UnityWebRequestAsyncOperation(this);
        }

        /// <summary>
        /// Frames take no real time here, so each frame first lets the requests sent before it
        /// finish: a request takes one frame of simulated time (at most the client's timeout).
        /// </summary>
        internal static void FinishPending()
        {
            Task[] tasks;
            lock (Pending)
            {
                tasks = Pending.ToArray();
                Pending.Clear();
            }
            Task.WaitAll(tasks);
        }

        private async Task Fetch()
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    downloadHandler.data = await File.ReadAllBytesAsync(Uri.UnescapeDataString(url.Substring(7)));
                    responseCode = 200;
                    result = Result.Success;
                }
                else
                {
                    using HttpResponseMessage response = await Http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead);
                    responseCode = (long)response.StatusCode;
                    total = response.Content.Headers.ContentLength ?? 0;
                    using Stream stream = await response.Content.ReadAsStreamAsync();
                    MemoryStream buffer = new MemoryStream();
                    byte[] chunk = new byte[81920];
                    int n;
                    while ((n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
                    {
                        buffer.Write(chunk, 0, n);
                        received += n;
                    }
                    downloadHandler.data = buffer.ToArray();
                    if (responseCode >= 400)
                    {
                        error = $"HTTP/1.1 {responseCode} {response.ReasonPhrase}";
                        result = Result.ProtocolError;
                    }
                    else
                    {
                        result = Result.Success;
                    }
                }
            }
            catch (Exception e)
            {
                error = e.Message;
                result = Result.ConnectionError;
            }
            done = true;
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        internal UnityWebRequestAsyncOperation(UnityWebRequest request)
        {
            webRequest = request;
        }

        public UnityWebRequest webRequest { get; }

        public override bool isDone => webRequest.isDone;
    }

    public class DownloadHandler
    {
        internal DownloadHandler()
        {
        }

        public byte[] data { get; internal set; }

        public string text => data == null ? null : Encoding.UTF8.GetString(data);
    }
}
