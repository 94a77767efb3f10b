// Stand-in for UnityEngine (platform services): Debug, Application, PlayerPrefs, WWW, Input, Screen, Handheld and their enums.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace UnityEngine
{
    public static class Debug
    {
        static void Print(string text) { if (Player.Log != null) Player.Log(text); else Console.WriteLine(text); }
        internal static void Out(string text) { Print(text); }
        public static void Log(object message) { Print(message == null ? "Null" : message.ToString()); }
        public static void LogError(object message) { Print("Error: " + (message == null ? "Null" : message.ToString())); }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Spanish, Unknown }

    public static class Application
    {
        // Not Unity: set by Quit, for the start and the tests.
        public static bool PlayerQuitRequested;

        public static SystemLanguage systemLanguage
        {
            get
            {
                string lang = Environment.GetEnvironmentVariable("LANG") ?? "";
                if (lang.StartsWith("ja")) return SystemLanguage.Japanese;
                if (lang.StartsWith("ko")) return SystemLanguage.Korean;
                return SystemLanguage.English;
            }
        }
        public static NetworkReachability internetReachability
        {
            get { return Environment.GetEnvironmentVariable("GAME_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork; }
        }
        // GAME_DATA_DIR, else "save" in the working folder; created on demand.
        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                dir = Path.GetFullPath(string.IsNullOrEmpty(dir) ? Path.Combine(Directory.GetCurrentDirectory(), "save") : dir);
                Directory.CreateDirectory(dir);
                return dir;
            }
        }
        public static void OpenURL(string url) { Debug.Out("OpenURL: " + url); }
        public static void Quit() { PlayerQuitRequested = true; Debug.Out("Application.Quit"); }
    }

    // Saved as PlayerPrefs.json in Application.persistentDataPath, read on first use, written on every change.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;
        static string file;
        static readonly object gate = new object();

        // Not Unity: forget the loaded copy so the next access reads the folder named by the current settings.
        public static void PlayerReload() { lock (gate) { values = null; file = null; } }

        static Dictionary<string, object> Values()
        {
            if (values == null)
            {
                file = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                values = File.Exists(file) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(file)) : null;
                if (values == null) values = new Dictionary<string, object>();
            }
            return values;
        }
        static void Set(string key, object v) { lock (gate) { Values()[key] = v; Write(); } }
        static void Write() { File.WriteAllText(file, JsonConvert.SerializeObject(values, Formatting.Indented)); }
        static object Get(string key) { lock (gate) { object v; return Values().TryGetValue(key, out v) ? v : null; } }

        public static string GetString(string key) { return GetString(key, ""); }
        public static string GetString(string key, string defaultValue) { return Get(key) as string ?? defaultValue; }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }
        public static void DeleteKey(string key) { lock (gate) { if (Values().Remove(key)) Write(); } }
        public static void DeleteAll() { lock (gate) { Values().Clear(); Write(); } }
    }

    // A real HTTP request, started at once; a coroutine waits for it. Requests to the maker's hosts go to GAME_SERVER_URL when set.
    public class WWW : CustomYieldInstruction
    {
        static readonly string[] MakerHosts = { "game-server.example", "live-api.example", "dev-api.example", "ad-condition.example",
            "receipt-check.example", "more-api.example", "more-dev.example" };
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };

        readonly string requestUrl;
        volatile bool done;
        byte[] body = new byte[0];
        string err;
        Texture2D tex;
        Task sending;

        public WWW(string url) : this(url, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            requestUrl = url;
            bool post = postData != null;
            Debug.Out((post ? "WWW POST " : "WWW GET ") + url);
            HttpRequestMessage req;
            try
            {
                req = new HttpRequestMessage(post ? HttpMethod.Post : HttpMethod.Get, Target(url));
                if (post) req.Content = new ByteArrayContent(postData);
                if (headers != null)
                    foreach (var h in headers)
                        if (!req.Headers.TryAddWithoutValidation(h.Key, h.Value) && req.Content != null)
                            req.Content.Headers.TryAddWithoutValidation(h.Key, h.Value);
            }
            catch (Exception e) { err = e.Message; done = true; return; }
            sending = Task.Run(() => Send(req));
        }

        static Uri Target(string url)
        {
            var uri = new Uri(url);
            string server = Environment.GetEnvironmentVariable("GAME_SERVER_URL");
            if (string.IsNullOrEmpty(server) || !MakerHosts.Contains(uri.Host)) return uri;
            var s = new Uri(server);
            return new Uri(s.Scheme + "://" + s.Host + ":" + s.Port + uri.PathAndQuery);
        }

        async Task Send(HttpRequestMessage req)
        {
            try
            {
                using (var res = await client.SendAsync(req))
                {
                    body = await res.Content.ReadAsByteArrayAsync();
                    if (!res.IsSuccessStatusCode) err = (int)res.StatusCode + " " + res.ReasonPhrase;
                }
            }
            catch (Exception e) { err = e is TaskCanceledException ? "Request timeout" : e.GetBaseException().Message; }
            finally { req.Dispose(); done = true; }
        }

        // Frames run faster than real time here, so a waiting coroutine holds its frame until the reply (or the timeout).
        public override bool keepWaiting { get { if (sending != null) sending.Wait(); return !done; } }
        public string url { get { return requestUrl; } }
        public string error { get { return done ? err : null; } }
        public string text { get { return done ? System.Text.Encoding.UTF8.GetString(body) : ""; } }
        public Texture2D texture { get { if (!done) return null; if (tex == null) tex = new Texture2D { name = requestUrl }; return tex; } }
    }

    public enum KeyCode { Escape }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static bool held, pressed;
        public static Vector3 mousePosition { get; private set; }
        public static bool GetMouseButton(int button) { return button == 0 && held; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && pressed; }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }

        // Not Unity: hooks for the start. A key stays down until the end of the next frame.
        // A button let go stays held until the end of the next frame, so that a touch is seen by one frame's Update;
        // a button put down is down for that frame.
        static bool releasing;
        public static void PlayerKeyDown(KeyCode key) { down.Add(key); }
        public static void PlayerMouse(Vector3 position, bool buttonHeld) { mousePosition = position; pressed = pressed || (buttonHeld && !held); releasing = held && !buttonHeld; held = buttonHeld || held; }
        public static void PlayerEndFrame() { down.Clear(); pressed = false; if (releasing) { held = false; releasing = false; } }
        public static void PlayerReset() { down.Clear(); held = pressed = releasing = false; mousePosition = Vector3.zero; }
    }

    public enum ScreenOrientation { Portrait, LandscapeLeft }

    public static class Screen
    {
        static ScreenOrientation current = ScreenOrientation.Portrait;
        public static ScreenOrientation orientation
        {
            get { return current; }
            set { current = value; Debug.Out("Screen.orientation: " + value); }
        }
    }

    public enum FullScreenMovieControlMode { Minimal }
    public enum FullScreenMovieScalingMode { AspectFit }

    public static class Handheld
    {
        public static bool PlayFullScreenMovie(string path, Color bgColor, FullScreenMovieControlMode controlMode, FullScreenMovieScalingMode scalingMode)
        {
            Debug.Out("PlayFullScreenMovie: " + path);
            return true;
        }
    }
}

// Imported by the game's using lines; nothing in them is called.
namespace UnityEngine.iOS { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Networking { internal static class NamespacePlaceholder { } }
namespace UnityEngine.Serialization { internal static class NamespacePlaceholder { } }
