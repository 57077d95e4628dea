// Stand-in for the Unity engine: logging, the application, PlayerPrefs, resources, JSON and scenes.
// Settings come from environment variables: APP_VERSION, PLAYERPREFS_FILE, MICROPHONE_DEVICES and
// WEB_BASE_URL (see README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public enum LogType { Error, Warning, Log, Exception }

    public enum RuntimePlatform { LinuxPlayer, IPhonePlayer, Android, WebGLPlayer }

    public static class Debug
    {
        public static void Log(object message) => Application.Write(LogType.Log, message);
        public static void LogWarning(object message) => Application.Write(LogType.Warning, message);
        public static void LogError(object message) => Application.Write(LogType.Error, message);
        public static void LogException(Exception exception) => Application.Write(LogType.Exception, exception);
    }

    public static class Application
    {
        /// <summary>
        /// Both are settable here, whereas Unity's Application.version and Application.platform are
        /// read-only and come from the build.
        /// </summary>
        public static string version { get; set; } = Environment.GetEnvironmentVariable("APP_VERSION") ?? "1.0";
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;

        internal static void Write(LogType type, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(type == LogType.Log ? text : $"[{type.ToString().ToLowerInvariant()}] {text}");
        }

        /// <summary>
        /// This only prints the address, while Unity opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[open url] " + url);

        // As Unity does on quitting, PlayerPrefs are written to disk.
        public static void Quit()
        {
            Console.WriteLine("[quit] the application quits");
            PlayerPrefs.Save();
            Host.quitRequested = true;
        }
    }

    /// <summary>
    /// Kept in memory, read from the file at first use and written to it on Save. Setting filePath
    /// forgets what is in memory, so the next use reads that file.
    /// </summary>
    public static class PlayerPrefs
    {
        static string path = Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json";
        static Dictionary<string, object> prefs;

        public static string filePath
        {
            get => path;
            set { path = value; prefs = null; }
        }

        static Dictionary<string, object> Prefs => prefs ??= Load();

        static Dictionary<string, object> Load()
        {
            Dictionary<string, object> loaded = new Dictionary<string, object>();
            if (!File.Exists(path)) return loaded;
            foreach (var pair in JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)))
            {
                string value = pair.Value.Substring(2);
                loaded[pair.Key] = pair.Value[0] == 'i' ? int.Parse(value, CultureInfo.InvariantCulture)
                    : pair.Value[0] == 'f' ? float.Parse(value, CultureInfo.InvariantCulture) : (object)value;
            }
            return loaded;
        }

        public static void Save()
        {
            Dictionary<string, string> saved = new Dictionary<string, string>();
            foreach (var pair in Prefs)
                saved[pair.Key] = (pair.Value is int ? "i:" : pair.Value is float ? "f:" : "s:") + Convert.ToString(pair.Value, CultureInfo.InvariantCulture);
            File.WriteAllText(path, JsonSerializer.Serialize(saved));
        }

        public static int GetInt(string key, int defaultValue = 0) => Prefs.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0f) => Prefs.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Prefs.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static void SetInt(string key, int value) => Prefs[key] = value;
        public static void SetFloat(string key, float value) => Prefs[key] = value;
        public static void SetString(string key, string value) => Prefs[key] = value;
        public static bool HasKey(string key) => Prefs.ContainsKey(key);
        public static void DeleteKey(string key) => Prefs.Remove(key);
        public static void DeleteAll() => Prefs.Clear();
    }

    public class Sprite : Object { }

    public static class Resources
    {
        /// <summary>A Sprite named after the path when Resources/&lt;path&gt;.png ships beside the program.</summary>
        public static T Load<T>(string path) where T : Object
        {
            // Only a Sprite loads, as a bare Sprite named after the path once the file exists,
            // while Unity's Resources.Load loads an asset of any type.
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png");
            return typeof(T) == typeof(Sprite) && File.Exists(file) ? (T)(Object)new Sprite { name = path } : null;
        }
    }

    public static class JsonUtility
    {
        /// <summary>
        /// Unlike Unity's JsonUtility, this also fills public properties and leaves private
        /// [SerializeField] fields unset.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
    }

    public class TouchScreenKeyboard { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        public RequireComponent(Type requiredComponent) { }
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
        static string activeScene = "";

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        /// <summary>Destroys every object not kept by DontDestroyOnLoad.</summary>
        public static void LoadScene(string sceneName)
        {
            // The scene changes at once here, while Unity completes a LoadScene on the next frame.
            Host.UnloadScene();
            activeScene = sceneName;
        }
    }
}
