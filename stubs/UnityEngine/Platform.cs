// Stand-in for the Unity engine's platform services: Application, Debug, Screen, SystemInfo, Input,
// PlayerPrefs (kept in a file), Resources (read from the build output's Assets/Resources) and the
// Android bridge (calls answer default values).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>
    /// Static classes hold process-wide state: persistentDataPath is fixed on first read and
    /// decides where PlayerPrefs loads and saves, Input's key sets turn over at EndFrame, and level
    /// loading, the loaded level and quitting go through Engine.
    /// </summary>
    public enum RuntimePlatform
    {
        OSXEditor,
        OSXPlayer,
        WindowsPlayer,
        OSXWebPlayer,
        WindowsWebPlayer,
        WindowsEditor,
        IPhonePlayer,
        Android,
        WP8Player,
        WebGLPlayer
    }

    public enum NetworkReachability
    {
        NotReachable,
        ReachableViaCarrierDataNetwork,
        ReachableViaLocalAreaNetwork
    }

    public static class Application
    {
        private static string _persistentDataPath;

        /// <summary>Every address the game opened, in order (the stand-in records and prints them).</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        /// <summary>
        /// Settable and Android by default in this stub; in Unity it is read-only and names the
        /// platform actually running.
        /// </summary>
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.Android;

        public static bool isEditor
        {
            // Always false in this stub; Unity gives true when running in the editor.
            get { return false; }
        }

        /// <summary>Reachable unless a test sets it.</summary>
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static int targetFrameRate { get; set; }

        public static string persistentDataPath
        {
            get
            {
                if (_persistentDataPath == null)
                {
                    _persistentDataPath = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                    if (string.IsNullOrEmpty(_persistentDataPath))
                    {
                        _persistentDataPath = Path.Combine(Path.GetTempPath(), "unity-standin-" + Environment.UserName);
                    }
                    Directory.CreateDirectory(_persistentDataPath);
                }
                return _persistentDataPath;
            }
        }

        public static string streamingAssetsPath
        {
            get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); }
        }

        public static int loadedLevel
        {
            get { return Engine.SceneIndex(Engine.ActiveScene); }
        }

        public static string loadedLevelName
        {
            get { return Engine.ActiveScene; }
        }

        public static void LoadLevel(string name)
        {
            Engine.RequestScene(name, false);
        }

        public static void LoadLevel(int index)
        {
            LoadLevel(Engine.SceneName(index));
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            return Engine.RequestScene(name, true);
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Console.WriteLine("[OpenURL] " + url);
        }

        public static void Quit()
        {
            // Only prints and sets Engine.QuitRequested; Unity quits the running player.
            Console.WriteLine("[Application] Quit");
            Engine.QuitRequested = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            // The context is ignored; Unity uses it to highlight the object in the editor.
            Console.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }

        public static void LogException(Exception exception)
        {
            Console.WriteLine("Exception: " + exception);
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }

    public static class Screen
    {
        public static int width
        {
            // Fixed at 1280 by 720 in this stub; Unity reports the real screen size.
            get { return 1280; }
        }

        public static int height
        {
            get { return 720; }
        }

        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public static class SystemInfo
    {
        public static int systemMemorySize
        {
            get { return 2048; }
        }

        public static string deviceModel
        {
            get { return "Stand-in device"; }
        }

        public static string deviceUniqueIdentifier
        {
            // Derived from a hash of the machine name, so it is stable per machine; Unity asks the
            // device for its identifier.
            get { return new Guid(System.Security.Cryptography.MD5.HashData(Encoding.UTF8.GetBytes(Environment.MachineName))).ToString("N"); }
        }
    }

    public enum KeyCode
    {
        None = 0,
        Return = 13,
        Escape = 27,
        Space = 32,
        RightShift = 303,
        LeftShift = 304,
        RightControl = 305,
        LeftControl = 306,
        RightAlt = 307,
        LeftAlt = 308
    }

    /// <summary>No key and no touch unless a test or the host presses one: a pressed key is down for the next frame, up the frame after.</summary>
    public static class Input
    {
        private static HashSet<KeyCode> _down = new HashSet<KeyCode>();
        private static HashSet<KeyCode> _up = new HashSet<KeyCode>();

        public static Vector3 mousePosition { get; set; }

        public static void PressKey(KeyCode key)
        {
            _down.Add(key);
        }

        public static bool GetKey(KeyCode key)
        {
            // Gives the same answer as GetKeyDown, so a key never counts as held past one frame;
            // in Unity GetKey stays true while the key is held.
            return _down.Contains(key);
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return _down.Contains(key);
        }

        public static bool GetKeyUp(KeyCode key)
        {
            return _up.Contains(key);
        }

        internal static void EndFrame()
        {
            _up = _down;
            _down = new HashSet<KeyCode>();
        }
    }

    /// <summary>A real store of ints, floats and strings, written to PlayerPrefs.json in Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, JsonElement> _values;

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        private static Dictionary<string, JsonElement> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = File.Exists(FilePath)
                        ? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath))
                        : new Dictionary<string, JsonElement>();
                }
                return _values;
            }
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetString(string key, string value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value ?? "");
        }

        public static string GetString(string key, string defaultValue = "")
        {
            JsonElement value;
            return Values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.String ? value.GetString() : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = JsonSerializer.SerializeToElement(value);
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            JsonElement value;
            return Values.TryGetValue(key, out value) && value.ValueKind == JsonValueKind.Number && value.TryGetInt32(out int result) ? result : defaultValue;
        }

        public static void DeleteKey(string key)
        {
            Values.Remove(key);
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        /// <summary>Forgets what is not saved and reads the file again, as a new start of the player does.</summary>
        public static void Reload()
        {
            _values = null;
        }
    }

    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset(byte[] bytes)
        {
            _bytes = bytes;
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(_bytes).TrimStart('\uFEFF'); }
        }

        public byte[] bytes
        {
            get { return _bytes; }
        }
    }

    /// <summary>Loads src/Assets/Resources/&lt;path&gt;.* from the build output; a missing resource gives null.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path)
        {
            return Load(path, typeof(Object));
        }

        public static Object Load(string path, Type type)
        {
            string folder = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources", Path.GetDirectoryName(path) ?? "");
            string file = Directory.Exists(folder)
                ? Directory.GetFiles(folder, Path.GetFileName(path) + ".*").FirstOrDefault(f => !f.EndsWith(".cs") && !f.EndsWith(".meta"))
                : null;
            if (file == null)
            {
                return null;
            }
            TextAsset asset = new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
            if (typeof(ScriptableObject).IsAssignableFrom(type))
            {
                ScriptableObject loaded = ScriptableObject.CreateInstance(type);
                loaded.name = asset.name;
                using (JsonDocument document = JsonDocument.Parse(asset.text))
                {
                    foreach (JsonProperty property in document.RootElement.EnumerateObject())
                    {
                        System.Reflection.FieldInfo field = type.GetField(property.Name);
                        field?.SetValue(loaded, property.Value.Deserialize(field.FieldType, new JsonSerializerOptions { IncludeFields = true }));
                    }
                }
                return loaded;
            }
            return type.IsAssignableFrom(typeof(TextAsset)) ? asset : null;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            // Completes at once and frees nothing; Unity's version unloads unreferenced assets.
            AsyncOperation operation = new AsyncOperation();
            operation.Complete();
            return operation;
        }
    }

    /// <summary>
    /// The Android bridge: no Java here, so every call answers its type's default value; a call for a Java object answers a
    /// blank one (the activity, the package manager ...), but no other app is installed: a launch intent is null.
    /// </summary>
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args)
        {
        }

        public T Call<T>(string methodName, params object[] args)
        {
            return methodName == "getLaunchIntentForPackage" ? default(T) : Default<T>();
        }

        public void Call(string methodName, params object[] args)
        {
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            return Default<T>();
        }

        public T GetStatic<T>(string fieldName)
        {
            return Default<T>();
        }

        public void Dispose()
        {
        }

        private static T Default<T>()
        {
            return typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)) ? (T)(object)new AndroidJavaObject("") : default(T);
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }
}
