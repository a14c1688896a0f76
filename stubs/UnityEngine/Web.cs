// Stand-in for the Unity engine's WWW, WWWForm and UnityWebRequest (UnityEngine, UnityEngine.Networking): real HTTP to GAME_REMOTE_HOST.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) { fields.Add(new KeyValuePair<string, string>(fieldName, value ?? "")); }
        public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
    }

    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly CancellationTokenSource cancel = new CancellationTokenSource();
        readonly Task task;
        byte[] body;
        string failure;
        public string url { get; private set; }

        public WWW(string url) : this(url, (WWWForm)null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            // The request goes to the host from GAME_REMOTE_HOST, keeping only the path and query,
            // not to the given URL as in Unity.
            HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, RemoteUrl(url));
            if (form != null) request.Content = new FormUrlEncodedContent(form.fields);
            task = Task.Run(async () =>
            {
                try
                {
                    HttpResponseMessage response = await client.SendAsync(request, cancel.Token).ConfigureAwait(false);
                    body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                    if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
                catch (Exception e) { failure = e.Message; }
            });
        }

        internal static string RemoteUrl(string url)
        {
            Uri uri;
            if (!Uri.TryCreate(url, UriKind.Absolute, out uri) || !uri.Scheme.StartsWith("http")) return url;
            string host = Environment.GetEnvironmentVariable("GAME_REMOTE_HOST");
            if (string.IsNullOrEmpty(host)) host = "http://127.0.0.1:8765";
            return host.TrimEnd('/') + uri.PathAndQuery;
        }

        /// <summary>
        /// Blocks for up to ten seconds, where Unity's isDone returns at once.
        /// </summary>
        public bool isDone { get { task.Wait(TimeSpan.FromSeconds(10)); return task.IsCompleted; } }
        public override bool keepWaiting { get { return !isDone; } }
        public string error { get { return isDone ? failure : null; } }
        public byte[] bytes { get { return isDone && body != null ? body : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }
        /// <summary>
        /// A blank 2x2 texture, whatever the body holds.
        /// </summary>
        public Texture2D texture { get { return new Texture2D(2, 2); } }
        public void Dispose() { cancel.Cancel(); }
    }
}

namespace UnityEngine.Networking
{
    public class UnityWebRequest { }
}
