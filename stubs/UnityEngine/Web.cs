// Stands in for UnityEngine.WWW: real HTTP(S) through HttpClient off the main thread, file:// from disk.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false }) { Timeout = TimeSpan.FromSeconds(30) };
        static readonly List<WWW> pending = new List<WWW>();

        readonly Task task;
        byte[] data = new byte[0];
        string errorText;
        volatile bool done;
        Texture2D tex;

        public string url { get; private set; }

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData) : this(url, postData, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            lock (pending) pending.Add(this);
            task = Task.Run(() => Fetch(postData, headers));
        }

        async Task Fetch(byte[] postData, Dictionary<string, string> headers)
        {
            try
            {
                if (url.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                {
                    var path = Uri.UnescapeDataString(url.Substring(7));
                    if (path.StartsWith("//")) path = path.Substring(1);
                    if (File.Exists(path)) data = File.ReadAllBytes(path);
                    else errorText = "Couldn't open file " + path;
                    return;
                }
                var req = new HttpRequestMessage(postData != null ? HttpMethod.Post : HttpMethod.Get, url);
                if (postData != null)
                {
                    req.Content = new ByteArrayContent(postData);
                    req.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
                }
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                        {
                            req.Content.Headers.Remove(h.Key);
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        }
                using (var resp = await client.SendAsync(req).ConfigureAwait(false))
                {
                    data = await resp.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if ((int)resp.StatusCode >= 400) errorText = (int)resp.StatusCode + " " + resp.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                errorText = e is TaskCanceledException ? "Request timeout" : "Cannot connect to destination host: " + e.Message;
            }
            finally { done = true; }
        }

        /// <summary>Lets real time pass until the running requests have finished, so the frame after a request sees its answer however long the server takes.</summary>
        internal static void WaitForPending()
        {
            Task[] tasks;
            lock (pending)
            {
                pending.RemoveAll(w => w.done);
                if (pending.Count == 0) return;
                tasks = pending.ConvertAll(w => w.task).ToArray();
            }
            Task.WaitAll(tasks, client.Timeout);
        }

        public bool isDone { get { return done; } }
        public override bool keepWaiting { get { return !done; } }
        /// <summary>
        /// Progress jumps from 0 to 1 when the request finishes, whereas Unity's WWW reports the
        /// fraction downloaded while the request runs.
        /// </summary>
        public float progress { get { return done ? 1f : 0f; } }
        public int bytesDownloaded { get { return done ? data.Length : 0; } }
        public string error { get { return done ? errorText : null; } }
        public byte[] bytes { get { return done ? data : new byte[0]; } }
        public string text
        {
            get
            {
                if (!done) return "";
                int skip = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
                return Encoding.UTF8.GetString(data, skip, data.Length - skip);
            }
        }
        public Texture2D texture
        {
            get
            {
                // The texture is made once and kept, so every read returns the same object,
                // whereas Unity's WWW makes a new Texture2D on each read.
                if (tex == null) { tex = new Texture2D(2, 2); tex.LoadImage(bytes); }
                return tex;
            }
        }
        /// <summary>
        /// Disposing does nothing here and the request keeps running, whereas Unity's WWW aborts
        /// the request on Dispose.
        /// </summary>
        public void Dispose() { }

        public static string EscapeURL(string s) { return s == null ? null : Uri.EscapeDataString(s).Replace("%20", "+"); }
    }
}
