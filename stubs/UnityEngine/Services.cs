// Stand-in for the Unity engine's services (not the engine): Time, Input, PlayerPrefs, Resources,
// TextAsset, Debug, Application, Screen, SleepTimeout, Shader, SerializeField, and
// AndroidJavaObject for the device. Time and Input hold what StandIn.Engine set for this frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using StandIn;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
    }

    public enum TouchPhase
    {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch
    {
        public int fingerId;
        public Vector2 position;
        public TouchPhase phase;
    }

    public enum KeyCode
    {
        None,
        Space,
        A,
        D
    }

    public static class Input
    {
        internal static Touch[] frameTouches = new Touch[0];
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static bool mouseDown;
        internal static bool mouseUp;

        public static Touch[] touches { get { return frameTouches; } }
        public static int touchCount { get { return frameTouches.Length; } }
        public static bool anyKey { get { return keysDown.Count > 0 || mouseDown; } }
        public static Vector3 mousePosition { get; internal set; }
        public static Vector3 acceleration { get; internal set; }

        public static bool GetKeyDown(KeyCode key)
        {
            return keysDown.Contains(key);
        }

        public static bool GetKeyDown(string name)
        {
            KeyCode key;
            // An unknown name gives false here, whereas Unity throws an ArgumentException.
            return Enum.TryParse(name, true, out key) && GetKeyDown(key);
        }

        public static bool GetMouseButtonDown(int button)
        {
            // Only button 0 is tracked, so other buttons always give false, whereas Unity also
            // reports them.
            return button == 0 && mouseDown;
        }

        public static bool GetMouseButtonUp(int button)
        {
            return button == 0 && mouseUp;
        }
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values
        {
            get
            {
                if (values == null)
                {
                    values = new Dictionary<string, object>();
                    if (File.Exists(FilePath))
                    {
                        var stored = JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath));
                        foreach (var pair in stored)
                            values[pair.Key] = pair.Value.ValueKind == JsonValueKind.Number ? pair.Value.GetInt32() : (object)pair.Value.GetString();
                    }
                }
                return values;
            }
        }

        public static string FilePath
        {
            get { return Environment.GetEnvironmentVariable("PLAYERPREFS_FILE") ?? "playerprefs.json"; }
        }

        internal static void Unload()
        {
            values = null;
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value;
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Values[key] = value;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));
        }
    }

    public class TextAsset : Object
    {
        public TextAsset(byte[] bytes)
        {
            this.bytes = bytes;
        }

        public byte[] bytes { get; private set; }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            Object registered;
            if (Engine.Resources.TryGetValue(path, out registered))
                return registered;
            string folder = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string extension in new[] { ".json", ".txt", ".bytes" })
            {
                string file = Path.Combine(folder, path + extension);
                if (File.Exists(file))
                    return new TextAsset(File.ReadAllBytes(file)) { name = path };
            }
            return null;
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            Object asset = Load(path);
            return systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
        }

        public static T Load<T>(string path) where T : Object
        {
            return Load(path) as T;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            if (Engine.LogToConsole)
                Console.WriteLine(message);
        }
    }

    public static class Application
    {
        public static int targetFrameRate = -1;

        public static void LoadLevel(string name)
        {
            Engine.PendingScene = name;
        }

        public static void Quit()
        {
            Engine.QuitRequested = true;
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
    }

    public static class Screen
    {
        /// <summary>
        /// Fixed, writable fields in this stub; in Unity width and height are read-only and report
        /// the real screen.
        /// </summary>
        public static int width = 720;
        public static int height = 1280;
        public static int sleepTimeout;
    }

    public static class Shader
    {
        public static void WarmupAllShaders()
        {
            // Nothing is drawn here, so there is nothing to compile.
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    /// <summary>The device: an Android build class that reports a device that is not a Sony.</summary>
    public class AndroidJavaObject
    {
        readonly string className;

        public AndroidJavaObject(string className, params object[] args)
        {
            // args are dropped, whereas Unity passes them to the Java constructor.
            this.className = className;
        }

        public T GetStatic<T>(string fieldName)
        {
            // Every field gives a fixed string, and any T other than string gives default, whereas
            // Unity reads the real Java field.
            object value = className + "." + fieldName == "android.os.Build.MANUFACTURER" ? "StandIn" : (object)"standin";
            return value is T t ? t : default(T);
        }
    }
}
