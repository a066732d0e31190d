// Stand-in for the game engine's services (UnityEngine): time, log, resources, links, gizmos, device info,
// web requests (WWW makes a real HTTP request) and scene loading (SceneManager runs the builder that the
// host registered for a scene name).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
    public static class Time
    {
        public static int frameCount { get; internal set; }

        /// <summary>
        /// Time here is the frame count times 1/60 s, so it moves only when the engine steps
        /// frames, unlike Unity, where it follows real elapsed time.
        /// </summary>
        public static float time { get { return frameCount * Engine.FrameTime; } }
    }

    public class Light : Behaviour
    {
        public float range;
        public float spotAngle;
        public float intensity;
    }

    public class Sprite : Object { }

    public interface ILogger
    {
        void Log(object message);
    }

    public static class Debug
    {
        private class ConsoleLogger : ILogger
        {
            public void Log(object message) { Debug.Log(message); }
        }

        public static readonly ILogger logger = new ConsoleLogger();

        public static void Log(object message) { Console.WriteLine("[log] " + message); }
    }

    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        /// <summary>What the host hands the engine as an asset; a GameObject becomes a prefab, out of any scene.</summary>
        public static void Register(string path, Object asset)
        {
            if (asset is GameObject)
            {
                ((GameObject)asset).IsAsset = true;
                ((GameObject)asset).KeptOnLoad = true;
            }
            assets[path] = asset;
        }

        public static T Load<T>(string path) where T : Object
        {
            Object asset;
            return assets.TryGetValue(path, out asset) ? asset as T : null;
        }

        /// <summary>
        /// Nothing is unloaded here, only counted, unlike Unity, which frees unreferenced assets
        /// and returns an AsyncOperation.
        /// </summary>
        public static void UnloadUnusedAssets() { UnloadCount++; }

        public static int UnloadCount { get; private set; }

        internal static void Clear() { assets.Clear(); }
    }

    public static class Application
    {
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// No browser opens here; the link is only recorded and printed, unlike Unity, which opens
        /// it.
        /// </summary>
        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("[open url] " + url);
        }
    }

    public static class Gizmos
    {
        public class Call
        {
            public string Kind;
            public Color Color;
            public Vector3 From;
            public Vector3 To;
            public float Radius;

            public override string ToString()
            {
                return Kind == "Line" || Kind == "Ray" ? string.Format("{0} {1} {2} -> {3}", Kind, Color, From, To) : string.Format("{0} {1} {2} r={3}", Kind, Color, From, Radius);
            }
        }

        public static readonly List<Call> Drawn = new List<Call>();

        public static Color color { get; set; }

        /// <summary>
        /// Gizmo calls draw nothing here; each one is recorded in Drawn with the current color,
        /// unlike Unity, which draws it in the scene view.
        /// </summary>
        public static void DrawWireSphere(Vector3 center, float radius) { Drawn.Add(new Call { Kind = "WireSphere", Color = color, From = center, Radius = radius }); }

        public static void DrawSphere(Vector3 center, float radius) { Drawn.Add(new Call { Kind = "Sphere", Color = color, From = center, Radius = radius }); }

        public static void DrawRay(Vector3 from, Vector3 direction) { Drawn.Add(new Call { Kind = "Ray", Color = color, From = from, To = from + direction }); }

        public static void DrawLine(Vector3 from, Vector3 to) { Drawn.Add(new Call { Kind = "Line", Color = color, From = from, To = to }); }
    }

    public struct Hash128
    {
        private ulong high, low;

        public static Hash128 Parse(string hex)
        {
            var text = (hex ?? string.Empty).PadRight(32, '0');
            return new Hash128 { high = Convert.ToUInt64(text.Substring(0, 16), 16), low = Convert.ToUInt64(text.Substring(16, 16), 16) };
        }

        public override string ToString() { return high.ToString("x16") + low.ToString("x16"); }
    }

    /// <summary>The device's details, read from the machine that runs the stand-in.</summary>
    public static class SystemInfo
    {
        public static string deviceModel { get { return Environment.OSVersion.Platform.ToString(); } }

        public static string deviceName { get { return Environment.MachineName; } }

        public static string deviceUniqueIdentifier { get { return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToLowerInvariant(); } }

        public static string operatingSystem { get { return Environment.OSVersion.VersionString; } }

        public static int processorCount { get { return Environment.ProcessorCount; } }
    }

    /// <summary>A web request, made at once: the engine's async wait is the caller's frame.</summary>
    public class WWW
    {
        public WWW(string url) : this(url, null, null) { }

        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            this.url = url;
            var request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
            if (postData != null)
            {
                request.Content = new ByteArrayContent(postData);
            }
            foreach (var header in headers ?? new Dictionary<string, string>())
            {
                if (!request.Headers.TryAddWithoutValidation(header.Key, header.Value) && request.Content != null)
                {
                    request.Content.Headers.TryAddWithoutValidation(header.Key, header.Value);
                }
            }
            try
            {
                using (var response = Networking.HttpTransport.Client.Send(request))
                {
                    text = new System.IO.StreamReader(response.Content.ReadAsStream(), Encoding.UTF8).ReadToEnd();
                    error = response.IsSuccessStatusCode ? null : string.Format("{0} {1}", (int)response.StatusCode, response.ReasonPhrase);
                }
            }
            catch (Exception e)
            {
                text = string.Empty;
                error = e.Message;
            }
        }

        public string url { get; private set; }

        public string text { get; private set; }

        public string error { get; private set; }
    }
}

namespace UnityEngine.Networking
{
    /// <summary>The one HTTP client behind WWW.</summary>
    public static class HttpTransport
    {
        public static readonly HttpClient Client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        private static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        private static string active = string.Empty;

        /// <summary>The host's part: what a scene holds is built by this when the scene loads.</summary>
        public static void Register(string sceneName, Action builder) { builders[sceneName] = builder; }

        public static Scene GetActiveScene() { return new Scene { name = active }; }

        /// <summary>
        /// The scene is built at once inside this call, unlike Unity, which loads it in the next
        /// frame; an unknown name throws here, where Unity logs an error.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                throw new ArgumentException("Scene '" + sceneName + "' couldn't be loaded: no builder was registered for it");
            }
            foreach (var go in Engine.AllObjects.Where(x => x.transform.parent == null && !x.KeptOnLoad))
            {
                go.DestroyNow();
            }
            active = sceneName;
            Console.WriteLine("[scene] " + sceneName);
            builders[sceneName]();
        }

        internal static void Clear()
        {
            builders.Clear();
            active = string.Empty;
        }
    }
}

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    /// <summary>Ad stand-in: no ad is shown; it reports the ad finished.</summary>
    public static class Advertisement
    {
        public static readonly List<string> Shown = new List<string>();

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Shown.Add(placementId);
            Console.WriteLine("[ad] " + placementId);
            if (showOptions != null && showOptions.resultCallback != null)
            {
                showOptions.resultCallback(ShowResult.Finished);
            }
        }
    }
}
