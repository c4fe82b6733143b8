// Stand-in for the game engine's runtime services (UnityEngine): Time, Input, Screen, Application,
// Debug, PlayerPrefs (kept in a JSON file), JsonUtility (handed on to Newtonsoft.Json) and the
// inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public enum KeyCode { None, Return, Escape, UpArrow, DownArrow }

    public static class Input
    {
        private static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static HashSet<KeyCode> down = new HashSet<KeyCode>();

        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void Press(KeyCode key)
        {
            lock (pressed) pressed.Add(key);
        }

        internal static void NextFrame()
        {
            lock (pressed)
            {
                down = new HashSet<KeyCode>(pressed);
                pressed.Clear();
            }
        }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1920;
        public static int height { get; private set; } = 1080;
        public static bool fullScreen { get; private set; }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
            Debug.Log($"Screen: {width}x{height} {(fullscreen ? "full screen" : "windowed")}");
        }
    }

    public static class Application
    {
        public static void Quit() => EngineHost.RequestQuit();
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);
    }

    public static class PlayerPrefs
    {
        private static Dictionary<string, int> values;
        private static string filePath = Path.Combine(AppContext.BaseDirectory, "playerprefs.json");

        /// <summary>The file the settings are kept in; the host may point it elsewhere.</summary>
        public static string FilePath
        {
            get => filePath;
            set { filePath = value; values = null; }
        }

        private static Dictionary<string, int> Values =>
            values ??= File.Exists(filePath) ? JsonConvert.DeserializeObject<Dictionary<string, int>>(File.ReadAllText(filePath)) : new Dictionary<string, int>();

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key) => Values.TryGetValue(key, out var v) ? v : 0;

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
            // Each SetInt rewrites the whole JSON file at once, unlike Unity, which keeps changes
            // in memory until PlayerPrefs.Save or a normal quit.
            File.WriteAllText(filePath, JsonConvert.SerializeObject(Values));
        }
    }

    /// <summary>Reads and writes public fields and [SerializeField] ones, as the engine's serializer does.</summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldResolver() };

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, settings);

        private sealed class FieldResolver : DefaultContractResolver
        {
            /// <summary>
            /// Readonly fields pass this filter and are written back through the forced Writable
            /// below, unlike the engine's serializer, which skips readonly fields.
            /// </summary>
            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                objectType.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized)
                    .Cast<MemberInfo>().ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                return property;
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public sealed class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
}
