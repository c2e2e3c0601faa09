// Stands in for the Unity engine: Resources over registered prefabs and the files under Resources/,
// the asset types, input, camera and screen, saved preferences, JSON, and the components that only
// record what they were told (audio, particles, animators, sprites, meshes).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static readonly Dictionary<Type, string> extensions = new Dictionary<Type, string>
        {
            [typeof(TextAsset)] = ".txt", [typeof(Sprite)] = ".png", [typeof(AudioClip)] = ".wav", [typeof(RuntimeAnimatorController)] = ".controller",
        };
        public static string root = Path.Combine(AppContext.BaseDirectory, "Resources");

        internal static void Reset() { prefabs.Clear(); cache.Clear(); }

        /// <summary>The start registers each prefab as the code that builds one copy.</summary>
        public static void Register(string path, Func<GameObject> build) => prefabs[path] = build;

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type type)
        {
            if (prefabs.TryGetValue(path, out Func<GameObject> build))
            {
                if (!cache.TryGetValue(path, out Object asset))
                {
                    Engine.buildingAsset++;
                    try { asset = build(); }
                    finally { Engine.buildingAsset--; }
                    ((GameObject)asset).builder = build;
                    cache[path] = asset;
                }
                var go = (GameObject)asset;
                return type.IsAssignableFrom(typeof(GameObject)) ? go : typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
            }
            foreach (var ext in extensions.Where(e => type.IsAssignableFrom(e.Key)))
            {
                string file = Path.Combine(root, path + ext.Value);
                if (!File.Exists(file)) continue;
                if (!cache.TryGetValue(file, out Object asset))
                    cache[file] = asset = LoadFile(ext.Key, file);
                return asset;
            }
            return null;
        }

        static Object LoadFile(Type type, string file)
        {
            string name = Path.GetFileNameWithoutExtension(file);
            if (type == typeof(TextAsset)) return new TextAsset { name = name, text = File.ReadAllText(file) };
            if (type == typeof(AudioClip)) return new AudioClip { name = name };
            if (type == typeof(RuntimeAnimatorController)) return new RuntimeAnimatorController { name = name };
            byte[] png = File.ReadAllBytes(file);
            int Read(int at) => png[at] << 24 | png[at + 1] << 16 | png[at + 2] << 8 | png[at + 3];
            return new Sprite { name = name, rect = new Rect(0, 0, Read(16), Read(20)) };
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            if (Load(path, typeof(T)) is T asset) return new[] { asset };
            string prefix = path.TrimEnd('/') + "/";
            IEnumerable<string> files = Directory.Exists(Path.Combine(root, path))
                ? Directory.GetFiles(Path.Combine(root, path), "*", SearchOption.AllDirectories).Select(f => Path.ChangeExtension(Path.GetRelativePath(root, f), null).Replace('\\', '/'))
                : Enumerable.Empty<string>();
            return prefabs.Keys.Where(k => k.StartsWith(prefix)).OrderBy(k => k, StringComparer.Ordinal).Concat(files.OrderBy(f => f, StringComparer.Ordinal))
                .Distinct().Select(p => Load(p, typeof(T)) as T).Where(a => a != null).ToArray();
        }

        /// <summary>
        /// Does nothing in this stub, and the asset stays cached, so a later Load returns the same
        /// object; Unity's UnloadAsset frees the asset from memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
    }

    public class TextAsset : Object { public string text { get; internal set; } }
    public class AudioClip : Object { }
    public class RuntimeAnimatorController : Object { }
    public class Mesh : Object { }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }

    /// <summary>A picture read from a PNG's header: its size at 100 pixels per unit.</summary>
    public class Sprite : Object
    {
        public Rect rect { get; internal set; }
        /// <summary>
        /// Always 100 in this stub, whereas Unity takes it from the sprite's import settings.
        /// </summary>
        public float pixelsPerUnit => 100f;
        public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));
    }

    public enum KeyCode { None, Space, Escape, R, UpArrow, DownArrow, LeftArrow, RightArrow }

    public static class Input
    {
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly bool[] buttons = new bool[3], buttonsDown = new bool[3], buttonsUp = new bool[3];
        /// <summary>
        /// Settable here so the pointer can be moved; Unity's Input.mousePosition is read-only.
        /// </summary>
        public static Vector3 mousePosition { get; set; }

        internal static void Reset()
        {
            keys.Clear();
            Array.Clear(buttons); Array.Clear(buttonsDown); Array.Clear(buttonsUp);
            mousePosition = new Vector3(Screen.width / 2, Screen.height / 2, 0);
        }

        internal static void EndFrame() { Array.Clear(buttonsDown); Array.Clear(buttonsUp); }

        /// <summary>The start presses and releases keys and buttons; a button's Down and Up last one frame.</summary>
        public static void SetKey(KeyCode key, bool held)
        {
            if (held) keys.Add(key);
            else keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool held)
        {
            if (held != buttons[button]) (held ? buttonsDown : buttonsUp)[button] = true;
            buttons[button] = held;
        }

        public static bool GetKey(KeyCode key) => keys.Contains(key);
        public static bool GetMouseButton(int button) => buttons[button];
        public static bool GetMouseButtonDown(int button) => buttonsDown[button];
        public static bool GetMouseButtonUp(int button) => buttonsUp[button];

        /// <summary>
        /// Only the arrow keys feed these axes here, whereas Unity's default input settings also
        /// map A/D, W/S and joysticks.
        /// </summary>
        public static float GetAxisRaw(string axis) => axis switch
        {
            "Horizontal" => (GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.LeftArrow) ? 1 : 0),
            "Vertical" => (GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.DownArrow) ? 1 : 0),
            _ => throw new ArgumentException("Input Axis " + axis + " is not setup."),
        };
    }

    public static class Screen
    {
        /// <summary>
        /// Plain fields here, reset to 800 by 450; in Unity they are read-only and report the real
        /// window size.
        /// </summary>
        public static int width = 800, height = 450;
    }

    /// <summary>A perspective camera looking along its transform's forward.</summary>
    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;

        public static Camera main => Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
            .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);

        float TanY => (float)Math.Tan(fieldOfView * Math.PI / 360);
        float Aspect => (float)Screen.width / Screen.height;

        Vector3 Direction(float viewX, float viewY) => transform.TransformDirection(new Vector3((viewX * 2 - 1) * TanY * Aspect, (viewY * 2 - 1) * TanY, 1));

        public Ray ScreenPointToRay(Vector3 pos) => new Ray(transform.position, Direction(pos.x / Screen.width, pos.y / Screen.height));
        public Vector3 ScreenToWorldPoint(Vector3 pos) => transform.position + Direction(pos.x / Screen.width, pos.y / Screen.height) * pos.z;
        public Vector3 ViewportToWorldPoint(Vector3 pos) => transform.position + Direction(pos.x, pos.y) * pos.z;

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 v = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            return new Vector3((v.x / (v.z * TanY * Aspect) + 1) / 2 * Screen.width, (v.y / (v.z * TanY) + 1) / 2 * Screen.height, v.z);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1f;
        public bool loop;
        public bool isPlaying { get; private set; }
        /// <summary>What the last one-shot played.</summary>
        public AudioClip lastOneShot { get; private set; }

        /// <summary>
        /// Here isPlaying stays true until Stop, since a clip has no length; in Unity a clip that
        /// does not loop stops when it ends.
        /// </summary>
        public void Play() => isPlaying = clip != null;
        public void Stop() => isPlaying = false;
        /// <summary>
        /// Only records the clip and ignores volumeScale, whereas Unity plays the clip on the
        /// source.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => lastOneShot = clip;
    }

    /// <summary>Plays for main.duration seconds after Play, unless it loops.</summary>
    public class ParticleSystem : Component
    {
        public struct MainModule
        {
            internal ParticleSystem system;
            public float duration { get => system.duration; set => system.duration = value; }
            public bool loop { get => system.loop; set => system.loop = value; }
        }

        float duration = 1f;
        bool loop, playing;
        double startedAt;
        public Color startColor = Color.white;
        public MainModule main => new MainModule { system = this };
        public bool isPlaying => playing && (loop || Time.timeAsDouble - startedAt < duration);

        public void Play() { playing = true; startedAt = Time.timeAsDouble; }
        public void Stop() => playing = false;
    }

    public class Animator : Behaviour
    {
        public RuntimeAnimatorController runtimeAnimatorController;
        /// <summary>Every trigger set, in order.</summary>
        public List<string> triggers { get; } = new List<string>();
        readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

        /// <summary>
        /// Triggers and bools are only recorded and no state machine runs, unlike Unity's Animator.
        /// </summary>
        public void SetTrigger(string name) => triggers.Add(name);
        public void SetBool(string name, bool value) => bools[name] = value;
        public bool GetBool(string name) => bools.TryGetValue(name, out bool v) && v;
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshFilter : Component
    {
        /// <summary>
        /// A plain field here; in Unity, reading MeshFilter.mesh can return a new copy of a shared
        /// mesh.
        /// </summary>
        public Mesh mesh;
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        internal static void Reset() => values = null;

        public static void SetString(string key, string value) => Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out string v) ? v : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteAll() => Values.Clear();
        /// <summary>
        /// Only Save writes the file here; Unity also writes preferences to disk when the
        /// application quits.
        /// </summary>
        public static void Save()
        {
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>Public and [SerializeField] instance fields, as Unity serializes them.</summary>
    public static class JsonUtility
    {
        static IEnumerable<FieldInfo> Fields(Type type) => type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
            .Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)));

        public static string ToJson(object obj)
        {
            var node = new JsonObject();
            // Only the top level goes through Fields. A value that is a class or struct is written
            // by System.Text.Json, which by default takes public properties and skips fields.
            // Unity instead writes that object's serializable fields.
            foreach (FieldInfo f in Fields(obj.GetType())) node[f.Name] = JsonSerializer.SerializeToNode(f.GetValue(obj), f.FieldType);
            return node.ToJsonString();
        }

        public static T FromJson<T>(string json)
        {
            object obj = Activator.CreateInstance(typeof(T), true);
            JsonObject node = JsonNode.Parse(json).AsObject();
            foreach (FieldInfo f in Fields(typeof(T)))
                if (node.TryGetPropertyValue(f.Name, out JsonNode value)) f.SetValue(obj, value.Deserialize(f.FieldType));
            return (T)obj;
        }
    }
}
