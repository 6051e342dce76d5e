// Stand-in for Unity's runtime services: Time, Input, Screen, Application, Debug, PlayerPrefs, Random, Resources, WWW.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static class Time
    {
        static double scaledTime, unscaled;
        internal static int frameCount;

        public static float timeScale = 1;
        public static float deltaTime { get; private set; }
        public static float time { get { return (float)scaledTime; } }
        public static float realtimeSinceStartup { get { return (float)unscaled; } }

        /// <summary>
        /// Each call is one fixed 1/60 s frame. deltaTime is timeScale/60 rather than the measured
        /// frame time Unity reports, and realtimeSinceStartup counts frames, not wall-clock time.
        /// </summary>
        internal static void Advance()
        {
            frameCount++;
            deltaTime = timeScale / 60f;
            scaledTime += timeScale / 60.0;
            unscaled += 1 / 60.0;
        }
    }

    public enum KeyCode { None, A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z, Space, Return, Escape, UpArrow, DownArrow, LeftArrow, RightArrow }

    /// <summary>Fed by the host each frame in place of the touch screen and keyboard.</summary>
    public static class Input
    {
        internal static bool buttonHeld, buttonDown, buttonUp;
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static Vector3 mousePosition;
        /// <summary>
        /// Only button 0 can be pressed in this stub; Unity also reports the right and middle
        /// buttons.
        /// </summary>
        public static bool GetMouseButton(int button) { return button == 0 && buttonHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && buttonDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && buttonUp; }
        public static bool GetKey(KeyCode key) { return keysHeld.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }
    }

    public struct Resolution
    {
        public int width, height;
    }

    public static class Screen
    {
        public static int width = 750;
        public static int height = 1334;
        public static Resolution currentResolution { get { return new Resolution { width = width, height = height }; } }
    }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer }

    public static class Application
    {
        /// <summary>The host's scene builders, by scene name.</summary>
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

        public static int targetFrameRate;
        /// <summary>
        /// Always LinuxPlayer here, whatever machine runs it.
        /// </summary>
        public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }

        public static void LoadLevel(string name)
        {
            Engine.Clear();
            Engine.loading = true;
            scenes[name]();
            Engine.AwakeScene();
        }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message); }
        public static void LogException(Exception e) { Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace); }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

        public static Object Load(string path) { return registry.TryGetValue(path, out Object o) ? o : null; }
    }

    /// <summary>Ints, floats and strings kept in a plain text file that the host names, one "kind key value" a line.</summary>
    public static class PlayerPrefs
    {
        static readonly Dictionary<string, (char kind, string value)> values = new Dictionary<string, (char, string)>();
        internal static string path;

        internal static void Load(string file)
        {
            path = file;
            values.Clear();
            if (file == null || !File.Exists(file)) return;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] parts = line.Split('\t');
                if (parts.Length == 3) values[parts[1]] = (parts[0][0], parts[2]);
            }
        }

        public static void Save()
        {
            if (path != null) File.WriteAllLines(path, values.Select(v => v.Value.kind + "\t" + v.Key + "\t" + v.Value.value));
        }

        static string Get(string key, char kind)
        {
            return values.TryGetValue(key, out var v) && v.kind == kind ? v.value : null;
        }

        public static int GetInt(string key) { return GetInt(key, 0); }
        public static int GetInt(string key, int defaultValue) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetInt(string key, int value) { values[key] = ('i', value.ToString(CultureInfo.InvariantCulture)); }
        public static float GetFloat(string key, float defaultValue) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture); }
        public static void SetFloat(string key, float value) { values[key] = ('f', value.ToString("R", CultureInfo.InvariantCulture)); }
        public static string GetString(string key, string defaultValue) { return Get(key, 's') ?? defaultValue; }
        public static void SetString(string key, string value) { values[key] = ('s', value); }
    }

    public static class Random
    {
        static System.Random random = new System.Random();

        public static void InitState(int seed) { random = new System.Random(seed); }

        /// <summary>The maximum is left out.</summary>
        public static int Range(int min, int max) { return max <= min ? min : random.Next(min, max); }

        /// <summary>Both ends are included.</summary>
        public static float Range(float min, float max) { return min + (max - min) * (float)(random.Next(0, 1000001) / 1000000.0); }
    }

    /// <summary>A real HTTP GET with the given headers; HttpClient follows http_proxy.</summary>
    public class WWW
    {
        static readonly HttpClient client = new HttpClient();
        readonly Task<HttpResponseMessage> request;
        string body;

        /// <summary>
        /// Always sends a GET and ignores postData; Unity's WWW sends a POST when postData is
        /// given.
        /// </summary>
        public WWW(string url, byte[] postData, Dictionary<string, string> headers)
        {
            HttpRequestMessage message = new HttpRequestMessage(HttpMethod.Get, url);
            foreach (var h in headers) message.Headers.TryAddWithoutValidation(h.Key, h.Value);
            request = client.SendAsync(message);
        }

        public bool isDone { get { return request.IsCompleted; } }

        public string error
        {
            get
            {
                if (!request.IsCompleted) return null;
                if (request.IsFaulted || request.IsCanceled) return request.Exception?.GetBaseException().Message ?? "cancelled";
                return request.Result.IsSuccessStatusCode ? null : ((int)request.Result.StatusCode).ToString();
            }
        }

        public string text
        {
            get
            {
                if (body == null && isDone && error == null) body = request.Result.Content.ReadAsStringAsync().Result;
                return body;
            }
        }
    }
}
