// Stand-in for Unity's engine (UnityEngine): the player loop that Unity runs for the scripts
// (scene loads, Awake/Start/Update, coroutines, destruction, the simulated clock). The console
// player drives it. Not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public const double FrameSeconds = 0.02;

        public static TextWriter Out = Console.Out;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<GameObject> destroyQueue = new List<GameObject>();
        static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        static bool loading;
        static int loadCount;
        internal static long frame;
        internal static string activeScene = string.Empty;

        public static bool Paused { get; private set; }
        public static bool HasQuit { get; private set; }
        public static string ActiveScene { get { return activeScene; } }

        internal static double time { get { return frame * FrameSeconds; } }

        // Forgets every object, scene and coroutine, as a new start of the program would.
        public static void Reset(string prefsPath, int seed)
        {
            foreach (GameObject go in objects) go.destroyed = true;
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            scenes.Clear();
            keysDown.Clear();
            loading = false;
            loadCount = 0;
            frame = 0;
            activeScene = string.Empty;
            Paused = false;
            HasQuit = false;
            PlayerPrefs.Open(prefsPath);
            Caching.folder = prefsPath + ".cache";
            Random.InitState(seed);
            Camera.main = Prefab(new GameObject("Main Camera")).AddComponent<Camera>();
        }

        public static void RegisterScene(string sceneName, Action builder)
        {
            scenes[sceneName] = builder;
        }

        // Takes an object out of the scenes: an asset that Instantiate copies.
        public static GameObject Prefab(GameObject go)
        {
            go.prefab = true;
            foreach (Transform child in go.transform) Prefab(child.gameObject);
            return go;
        }

        public static void PressKey(KeyCode key)
        {
            keysDown.Add(key);
        }

        internal static IEnumerable<GameObject> LiveObjects()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.prefab) yield return go;
        }

        public static IEnumerable<GameObject> Roots()
        {
            foreach (GameObject go in LiveObjects())
                if (go.transform.parent == null) yield return go;
        }

        internal static void Register(GameObject go)
        {
            go.sceneLoad = loadCount;
            objects.Add(go);
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                behaviours.Add(mb);
                if (!loading && c.gameObject.activeInHierarchy) Awake(mb);
            }
        }

        static void Awake(MonoBehaviour mb)
        {
            if (mb.awoken || mb.destroyed) return;
            mb.awoken = true;
            Invoke(mb, "Awake");
        }

        internal static void Activated(GameObject go)
        {
            if (loading) return;
            foreach (Component c in go.components.ToArray())
                if (c is MonoBehaviour mb && go.activeInHierarchy) Awake(mb);
            foreach (Transform child in go.transform)
                if (child.gameObject.activeInHierarchy) Activated(child.gameObject);
        }

        // Coroutines end when their object leaves the hierarchy's active part.
        internal static void Deactivated(GameObject go)
        {
            foreach (Coroutine co in coroutines)
                if (!co.done && IsWithin(co.owner.transform, go.transform)) co.done = true;
        }

        static bool IsWithin(Transform t, Transform ancestor)
        {
            for (; t != null; t = t.parent)
                if (t == ancestor) return true;
            return false;
        }

        internal static void Destroy(Object obj, bool immediate)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                if (immediate) DestroyNow(go);
                else destroyQueue.Add(go);
            }
            else if (obj is Component c)
            {
                // A component is removed at once here and the immediate flag is ignored, whereas
                // Unity's Destroy on a component is delayed until after the current Update loop.
                c.destroyed = true;
                c.gameObject.components.Remove(c);
            }
            else
            {
                obj.destroyed = true;
            }
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            foreach (Transform child in go.transform) DestroyNow(child.gameObject);
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Coroutine co in coroutines)
                if (co.owner.gameObject == null) co.done = true;
            go.transform.SetParent(null);
        }

        internal static T Instantiate<T>(T original, Transform parent) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (Object copy in map.Values)
                if (copy is Component c && !(c is Transform)) Remap(c, map);
            clone.transform.SetParent(parent);
            if (clone.activeInHierarchy) Activated(clone);
            return (T)map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.activeSelfValue = source.activeSelfValue;
            var from = (RectTransform)source.transform;
            var to = (RectTransform)go.transform;
            to.localPosition = from.localPosition;
            to.localScale = from.localScale;
            to.localRotation = from.localRotation;
            to.anchoredPosition = from.anchoredPosition;
            map[source] = go;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is Transform) continue;
                var copy = (Component)c.CloneShallow();
                copy.owner = go;
                if (copy is MonoBehaviour mb)
                {
                    mb.awoken = false;
                    mb.started = false;
                    behaviours.Add(mb);
                }
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform)
                CloneTree(child.gameObject, map).transform.SetParent(to);
            return go;
        }

        // Points a copy's references into the copied hierarchy, as Unity does.
        static void Remap(Component c, Dictionary<Object, Object> map)
        {
            for (Type t = c.GetType(); t != typeof(Component); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object v = f.GetValue(c);
                    if (v is Object o && map.TryGetValue(o, out Object n)) f.SetValue(c, n);
                }
            }
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && m.GetParameters().Length <= 1) { found = m; break; }
            methods[(type, name)] = found;
            return found;
        }

        internal static void Call(object target, MethodInfo m, object[] args)
        {
            try
            {
                m.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                LogException(e.InnerException);
            }
            catch (Exception e)
            {
                LogException(e);
            }
        }

        static void Invoke(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return;
            Call(mb, m, m.GetParameters().Length == 0 ? null : args);
        }

        internal static void LogException(Exception e)
        {
            string at = string.Empty;
            if (e.StackTrace != null)
            {
                string first = e.StackTrace.Split('\n')[0].Trim();
                at = " (" + first + ")";
            }
            Out.WriteLine("[exception] " + e.GetType().Name + ": " + e.Message + at);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string name)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Out.WriteLine("[error] Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine, name);
            coroutines.Add(co);
            co.Step();
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in coroutines)
                if (co.owner == owner && co.name == name) co.done = true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (co.owner == null || !co.owner.gameObject.activeInHierarchy) { co.done = true; continue; }
                if (co.Ready(endOfFrame)) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
        }

        public static void LoadScene(string sceneName)
        {
            if (!scenes.TryGetValue(sceneName, out Action builder))
            {
                Out.WriteLine("[error] Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (GameObject root in new List<GameObject>(Roots()))
                if (!root.persistent) DestroyNow(root);
            activeScene = sceneName;
            loadCount++;
            Out.WriteLine("[scene] " + sceneName);
            loading = true;
            try
            {
                builder();
            }
            finally
            {
                loading = false;
            }
            foreach (GameObject go in objects.ToArray())
            {
                if (go.sceneLoad != loadCount || !go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && go.activeInHierarchy) Awake(mb);
            }
        }

        internal static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation(sceneName);
            pendingLoads.Add(op);
            return op;
        }

        // One frame: pending scene activation, Start, Update, coroutines, end of frame.
        public static void Frame()
        {
            if (HasQuit || Paused) return;
            frame++;
            // A pending async load completes within a single frame once allowSceneActivation is
            // true, and only the oldest one per frame; in Unity the load proceeds in the
            // background over several frames.
            if (pendingLoads.Count > 0 && pendingLoads[0].allowSceneActivation)
            {
                AsyncOperation op = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadScene(op.sceneName);
                op.isDone = true;
            }
            foreach (MonoBehaviour mb in Running())
            {
                if (mb.started) continue;
                mb.started = true;
                Invoke(mb, "Start");
            }
            foreach (MonoBehaviour mb in Running())
                if (mb.started) Invoke(mb, "Update");
            RunCoroutines(false);
            RunCoroutines(true);
            foreach (GameObject go in destroyQueue.ToArray()) DestroyNow(go);
            destroyQueue.Clear();
            behaviours.RemoveAll(b => b.destroyed);
            keysDown.Clear();
        }

        static List<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (MonoBehaviour mb in behaviours)
                if (!mb.destroyed && mb.awoken && mb.enabled && mb.gameObject.activeInHierarchy) list.Add(mb);
            return list;
        }

        public static void RunFor(double seconds)
        {
            long frames = (long)Math.Round(seconds / FrameSeconds);
            for (long i = 0; i < frames && !HasQuit; i++) Frame();
        }

        public static void SendToAll(string method, params object[] args)
        {
            foreach (MonoBehaviour mb in Running()) Invoke(mb, method, args);
        }

        public static void Pause(bool pause)
        {
            if (pause == Paused || HasQuit) return;
            Paused = false;
            SendToAll("OnApplicationPause", pause);
            Paused = pause;
        }

        internal static void Quit()
        {
            if (HasQuit) return;
            SendToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            HasQuit = true;
        }
    }
}
