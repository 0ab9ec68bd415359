// Stand-in for Unity's engine (UnityEngine): WWW, AssetBundle and Caching. WWW makes a real HTTP
// GET when it is made. The setting CONTENT_SERVER (for example http://127.0.0.1:8765) sends every
// request to that server with the original host as the first path segment; without it the
// address is used as written. Not Unity's code.
using System;
using System.IO;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };

        public bool isDone { get; private set; }
        public string error { get; private set; }
        public float progress { get { return isDone ? 1f : 0f; } }
        public byte[] bytes { get; private set; } = new byte[0];

        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public AssetBundle assetBundle
        {
            get { return error == null ? new AssetBundle { name = "bundle", data = bytes } : null; }
        }

        public WWW(string url)
        {
            Fetch(url);
        }

        WWW()
        {
        }

        void Fetch(string url)
        {
            try
            {
                using (HttpResponseMessage response = client.GetAsync(Route(url)).GetAwaiter().GetResult())
                {
                    if (response.IsSuccessStatusCode) bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
                    else error = (int)response.StatusCode + " " + response.ReasonPhrase;
                }
            }
            catch (Exception e)
            {
                error = e.InnerException?.Message ?? e.Message;
            }
            isDone = true;
        }

        static string Route(string url)
        {
            string server = Environment.GetEnvironmentVariable("CONTENT_SERVER");
            var uri = new Uri(url, UriKind.Absolute);
            if (string.IsNullOrEmpty(server)) return uri.AbsoluteUri;
            return server.TrimEnd('/') + "/" + uri.Host + uri.PathAndQuery;
        }

        // Keeps each bundle by the file name in its address, and its version.
        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string file = Caching.FileFor(url, version);
            if (File.Exists(file)) return new WWW { bytes = File.ReadAllBytes(file), isDone = true };
            var www = new WWW(url);
            if (www.error == null)
            {
                Directory.CreateDirectory(Caching.folder);
                File.WriteAllBytes(file, www.bytes);
            }
            return www;
        }

        public void Dispose()
        {
        }
    }

    // The bundle's bytes; a text bundle lists its scenes one a line ('#' starts a comment line).
    public class AssetBundle : Object
    {
        internal byte[] data = new byte[0];

        public void Unload(bool unloadAllLoadedObjects)
        {
            destroyed = true;
        }

        public string[] GetAllScenePaths()
        {
            var scenes = new System.Collections.Generic.List<string>();
            foreach (string line in Encoding.UTF8.GetString(data).Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries))
                if (!line.StartsWith("#")) scenes.Add(line);
            return scenes.ToArray();
        }
    }

    public static class Caching
    {
        internal static string folder = "PlayerPrefs.json.cache";

        public static bool ready { get { return true; } }

        internal static string FileFor(string url, int version)
        {
            string name = url.Split('?')[0];
            name = name.Substring(name.LastIndexOf('/') + 1);
            return Path.Combine(folder, name + "@" + version);
        }

        public static bool CleanCache()
        {
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
            return true;
        }
    }
}
