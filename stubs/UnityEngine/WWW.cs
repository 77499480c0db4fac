// Stand-in for the Unity engine: WWW and WWWForm — real HTTP through HttpClient (run in the background; isDone once the
// answer is in, and Engine.Frame waits for it before the next frame), and local reads: a file:// URL or a plain path
// (no scheme) reads that file, or that folder as an asset bundle. An HTTP error status gives error "<code> <reason>"
// with the body still in text/bytes; a failed connection gives an error and no body. Engine.Hosts may point a URL
// elsewhere on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        /// <summary>
        /// Every request times out after 30 seconds and then gets the error "Request timeout";
        /// Unity's WWW sets no timeout of its own.
        /// </summary>
        internal static readonly HttpClient s_http = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

        volatile bool m_done;
        byte[] m_bytes = new byte[0];
        string m_error;
        AssetBundle m_bundle;
        int m_cacheVersion = -1;

        public string url { get; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, WWWForm form) : this(url, form.data, form.headers) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            Start(postData, headers);
        }

        WWW(string url, int version) { this.url = url; m_cacheVersion = version; }

        public override bool keepWaiting => !m_done;
        public bool isDone => m_done;
        /// <summary>
        /// Jumps from 0 to 1 once the answer is in, unlike Unity, whose progress rises through
        /// fractions while a download runs.
        /// </summary>
        public float progress => m_done ? 1f : 0f;
        public string error => m_done ? m_error : null;
        public byte[] bytes => m_done ? m_bytes : new byte[0];
        public string text => m_done ? new UTF8Encoding(false).GetString(m_bytes).TrimStart('\uFEFF') : "";

        public AssetBundle assetBundle
        {
            get
            {
                if (!m_done) return null;
                if (m_bundle == null && m_error == null && m_bytes.Length > 0) m_bundle = AssetBundle.FromZip(Path.GetFileNameWithoutExtension(url), m_bytes);
                return m_bundle;
            }
        }

        /// <summary>
        /// Does nothing in this stub; in Unity, Dispose aborts a download that is still running and
        /// frees its data.
        /// </summary>
        public void Dispose() { }

        // A bundle: a local folder at once, a cached download at once, else downloaded (a zip of the bundle folder) and cached.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            var w = new WWW(url, version);
            var local = LocalPath(url);
            var cached = Caching.PathFor(url, version);
            if (local != null && Directory.Exists(local)) { w.m_bundle = AssetBundle.FromFolder(local); w.m_done = true; }
            else if (local == null && File.Exists(cached)) { w.m_bytes = File.ReadAllBytes(cached); w.CheckBundle(); w.m_done = true; }
            else w.Start(null, null);
            return w;
        }

        void CheckBundle()
        {
            if (m_error != null) return;
            m_bundle = AssetBundle.FromZip(Path.GetFileNameWithoutExtension(url), m_bytes);
            if (m_bundle == null) m_error = "The AssetBundle '" + url + "' can't be loaded because it is not a valid AssetBundle.";
            else if (m_cacheVersion >= 0 && LocalPath(url) == null)
            {
                var cached = Caching.PathFor(url, m_cacheVersion);
                Directory.CreateDirectory(Path.GetDirectoryName(cached));
                File.WriteAllBytes(cached, m_bytes);
            }
        }

        // The local path a URL names: file://… or a URL without a scheme. null for http(s).
        internal static string LocalPath(string url)
        {
            if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) return Uri.UnescapeDataString(url.Substring(7));
            if (url.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) return null;
            return url;
        }

        void Start(byte[] postData, Dictionary<string, string> headers)
        {
            var local = LocalPath(url);
            if (local != null)
            {
                if (File.Exists(local)) m_bytes = File.ReadAllBytes(local);
                else if (Directory.Exists(local) && m_cacheVersion >= 0) m_bundle = AssetBundle.FromFolder(local);
                else m_error = "Couldn't open file " + local;
                if (m_cacheVersion >= 0 && m_bundle == null) CheckBundle();
                m_done = true;
                return;
            }
            var target = Engine.Route(url);
            var task = Task.Run(async () =>
            {
                try
                {
                    var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, target);
                    if (postData != null)
                    {
                        request.Content = new ByteArrayContent(postData);
                        if (headers == null || !headers.Keys.Any(k => k.Equals("Content-Type", StringComparison.OrdinalIgnoreCase)))
                            request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                    }
                    if (headers != null)
                        foreach (var h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value) && request.Content != null)
                            {
                                request.Content.Headers.Remove(h.Key);
                                request.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                            }
                    using (var response = await s_http.SendAsync(request).ConfigureAwait(false))
                    {
                        m_bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        if (!response.IsSuccessStatusCode) m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    }
                }
                catch (Exception e) { m_error = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host: " + e.Message; }
                if (m_cacheVersion >= 0) CheckBundle();
                m_done = true;
            });
            Engine.TrackRequest(task);
        }

        public static string EscapeURL(string s) => WebUtility.UrlEncode(s);
        public static string UnEscapeURL(string s) => WebUtility.UrlDecode(s);
    }

    public class WWWForm
    {
        readonly List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => m_fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public byte[] data => Encoding.UTF8.GetBytes(string.Join("&", m_fields.Select(f => WWW.EscapeURL(f.Key) + "=" + WWW.EscapeURL(f.Value ?? ""))));
        public Dictionary<string, string> headers => new Dictionary<string, string> { { "Content-Type", "application/x-www-form-urlencoded" } };
    }
}
