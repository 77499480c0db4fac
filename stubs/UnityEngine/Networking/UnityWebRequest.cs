// Stand-in for the Unity engine: UnityEngine.Networking.UnityWebRequest — a GET through the same HTTP as WWW.
// isError means the request failed to connect (an HTTP error status is only in responseCode), as in Unity 2017.
using System;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        internal byte[] m_data = new byte[0];
        public byte[] data => m_data;
        public string text => System.Text.Encoding.UTF8.GetString(m_data);
    }

    public class UnityWebRequest : IDisposable
    {
        public string url { get; set; }
        public DownloadHandler downloadHandler { get; set; } = new DownloadHandler();
        public long responseCode { get; private set; }
        public string error { get; private set; }
        public bool isError { get; private set; }
        public bool isDone { get; private set; }

        public static UnityWebRequest Get(string uri) => new UnityWebRequest { url = uri };

        public AsyncOperation Send()
        {
            var op = new AsyncOperation();
            var task = Task.Run(async () =>
            {
                try
                {
                    using (var response = await WWW.s_http.GetAsync(url).ConfigureAwait(false))
                    {
                        responseCode = (long)response.StatusCode;
                        downloadHandler.m_data = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    }
                }
                catch (Exception e) { isError = true; error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host"; }
                isDone = true;
                op.m_done = true;
            });
            Engine.TrackRequest(task);
            return op;
        }

        /// <summary>
        /// Does nothing in this stub, unlike Unity, where Dispose frees the request's native
        /// resources.
        /// </summary>
        public void Dispose() { }
    }
}
