// Stands in for the Unity engine: the frame loop, messages, coroutines, destroys, scenes and time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>What Unity's player loop does; the start (player/) calls Reset once and Frame per frame.</summary>
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Routine> routines = new List<Routine>();
        internal static List<(Object obj, double at)> destroyQueue = new List<(Object, double)>();
        internal static int suspend, buildingAsset;
        static List<GameObject> built = new List<GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        public static bool quit;

        /// <summary>Forgets every object, asset, scene, input and saved preference read so far.</summary>
        public static void Reset()
        {
            foreach (GameObject go in objects.ToList()) DestroyNow(go);
            objects.Clear(); routines.Clear(); destroyQueue.Clear(); built.Clear();
            suspend = buildingAsset = 0;
            quit = false;
            Screen.width = 800; Screen.height = 450;
            Time.Reset(); Input.Reset(); Resources.Reset(); PlayerPrefs.Reset(); SceneManager.Reset();
        }

        internal static void Register(GameObject go)
        {
            objects.Add(go);
            if (suspend > 0) built.Add(go);
        }

        /// <summary>Builds objects as a scene or prefab does: Awake runs once all of them exist.</summary>
        internal static T Build<T>(Func<T> build)
        {
            suspend++;
            try { return build(); }
            finally
            {
                if (--suspend == 0)
                {
                    List<GameObject> list = built.ToList();
                    built.Clear();
                    foreach (GameObject go in list) ActiveChanged(go);
                }
            }
        }

        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion rotation) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source?.builder == null) throw new ArgumentException("Instantiate: " + original + " is not a registered prefab");
            GameObject copy = Build(() =>
            {
                GameObject go = source.builder();
                go.builder = source.builder;
                go.name = source.name + "(Clone)";
                if (parent != null) go.transform.SetParent(parent, false);
                if (position.HasValue) { go.transform.position = position.Value; go.transform.rotation = rotation; }
                return go;
            });
            return original is GameObject ? (T)(Object)copy : (T)(Object)copy.GetComponent(original.GetType());
        }

        internal static void Awaken(MonoBehaviour mb)
        {
            mb.awoken = true;
            Send(mb, "Awake");
        }

        /// <summary>Runs Awake for what became active, and stops the coroutines of what did not.</summary>
        internal static void ActiveChanged(GameObject go)
        {
            if (suspend > 0 || go.isAsset) return;
            if (!go.activeInHierarchy)
            {
                routines.RemoveAll(r => !r.owner.gameObject.activeInHierarchy);
                return;
            }
            foreach (Transform t in go.transform.Descendants())
                if (t.gameObject.activeInHierarchy)
                    foreach (MonoBehaviour mb in t.gameObject.GetComponents<MonoBehaviour>())
                        if (!mb.awoken && mb.gameObject.activeInHierarchy) Awaken(mb);
        }

        static void Send(MonoBehaviour mb, string message)
        {
            Type type = mb.GetType();
            if (!messages.TryGetValue((type, message), out MethodInfo method))
            {
                for (Type t = type; method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[(type, message)] = method;
            }
            if (method == null) return;
            try { method.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        static bool Live(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        /// <summary>One frame of 1/60 s: Start, FixedUpdate, Update, coroutines, 2D bodies, scene loads, destroys.</summary>
        public static void Frame()
        {
            Time.Advance();
            List<MonoBehaviour> list = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
            foreach (MonoBehaviour mb in list)
                if (!mb.started && mb.awoken && Live(mb)) { mb.started = true; Send(mb, "Start"); }
            // FixedUpdate runs exactly once per frame here, whereas Unity runs it on its own fixed
            // timestep, zero or more times per frame.
            foreach (MonoBehaviour mb in list) if (mb.started && Live(mb)) Send(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in list) if (mb.started && Live(mb)) Send(mb, "Update");
            foreach (Routine r in routines.ToList())
                if (routines.Contains(r) && r.Ready()) Step(r);
            // Bodies move here after Update and coroutines, by velocity times deltaTime only.
            // Unity's physics steps right after FixedUpdate, before Update, and can also apply
            // gravity, drag and collisions.
            foreach (Rigidbody2D body in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<Rigidbody2D>()).ToList())
                body.transform.position += (Vector3)(body.velocity * Time.deltaTime);
            SceneManager.Update();
            foreach (var item in destroyQueue.ToList())
                if (item.at <= Time.timeAsDouble + 1e-6)
                {
                    destroyQueue.Remove(item);
                    DestroyNow(item.obj);
                }
            Input.EndFrame();
        }

        /// <summary>
        /// Sends no OnDisable or OnDestroy, whereas Unity sends both to the scripts of a destroyed
        /// object.
        /// </summary>
        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                go.transform.parentTransform?.children.Remove(go.transform);
                go.transform.parentTransform = null;
                foreach (Component c in go.components) c.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                c.gameObject.components.Remove(c);
            }
            obj.destroyed = true;
            routines.RemoveAll(r => r.owner.destroyed);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var r = new Routine { owner = owner };
            r.stack.Push(routine);
            if (Step(r)) routines.Add(r);
            return r;
        }

        /// <summary>Runs a coroutine to its next yield; false when it has ended.</summary>
        static bool Step(Routine r)
        {
            while (r.stack.Count > 0)
            {
                IEnumerator top = r.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); more = false; r.stack.Clear(); }
                if (!more) { if (r.stack.Count > 0) r.stack.Pop(); continue; }
                if (top.Current is IEnumerator nested) { r.stack.Push(nested); continue; }
                r.Wait(top.Current);
                return true;
            }
            r.done = true;
            routines.Remove(r);
            return false;
        }
    }

    public class YieldInstruction { }

    public class Coroutine : YieldInstruction { }

    internal class Routine : Coroutine
    {
        public MonoBehaviour owner;
        public Stack<IEnumerator> stack = new Stack<IEnumerator>();
        public bool done;
        object waitFor;
        int frame;
        double resumeAt;

        public void Wait(object y)
        {
            waitFor = y;
            frame = Time.frameCount;
            if (y is WaitForSeconds w) resumeAt = Time.timeAsDouble + w.seconds;
        }

        public bool Ready() => frame < Time.frameCount && waitFor switch
        {
            WaitForSeconds _ => Time.timeAsDouble + 1e-6 >= resumeAt,
            AsyncOperation op => op.isDone,
            Routine other => other.done,
            _ => true,
        };
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float deltaTime { get; private set; }
        public static float time => (float)timeAsDouble;
        public static double timeAsDouble { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Reset() { timeScale = 1f; deltaTime = 0; timeAsDouble = 0; frameCount = 0; }
        internal static void Advance()
        {
            // Every frame lasts exactly 1/60 s of game time, scaled by timeScale, whereas Unity
            // uses the real time the frame took.
            deltaTime = timeScale / 60f;
            timeAsDouble += deltaTime;
            frameCount++;
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception e) => Console.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + " at " + e.StackTrace?.Split('\n').FirstOrDefault()?.Trim());
    }

    public static class Application
    {
        static string dataPath;
        /// <summary>A folder under $HOME unless set (tests set their own).</summary>
        public static string persistentDataPath
        {
            get => dataPath ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".puzzle-game");
            set => dataPath = value;
        }
        /// <summary>
        /// Only sets Engine.quit, whereas in a Unity player Quit closes the application.
        /// </summary>
        public static void Quit() => Engine.quit = true;
    }

    public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad }

    [AttributeUsage(AttributeTargets.Method)]
    public class RuntimeInitializeOnLoadMethodAttribute : Attribute
    {
        public RuntimeInitializeLoadType loadType;
        public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType = RuntimeInitializeLoadType.AfterSceneLoad) { this.loadType = loadType; }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public class RequireComponent : Attribute
    {
        public Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class SerializeField : Attribute { }
    public class HideInInspector : Attribute { }
    public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
    public class TextAreaAttribute : Attribute { public TextAreaAttribute(int minLines = 3, int maxLines = 3) { } }
    public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    public class SpaceAttribute : Attribute { public SpaceAttribute(float height = 8) { } }
    public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<AsyncOperation> loading = new List<AsyncOperation>();
        static readonly Dictionary<AsyncOperation, string> names = new Dictionary<AsyncOperation, string>();
        static string active = "";

        internal static void Reset() { builders.Clear(); loading.Clear(); names.Clear(); active = ""; }

        /// <summary>The start registers what each scene holds.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        public static Scene GetActiveScene() => new Scene { name = active };

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            // Progress starts at 0.9, and the whole scene is built during the next Frame's
            // SceneManager.Update. Unity loads over several frames and holds at 0.9 only while
            // allowSceneActivation is false.
            var op = new AsyncOperation { progress = 0.9f };
            names[op] = sceneName;
            loading.Add(op);
            return op;
        }

        /// <summary>Loads at once: what the start does for the first scene.</summary>
        public static void LoadScene(string sceneName)
        {
            // Destroys the old scene and builds the new one at once, whereas Unity's LoadScene
            // completes in the next frame.
            foreach (GameObject go in Engine.objects.Where(o => o.transform.parent == null && !o.keepOnLoad).ToList()) Engine.DestroyNow(go);
            active = sceneName;
            Engine.Build(() => { builders[sceneName](); return 0; });
        }

        internal static void Update()
        {
            foreach (AsyncOperation op in loading.Where(o => o.allowSceneActivation).ToList())
            {
                loading.Remove(op);
                LoadScene(names[op]);
                op.progress = 1f;
                op.isDone = true;
            }
        }
    }
}
