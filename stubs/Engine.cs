// Stand-in for Unity's player loop and scene loading (UnityEngine.SceneManagement): Awake, Start,
// Update, coroutines and Time. Engine is what the host (example/) and the tests call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Advertisements;
using UnityStandardAssets.CrossPlatformInput;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<Object> doomed = new List<Object>();
        internal static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static AsyncOperation loading;
        internal static bool building;
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        public static string scene { get; private set; }
        public static bool quitting { get; internal set; }

        /// <summary>Registers a scene: the builder makes its objects and sets their references.</summary>
        public static void AddScene(string name, Action build) => scenes[name] = build;

        /// <summary>Starts over with no objects, and with the files (progress, settings) in folder.</summary>
        public static void Reset(string folder)
        {
            foreach (GameObject go in objects.ToList()) go.Kill();
            routines.Clear();
            doomed.Clear();
            loading = null;
            scene = null;
            quitting = false;
            Time.timeScale = 1;
            Time.time = Time.deltaTime = 0;
            Time.frameCount = 0;
            Application.targetFrameRate = -1;
            Application.dataPath = Application.persistentDataPath = folder;
            PlayerPrefs.Forget();
            Advertisement.isInitialized = false;
            GooglePlayGames.PlayGamesPlatform.Forget();
            CrossPlatformInputManager.axes.Clear();
            RenderTexture.active = null;
        }

        /// <summary>The live components of the type on active objects, enabled ones, in the order made.</summary>
        public static IEnumerable<Component> Active(Type type) =>
            objects.Where(o => !o.asset && o.activeInHierarchy).SelectMany(o => o.components)
                .Where(c => type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)).ToList();

        /// <summary>Marks the object and its children as a prefab: an asset, with no life cycle.</summary>
        public static GameObject Prefab(GameObject go)
        {
            go.asset = true;
            foreach (Transform child in go.transform.children) Prefab(child.gameObject);
            return go;
        }

        /// <summary>One frame at Application.targetFrameRate (30 when unset).</summary>
        public static void Frame()
        {
            SwitchScene();
            Time.frameCount++;
            // Unlike Unity, where deltaTime is the real time a frame took, each frame here
            // advances by exactly timeScale over the target rate: at 60 frames per second with
            // timeScale 1 that is 1/60 of a second.
            Time.deltaTime = Time.timeScale / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 30);
            Time.time += Time.deltaTime;
            List<MonoBehaviour> live = objects.SelectMany(o => o.components).OfType<MonoBehaviour>().ToList();
            foreach (MonoBehaviour b in live)
                if (Running(b) && !b.started)
                {
                    b.started = true;
                    Call(b, "Start");
                }
            foreach (MonoBehaviour b in live)
                if (Running(b) && b.started) Call(b, "Update");
            Resume(false);
            Resume(true);
            foreach (Object o in doomed.ToList()) Object.DestroyImmediate(o);
            doomed.Clear();
            SwitchScene();
        }

        static bool Running(MonoBehaviour b) => b && b.awoken && b.enabled && b.gameObject.activeInHierarchy;

        internal static void Awake(Component c)
        {
            if (building || c.gameObject.asset || c.awoken) return;
            c.awoken = true;
            Call(c, "Awake");
        }

        /// <summary>Calls a method by name, private ones too; false when the target has none.</summary>
        public static bool Call(object target, string method, params object[] args)
        {
            MethodInfo m = Method(target.GetType(), method, args.Length);
            if (m == null) return false;
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                // Unlike Unity, which logs an exception thrown by a script callback and goes on
                // with the frame, this stub rethrows it with its original trace, so the frame
                // stops there and the caller sees the exception.
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
            }
            return true;
        }

        public static MethodInfo Method(Type type, string name, int count)
        {
            if (methods.TryGetValue((type, name, count), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == count);
            return methods[(type, name, count)] = m;
        }

        static void Resume(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToList())
            {
                if (!routines.Contains(c)) continue;
                if (!c.owner || !c.owner.gameObject.activeInHierarchy)
                {
                    routines.Remove(c);
                    continue;
                }
                bool later = !endOfFrame && c.frame < Time.frameCount;
                bool ready = c.wait switch
                {
                    WaitForEndOfFrame _ => endOfFrame,
                    WaitForSeconds _ => later && Time.time >= c.until,
                    AsyncOperation a => later && a.isDone,
                    _ => later
                };
                if (ready) Advance(c);
            }
        }

        internal static void Advance(Coroutine c)
        {
            if (!c.routine.MoveNext())
            {
                routines.Remove(c);
                return;
            }
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
        }

        static void SwitchScene()
        {
            if (loading == null || !loading.allowSceneActivation) return;
            AsyncOperation op = loading;
            loading = null;
            foreach (GameObject go in objects.ToList())
                if (!go.transform.root.gameObject.kept) go.Kill();
            building = true;
            try
            {
                scenes[op.scene]();
            }
            finally
            {
                building = false;
            }
            scene = op.scene;
            foreach (GameObject go in objects.Where(o => o.transform.parent == null).ToList()) go.Activated();
            op.isDone = true;
        }
    }

    public sealed class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object wait;
        internal int frame;
        internal float until;
    }

    public sealed class WaitForSeconds
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public sealed class WaitForEndOfFrame { }

    public class AsyncOperation
    {
        internal string scene;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static int frameCount { get; internal set; }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => LoadSceneAsync(sceneName);

        /// <summary>The switch comes at a frame's end once allowSceneActivation is true.</summary>
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            // Unlike Unity, which logs an error and returns null for a scene it cannot load, this
            // stub throws ArgumentException.
            if (!Engine.scenes.ContainsKey(sceneName)) throw new ArgumentException("No scene named " + sceneName);
            return Engine.loading = new AsyncOperation { scene = sceneName };
        }
    }
}
