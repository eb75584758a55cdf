// Stand-in for the Unity engine: what coroutines wait for (WaitForSeconds, AsyncOperation, WWW).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation
    {
        internal AsyncOperation() { }
        public bool isDone { get; internal set; }
    }

    /// <summary>A download from this machine (file:// or http://), made at once: isDone is already true,
    /// and a coroutine yielding it goes on at the next frame.</summary>
    public class WWW
    {
        static readonly HttpClient http = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        public WWW(string url)
        {
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) bytes = File.ReadAllBytes(uri.LocalPath);
                else if (uri.Scheme == "http" || uri.Scheme == "https")
                {
                    using HttpResponseMessage r = http.Send(new HttpRequestMessage(HttpMethod.Get, uri));
                    if (r.IsSuccessStatusCode)
                    {
                        var ms = new MemoryStream();
                        r.Content.ReadAsStream().CopyTo(ms);
                        bytes = ms.ToArray();
                    }
                    else error = (int)r.StatusCode + " " + r.ReasonPhrase;
                }
                else error = "Unsupported URL " + url;
            }
            catch (Exception e) when (e is UriFormatException || e is IOException || e is HttpRequestException
                                      || e is UnauthorizedAccessException || e is TaskCanceledException || e is ArgumentException)
            {
                error = e.Message;
            }
            bytes ??= new byte[0];
            isDone = true;
        }

        public bool isDone { get; }
        /// <summary>Null when the download worked.</summary>
        public string error { get; }
        public byte[] bytes { get; }

        public Texture2D texture
        {
            get
            {
                var t = new Texture2D(2, 2);
                t.LoadImage(bytes);
                return t;
            }
        }
    }
}
