// Stand-in for the engine's downloader (UnityEngine.WWW): fetches http(s):// with HttpClient and file:// from disk on a background task.
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public sealed class WWW
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        volatile bool done;
        byte[] data = new byte[0];

        public string error { get; private set; }
        public bool isDone { get { return done; } }
        public string text { get { return Encoding.UTF8.GetString(data); } }
        public Texture2D texture { get { Texture2D t = new Texture2D(2, 2); t.LoadImage(data); return t; } }

        public WWW(string url)
        {
            Task.Run(() => Fetch(url));
        }

        async Task Fetch(string address)
        {
            try
            {
                if (address.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
                    data = File.ReadAllBytes(new Uri(address).LocalPath);
                else
                {
                    using (HttpResponseMessage r = await client.GetAsync(address))
                    {
                        data = await r.Content.ReadAsByteArrayAsync();
                        if (!r.IsSuccessStatusCode) error = (int)r.StatusCode + " " + r.ReasonPhrase;
                    }
                }
            }
            catch (Exception e) { error = e.InnerException != null ? e.InnerException.Message : e.Message; }
            done = true;
        }
    }
}
