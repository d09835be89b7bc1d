// Stand-in for the Unity engine's core (UnityEngine), the host that is not here: objects and components
// with their messages, the frame loop, the serializer's part, and the small services the scripts call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        public string name { get; set; } = "";

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) => Alive(a) ? ReferenceEquals(a, b) : !Alive(b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        static bool Alive(Object o) => o is not null && !o.destroyed;

        /// <summary>
        /// Unity delays the destruction until the end of the current frame, but this stub removes
        /// the components, sends OnDisable and OnDestroy, and marks the object destroyed at once.
        /// </summary>
        public static void Destroy(Object obj)
        {
            if (obj == null) return;
            if (obj is GameObject go) go.DestroyAll();
            else if (obj is Component c) c.gameObject.Remove(c);
        }

        /// <summary>
        /// This stub does nothing here, while Unity keeps the target alive when a new scene is
        /// loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object target) { }
    }

    public class GameObject : Object
    {
        readonly List<Component> components = new();
        readonly List<GameObject> children = new();
        GameObject parent;

        public Transform transform => GetComponent<Transform>();
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => !destroyed && activeSelf && (parent == null || parent.activeInHierarchy);

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            AddComponent(typeof(Transform));
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var c = (Component)Activator.CreateInstance(type, true);
            c.gameObject = this;
            c.name = name;
            // As in Unity, a RectTransform takes the place of the Transform.
            if (c is Transform) components.RemoveAll(x => x is Transform);
            components.Add(c);
            if (c is MonoBehaviour m) m.Wake();
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(found, includeInactive);
            return found.ToArray();
        }

        void Collect<T>(List<T> found, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            found.AddRange(components.OfType<T>());
            foreach (var child in children) child.Collect(found, includeInactive);
        }

        public void SetActive(bool value)
        {
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy) Propagate(value);
        }

        void Propagate(bool active)
        {
            foreach (var m in components.OfType<MonoBehaviour>().ToArray())
            {
                if (active) m.Wake();
                else m.Sleep();
            }
            foreach (var child in children.ToArray().Where(c => c.activeSelf)) child.Propagate(active);
        }

        internal void SetParent(GameObject value)
        {
            parent?.children.Remove(this);
            parent = value;
            value?.children.Add(this);
        }

        internal void Remove(Component c)
        {
            if (c is MonoBehaviour m)
            {
                m.Sleep();
                if (m.awoken) m.Send("OnDestroy");
            }
            c.destroyed = true;
            components.Remove(c);
        }

        internal void DestroyAll()
        {
            foreach (var child in children.ToArray()) child.DestroyAll();
            foreach (var c in components.ToArray()) Remove(c);
            SetParent(null);
            destroyed = true;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Transform : Component
    {
        public Vector3 localScale = Vector3.one;
        public void SetParent(Transform parent) => gameObject.SetParent(parent?.gameObject);
    }

    public class RectTransform : Transform { }

    public class MonoBehaviour : Component
    {
        internal bool awoken, enabledNow, started;

        // Awake once, then OnEnable, and Start before the component's first frame; only on an active object.
        internal void Wake()
        {
            if (!gameObject.activeInHierarchy) return;
            if (!awoken)
            {
                awoken = true;
                Send("Awake");
                if (destroyed || !gameObject.activeInHierarchy) return;
            }
            enabledNow = true;
            Send("OnEnable");
            if (!started) EngineLoop.starts.Add(this);
        }

        internal void Sleep()
        {
            if (!enabledNow) return;
            enabledNow = false;
            Send("OnDisable");
        }

        internal void Send(string message)
        {
            var method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes);
            if (method == null) return;
            var previous = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(EngineLoop.Context);
            try { method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null); }
            catch (Exception e) { Debug.LogException(e); }
            finally { SynchronizationContext.SetSynchronizationContext(previous); }
        }

        internal void RunStart()
        {
            if (started || destroyed || !enabledNow) return;
            started = true;
            Send("Start");
        }
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        // Null serialized lists come out empty, as from Unity's serializer.
        public static ScriptableObject CreateInstance(Type type)
        {
            var obj = (ScriptableObject)Activator.CreateInstance(type, true);
            foreach (var f in Serializer.Fields(type).Where(f => f.GetValue(obj) == null && f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)))
                f.SetValue(obj, Activator.CreateInstance(f.FieldType));
            return obj;
        }
    }

    public class Sprite : Object { }

    /// <summary>
    /// The frame loop. Stand-in only: RunFrame runs one frame (pending Starts, then the continuations and
    /// tweens waiting for it); RunUntil runs frames until a condition holds; Reset drops what waits, as
    /// leaving play mode does.
    /// </summary>
    public sealed class EngineLoop : SynchronizationContext
    {
        public static readonly EngineLoop Context = new();
        internal static readonly List<MonoBehaviour> starts = new();
        static readonly ConcurrentQueue<(SendOrPostCallback, object)> waiting = new();

        public override void Post(SendOrPostCallback d, object state) => waiting.Enqueue((d, state));

        // Runs the continuation once the task completes: at once inside a frame, else in the next frame.
        internal static void RunAfter(System.Threading.Tasks.Task task, Action continuation) =>
            task.ContinueWith(_ =>
            {
                if (Current == Context) continuation();
                else Context.Post(_ => continuation(), null);
            }, System.Threading.Tasks.TaskContinuationOptions.ExecuteSynchronously);

        public static void RunFrame()
        {
            var previous = Current;
            SetSynchronizationContext(Context);
            try
            {
                while (starts.Count > 0)
                {
                    var pending = starts.ToArray();
                    starts.Clear();
                    foreach (var m in pending) m.RunStart();
                }
                for (int n = waiting.Count; n > 0 && waiting.TryDequeue(out var work); n--)
                {
                    try { work.Item1(work.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
                Time.frameCount++;
            }
            finally { SetSynchronizationContext(previous); }
        }

        public static bool RunUntil(Func<bool> done, int maxFrames = 3000)
        {
            for (int i = 0; i < maxFrames && !done(); i++)
            {
                RunFrame();
                Thread.Sleep(1);
            }
            return done();
        }

        public static void Reset()
        {
            starts.Clear();
            waiting.Clear();
        }
    }

    /// <summary>
    /// Unity's serializer, as far as the stand-ins need it: the fields it fills (public fields,
    /// [SerializeField] fields and [field: SerializeField] properties), set by name as a scene or an asset
    /// file sets them.
    /// </summary>
    public static class Serializer
    {
        public static readonly JsonSerializerOptions Options = new() { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

        internal static IEnumerable<FieldInfo> Fields(Type type)
        {
            for (; type != null; type = type.BaseType)
                foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (f.IsPublic || f.IsDefined(typeof(SerializeField))) yield return f;
        }

        static FieldInfo Find(Type type, string name) =>
            Fields(type).FirstOrDefault(f => f.Name == name || f.Name == $"<{name}>k__BackingField")
            ?? throw new MissingFieldException(type.Name, name);

        public static void Set(object target, string name, object value) => Find(target.GetType(), name).SetValue(target, value);

        public static void Populate(object target, JsonObject values)
        {
            foreach (var (key, value) in values)
            {
                var field = Find(target.GetType(), key);
                field.SetValue(target, value.Deserialize(field.FieldType, Options));
            }
        }
    }

    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    /// <summary>
    /// This stub enforces nothing, while Unity stops a second component of the same type from being
    /// added to one GameObject.
    /// </summary>
    public class DisallowMultipleComponent : Attribute { }
    /// <summary>
    /// This stub has no effect, while Unity also runs the script's messages in edit mode.
    /// </summary>
    public class ExecuteAlways : Attribute { }
    /// <summary>
    /// This stub ignores the type, while Unity adds the required component when this one is added.
    /// </summary>
    public class RequireComponent : Attribute { public RequireComponent(Type type) { } }
    public class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } }

    public enum LogType { Error, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, object message)
        {
            Console.WriteLine(type == LogType.Log ? $"{message}" : $"{type}: {message}");
            Application.Raise($"{message}", type);
        }

        public static void Log(object message) => Write(LogType.Log, message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, string.Format(format, args));
        /// <summary>
        /// The context argument is dropped here, while Unity uses it to point at the object in the
        /// editor.
        /// </summary>
        public static void LogWarning(object message, Object context = null) => Write(LogType.Warning, message);
        public static void LogError(object message) => Write(LogType.Error, message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception);
    }

    public enum SystemLanguage { Chinese, English, French, German, Italian, Japanese, Korean, Portuguese, Russian, Spanish, ChineseSimplified, ChineseTraditional, Unknown }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string message, LogType type) => logMessageReceived?.Invoke(message, "", type);

        /// <summary>Stand-in setting: false runs the scripts as in edit mode.</summary>
        public static bool isPlaying { get; set; } = true;
        /// <summary>
        /// Unity gives the project's version setting; this stub reads an environment variable and
        /// falls back to 1.0.
        /// </summary>
        public static string version => Environment.GetEnvironmentVariable("APP_VERSION") ?? "1.0";
        /// <summary>
        /// This stub only stores the value, while Unity uses it to cap the frame rate.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        /// <summary>
        /// Unity's property is read-only and fixed per platform; this stub lets tests point it at
        /// their own folder.
        /// </summary>
        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Path.Combine(Path.GetTempPath(), "persistent-data");

        /// <summary>The OS user interface language, by its English name.</summary>
        public static SystemLanguage systemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture;
                var neutral = culture.IsNeutralCulture ? culture : culture.Parent;
                if (neutral.Name.StartsWith("zh"))
                    return neutral.Name == "zh-Hant" ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                // This enum holds far fewer languages than Unity's, so a language such as Dutch
                // gives Unknown here and not its own value.
                return Enum.TryParse(neutral.EnglishName, out SystemLanguage language) ? language : SystemLanguage.Unknown;
            }
        }
    }

    public static class Screen
    {
        public static int width { get; private set; }
        public static int height { get; private set; }
        public static bool fullScreen { get; private set; }

        /// <summary>
        /// This stub only records the values, while Unity also resizes the window.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }

    /// <summary>Kept in one JSON file under Application.persistentDataPath.</summary>
    public static class PlayerPrefs
    {
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Read() => File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new();

        public static string GetString(string key, string defaultValue = "") => Read().TryGetValue(key, out var value) ? value : defaultValue;

        public static void SetString(string key, string value)
        {
            var prefs = Read();
            prefs[key] = value;
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(prefs));
        }
    }

    /// <summary>Sprites are the image files under the Resources folder shipped beside the program.</summary>
    public static class Resources
    {
        /// <summary>
        /// Unity loads the packed asset; this stub only checks that a file with that name, with any
        /// extension, exists under Resources beside the program, and then returns a new empty
        /// object carrying that name.
        /// </summary>
        public static T Load<T>(string path) where T : Object, new()
        {
            var file = Path.Combine(AppContext.BaseDirectory, "Resources", path);
            var dir = Path.GetDirectoryName(file);
            if (!Directory.Exists(dir) || Directory.GetFiles(dir, Path.GetFileName(file) + ".*").Length == 0) return null;
            return new T { name = Path.GetFileName(file) };
        }
    }

    public static class Time
    {
        public static int frameCount { get; internal set; }
        /// <summary>
        /// This stub always gives 1/60 of a second, while Unity gives the measured time of the last
        /// frame.
        /// </summary>
        public static float deltaTime => 1f / 60;
    }

    public static class Mathf
    {
        public static int Clamp(int value, int min, int max) => Math.Clamp(value, min, max);
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);
    }

    public static class Random
    {
        static readonly System.Random random = new();
        public static int Range(int minInclusive, int maxExclusive) => random.Next(minInclusive, maxExclusive);
    }

    public struct Vector2Int
    {
        public int x, y;
        public Vector2Int(int x, int y) { this.x = x; this.y = y; }
        public override string ToString() => $"({x}, {y})";
    }

    public struct Vector3
    {
        public float x, y, z;
        public static Vector3 one => new(1, 1, 1);
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent<T0>
    {
        UnityAction<T0> calls;
        public void AddListener(UnityAction<T0> call) => calls += call;
        public void RemoveListener(UnityAction<T0> call) => calls -= call;
        public void Invoke(T0 arg0) => calls?.Invoke(arg0);
    }
}
