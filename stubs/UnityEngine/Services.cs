// Stands in for the Unity engine: Debug, Application, SystemInfo, PlayerPrefs (a file), Resources, JsonUtility and WWW (real HTTP).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Cryptography;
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
                p = Path.GetFullPath(string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "TankFortress") : p).TrimEnd('/');
                Directory.CreateDirectory(p);
                return p;
            }
        }
        public static RuntimePlatform platform => Host.platform;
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
                        prefs[Uri.UnescapeDataString(p[1])] = p[0] == "i" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                            : p[0] == "f" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)Uri.UnescapeDataString(p[2]);
                return prefs;
            }
        }
        internal static void Unload() => prefs = null;

        public static void Save() => File.WriteAllLines(FilePath, Prefs.Select(kv =>
            (kv.Value is int ? "i" : kv.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(kv.Key) + "\t" +
            (kv.Value is string s ? Uri.EscapeDataString(s) : Convert.ToString(kv.Value, CultureInfo.InvariantCulture))));

        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Prefs.TryGetValue(key, out var v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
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
            return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
        }
        public static T Load<T>(string path) where T : Object => Load(path) as T;
    }

    public static class JsonUtility
    {
        static readonly JsonSerializerOptions Options = new JsonSerializerOptions { IncludeFields = true };
        static readonly JsonSerializerOptions Pretty = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, Options);
        public static string ToJson(object obj, bool prettyPrint = false) => JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? Pretty : Options);
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
        readonly List<(string name, byte[] data, string file, string mime)> files = new List<(string, byte[], string, string)>();
        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
        public void AddBinaryData(string fieldName, byte[] contents, string fileName = null, string mimeType = null) =>
            files.Add((fieldName, contents, fileName ?? fieldName + ".dat", mimeType ?? "application/octet-stream"));

        internal HttpContent Content()
        {
            if (files.Count == 0) return new FormUrlEncodedContent(fields);
            var m = new MultipartFormDataContent();
            foreach (var f in fields) m.Add(new StringContent(f.Value), f.Key);
            foreach (var f in files)
            {
                var b = new ByteArrayContent(f.data);
                b.Headers.ContentType = MediaTypeHeaderValue.Parse(f.mime);
                m.Add(b, f.name, f.file);
            }
            return m;
        }
    }

    // Done before the constructor returns: GET, or POST with a form, through the proxy that HTTP_PROXY names.
    public class WWW : IDisposable
    {
        static readonly Dictionary<string, HttpClient> clients = new Dictionary<string, HttpClient>();
        public readonly string url;
        public string text { get; private set; } = "";
        public byte[] bytes { get; private set; } = new byte[0];
        public string error { get; private set; }
        public string data => text;
        public bool isDone => true;
        public Texture2D texture { get { var t = new Texture2D(8, 8); t.LoadImage(bytes); return t; } }

        public WWW(string url) : this(url, null) { }
        public WWW(string url, WWWForm form)
        {
            this.url = url;
            try
            {
                var proxy = Environment.GetEnvironmentVariable("HTTP_PROXY") ?? "";
                if (!clients.TryGetValue(proxy, out var client))
                    clients[proxy] = client = new HttpClient(new HttpClientHandler { UseProxy = proxy != "", Proxy = proxy != "" ? new WebProxy(proxy) : null }) { Timeout = TimeSpan.FromSeconds(5) };
                using var request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, url) { Content = form?.Content() };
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
