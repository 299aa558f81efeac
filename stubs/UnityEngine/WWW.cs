// Stand-in for the engine's WWW: an HTTP GET over .NET's HttpClient on a background task, completed on the frame loop (a coroutine yielding it waits).
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        private static readonly HttpClient client = new HttpClient();
        private static readonly List<WWW> pending = new List<WWW>();

        private readonly Task<(byte[] body, string error)> task;
        private byte[] data = Array.Empty<byte>();
        private string errorText;
        private Texture2D textureValue;

        public WWW(string url)
        {
            this.url = url;
            task = Task.Run(() => Fetch(url));
            pending.Add(this);
        }

        private static async Task<(byte[], string)> Fetch(string url)
        {
            try
            {
                using var response = await client.GetAsync(url).ConfigureAwait(false);
                var body = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                return (body, response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase);
            }
            catch (Exception e) when (e is HttpRequestException || e is InvalidOperationException || e is ArgumentException || e is TaskCanceledException || e is UriFormatException)
            {
                return (Array.Empty<byte>(), e.Message);
            }
        }

        public string url { get; }

        public bool isDone { get; private set; }

        /// <summary>
        /// Jumps from 0 to 1 on completion, whereas the engine's WWW reports partial download
        /// progress.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        public override bool keepWaiting => !isDone;

        public string error => errorText;

        public byte[] bytes => data;

        public string text => Encoding.UTF8.GetString(data);

        /// <summary>The downloaded image as a blank placeholder texture (no image decoding here).</summary>
        public Texture2D texture => textureValue ??= new Texture2D(2, 2) { name = url };

        /// <summary>
        /// Does nothing in this stub, whereas the engine's Dispose aborts a download still running.
        /// </summary>
        public void Dispose() { }

        internal static void PollAll()
        {
            foreach (var w in pending.ToArray())
            {
                if (!w.task.IsCompleted) continue;
                (w.data, w.errorText) = w.task.Result;
                w.isDone = true;
                pending.Remove(w);
            }
        }

        internal static void Clear() => pending.Clear();
    }
}
