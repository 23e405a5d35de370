// Stand-in for the Unity engine (UnityEngine): simulated time, logging, application, player prefs, screen and input.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    /// <summary>Simulated time: StandIn.Engine.Frame advances it by a fixed step.</summary>
    public static class Time
    {
        internal static double now;

        public static float time => (float)now;

        public static float deltaTime { get; internal set; }

        public static int frameCount { get; internal set; }
    }

    /// <summary>Thread-safe; every line goes to StandIn.Engine.LogSink.</summary>
    public static class Debug
    {
        private static readonly object Gate = new object();

        public static void Log(object message) => Write(Text(message));

        public static void LogWarning(object message) => Write("Warning: " + Text(message));

        public static void LogError(object message) => Write("Error: " + Text(message));

        public static void LogException(Exception exception) => Write("Exception: " + exception);

        private static string Text(object message) => message == null ? "Null" : message.ToString();

        private static void Write(string line)
        {
            lock (Gate)
            {
                Engine.LogSink?.Invoke(line);
            }
        }
    }

    public enum SystemLanguage
    {
        ChineseSimplified,
        English,
    }

    public static class Application
    {
        private static string persistentPath = Path.Combine(Path.GetTempPath(), "UnityStandIn", "persistent");

        /// <summary>Set by the host; the folder is created when read.</summary>
        public static string persistentDataPath
        {
            get
            {
                Directory.CreateDirectory(persistentPath);
                return persistentPath;
            }
            set => persistentPath = value;
        }

        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

        /// <summary>
        /// Always English in this stub, whereas Unity reports the language of the device the player
        /// runs on.
        /// </summary>
        public static SystemLanguage systemLanguage => SystemLanguage.English;

        /// <summary>
        /// Only logs the address here, unlike Unity, which hands it to the system so it opens in
        /// the browser or matching app.
        /// </summary>
        public static void OpenURL(string url)
        {
            Debug.Log("Application.OpenURL: " + url);
        }

        /// <summary>
        /// Only raises a flag for the host and saves prefs in this stub, while Unity ends the
        /// running player.
        /// </summary>
        public static void Quit()
        {
            Engine.QuitRequested = true;
            PlayerPrefs.Save();
        }
    }

    /// <summary>Kept in PlayerPrefs.json in Application.persistentDataPath, written on every change.</summary>
    public static class PlayerPrefs
    {
        private sealed class Store
        {
            public Dictionary<string, int> Ints { get; set; } = new Dictionary<string, int>();
            public Dictionary<string, string> Strings { get; set; } = new Dictionary<string, string>();
        }

        private static Store store;
        private static string storePath;

        private static Store Current
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
                if (store == null || path != storePath)
                {
                    storePath = path;
                    store = null;
                    if (File.Exists(path))
                    {
                        try
                        {
                            store = JsonSerializer.Deserialize<Store>(File.ReadAllText(path));
                        }
                        catch (JsonException)
                        {
                        }
                    }
                    store ??= new Store();
                }
                return store;
            }
        }

        public static int GetInt(string key, int defaultValue = 0) => Current.Ints.TryGetValue(key, out int v) ? v : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Current.Strings.TryGetValue(key, out string v) ? v : defaultValue;

        public static void SetInt(string key, int value)
        {
            Without(key).Ints[key] = value;
            Save();
        }

        public static void SetString(string key, string value)
        {
            Without(key).Strings[key] = value;
            Save();
        }

        private static Store Without(string key)
        {
            Store s = Current;
            s.Ints.Remove(key);
            s.Strings.Remove(key);
            return s;
        }

        public static void Save()
        {
            Store s = Current;
            File.WriteAllText(storePath, JsonSerializer.Serialize(s, new JsonSerializerOptions { WriteIndented = true }));
        }

        internal static void ClearCache()
        {
            store = null;
            storePath = null;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed portrait size here, unlike Unity, which reports the real screen or window size
        /// in pixels.
        /// </summary>
        public static int width => 1080;

        public static int height => 1920;

        /// <summary>
        /// Always the whole screen in this stub, whereas Unity gives the part not covered by
        /// notches or similar cut-outs on devices that have them.
        /// </summary>
        public static Rect safeArea => new Rect(0f, 0f, width, height);
    }

    public static class Input
    {
        /// <summary>Set by the host.</summary>
        public static Vector3 mousePosition { get; set; }
    }

    public static class Resources
    {
        /// <summary>
        /// Unloads nothing here, unlike Unity, which frees assets that are no longer referenced.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            return new AsyncOperation();
        }
    }
}
