// Stands in for the Unity engine: Debug, Application, SystemInfo, PlayerPrefs (a file), Resources, JsonUtility and WWW (real HTTP).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) => Write(Text(message));
        public static void LogWarning(object message) => Write("Warning: " + Text(message));
        public static void LogError(object message) => Write("Error: " + Text(message));
        public static void LogException(Exception exception) => Write("Exception: " + exception);
        static string Text(object m) => m?.ToString() ?? "Null";
        static void Write(string line)
        {
            Host.Logs.Add(line);
            Console.WriteLine(line);
        }
    }

    public enum RuntimePlatform { OSXPlayer = 1, IPhonePlayer = 8, Android = 11 }

    public enum SystemLanguage { English = 10, Japanese = 22, Vietnamese = 39 }

    public static class Application
    {
        // The setting PERSISTENT_DATA_PATH, read on every use.
        public static string persistentDataPath
        {
            get
            {
                var p = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                // Unity gives a fixed per-application folder. This one follows the environment,
                // falls back to a temp subfolder, and is created if absent.
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "TankFortress") : p).TrimEnd('/');
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static RuntimePlatform platform => Host.platform;
        /// <summary>
        /// Only logs the URL; Unity opens it in the system browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL " + url);

        // A blank placeholder PNG in the persistent data folder.
        public static void CaptureScreenshot(string filename)
        {
            var path = Path.Combine(persistentDataPath, filename);
            File.WriteAllBytes(path, Texture2D.BlankPng);
            Debug.Log("CaptureScreenshot " + path);
        }
    }

    public static class SystemInfo
    {
        public static string deviceUniqueIdentifier =>
            Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName + Environment.UserName))).ToLowerInvariant();
    }

    // Typed like Unity's: a key read as another type gives the default. Kept in persistentDataPath/PlayerPrefs.txt on Save.
    public static class PlayerPrefs
    {
        static Dictionary<string, object> prefs;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt");

        static Dictionary<string, object> Prefs
        {
            get
            {
                if (prefs != null) return prefs;
                prefs = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                    foreach (var p in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(p => p.Length == 3))
                        prefs[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture) : (object)float.Parse(p[2], CultureInfo.InvariantCulture);
                return prefs;
            }
        }
        internal static void Unload() => prefs = null;

        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(kv =>
            (kv.Value is int ? "i" : "f") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));

        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static void DeleteAll() => Prefs.Clear();
    }

    public class TextAsset : Object
    {
        public byte[] bytes { get; }
        public string text => new StreamReader(new MemoryStream(bytes), Encoding.UTF8, true).ReadToEnd();
        internal TextAsset(byte[] bytes) { this.bytes = bytes; }
    }

    // A prefab the host registered under the path, else a file (any extension) under the output's Resources folder.
    public static class Resources
    {
        public static Object Load(string path)
        {
            if (Host.resources.TryGetValue(path, out var asset)) return asset;
            var dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f).FirstOrDefault() : null;
            // Every file comes back as a TextAsset of raw bytes, so an image or audio file gives
            // no Texture2D or AudioClip as Unity would, and Load<T> for those types returns null.
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
        /// <summary>
        /// System.Text.Json with IncludeFields sets public fields and settable public properties
        /// only, so a private [SerializeField] field keeps its default. Unity's JsonUtility fills
        /// such fields and ignores properties.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
    }

    // Sent URL-encoded; a file is dropped: the one form with a file goes to FB.API, which sends nothing.
    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName) { }
    }

    // Done before the constructor returns: GET, or POST with a form, through the proxy that HTTP_PROXY names; https checked against SSL_CERT_FILE's roots where it is set.
    public class WWW : IDisposable
    {
        public readonly string url;
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public string data => text;
        public bool isDone => true;
        public Texture2D texture => new Texture2D();

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                var handler = new SocketsHttpHandler { Proxy = new WebProxy(Environment.GetEnvironmentVariable("HTTP_PROXY")) };
                // SSL_CERT_FILE, where set, names the roots trusted in place of the system's (the server stand-in's certificate)
                string roots = Environment.GetEnvironmentVariable("SSL_CERT_FILE");
                if (!string.IsNullOrEmpty(roots))
                {
                    handler.SslOptions.CertificateChainPolicy = new X509ChainPolicy { TrustMode = X509ChainTrustMode.CustomRootTrust };
                    handler.SslOptions.CertificateChainPolicy.CustomTrustStore.ImportFromPemFile(roots);
                }
                using var client = new HttpClient(handler) { Timeout = TimeSpan.FromSeconds(5) };
                using var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = form == null ? null : new FormUrlEncodedContent(form.fields) };
                request.Headers.ConnectionClose = true;
                using var response = client.Send(request);
                var ms = new MemoryStream();
                response.Content.ReadAsStream().CopyTo(ms);
                bytes = ms.ToArray();
                text = Encoding.UTF8.GetString(bytes);
                if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
            }
            catch (Exception e)
            {
                error = (e.InnerException ?? e).Message;
            }
        }

        public void Dispose() { }
    }
}
