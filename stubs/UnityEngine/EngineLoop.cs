// A plain stand-in for the Unity engine: EngineLoop runs the scripts' life cycle frame by frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;

namespace UnityEngine
{
    public static class EngineLoop
    {
        const float step = 0.02f;
        // Scene name -> the code that builds it, in build order (the index is Application.loadedLevel).
        public static readonly OrderedDictionary<string, Action> Scenes = new OrderedDictionary<string, Action>();
        // Resources.Load name -> the code that builds the prefab.
        public static readonly Dictionary<string, Func<GameObject>> Prefabs = new Dictionary<string, Func<GameObject>>();
        // What happened, for a test to read.
        public static readonly List<AudioClip> Played = new List<AudioClip>();
        public static readonly List<string> OpenedURLs = new List<string>();
        public static readonly List<Exception> Errors = new List<Exception>();
        public static bool QuitRequested;

        internal class Call
        {
            internal MonoBehaviour mb; internal string method; internal float time, repeat;
            internal Call(MonoBehaviour mb, string method, float time, float repeat) { this.mb = mb; this.method = method; this.time = time; this.repeat = repeat; }
        }
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Call> invokes = new List<Call>();
        internal static readonly List<(MonoBehaviour mb, IEnumerator it)> coroutines = new List<(MonoBehaviour, IEnumerator)>();
        internal static readonly List<(Object obj, float time)> doomed = new List<(Object, float)>();
        internal static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>();
        internal static string sceneToLoad;
        static bool building;
        static GameObject hovered;
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

        public static void Frame()
        {
            Input.NextFrame();
            foreach (var mb in Live()) if (!mb.started && Runs(mb)) { mb.started = true; Send(mb, "Start"); }
            Each("FixedUpdate");
            Each("Update");
            foreach (var c in invokes.Where(c => c.time <= Time.time).ToList())
            {
                if (c.repeat < 0 || c.mb.destroyed) invokes.Remove(c); else c.time += c.repeat;
                if (!c.mb.destroyed && !Send(c.mb, c.method)) Debug.Log("Trying to Invoke method: " + c.mb.GetType().Name + "." + c.method + " couldn't be called.");
            }
            foreach (var c in coroutines.ToList())
                if (c.mb.destroyed || !c.mb.gameObject.activeInHierarchy) coroutines.Remove(c);
                else if (!(c.it.Current is WWW w) || w.isDone) { coroutines.Remove(c); Step(c.mb, c.it); }
            Each("LateUpdate");
            Each("OnGUI");
            Mouse();
            foreach (var d in doomed.Where(d => d.time <= Time.time).ToList()) { doomed.Remove(d); Kill(d.obj); }
            if (sceneToLoad != null) Load();
            // Game time moves exactly one 0.02-second step per frame, however long the frame took,
            // unlike Unity, where Time.time follows the real time between frames.
            Time.time = ++Time.frameCount * step;
        }

        // Frames of `step` game time, each paced to the wall clock, until done or maxSeconds of game time.
        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            var clock = Stopwatch.StartNew();
            for (int n = 1; n <= Math.Round(maxSeconds / step); n++)
            {
                if (done()) return true;
                Frame();
                int wait = (int)(n * step * 1000 - clock.ElapsedMilliseconds);
                if (wait > 0) Thread.Sleep(wait);
            }
            return done();
        }
        public static void Run(float seconds) => RunUntil(() => false, seconds);

        // Input for the next frame: a press over the object's collider centre (2D or 3D box), released on the frame after.
        public static void Click(GameObject go)
        {
            var box = go.GetComponent<BoxCollider2D>();
            var box3d = go.GetComponent<BoxCollider>();
            Press(Physics2D.Centre(go.transform, box is not null ? box.offset : box3d is not null ? box3d.center : Vector3.zero));
            Input.releaseAfterPress = true;
        }
        public static void Press(Vector3 world)
        {
            Input.mousePosition = Camera.main.WorldToScreenPoint(world);
            Input.pressNext = !Input.held;
        }
        public static void Release() => Input.releaseNext = true;

        public static void Reset()
        {
            foreach (var g in objects.ToList()) Kill(g);
            foreach (var list in new IList[] { objects, invokes, coroutines, doomed, Played, OpenedURLs, Errors }) list.Clear();
            Scenes.Clear(); Prefabs.Clear(); templates.Clear();
            PlayerPrefs.DeleteAll();
            Input.Reset();
            Time.time = 0; Time.frameCount = 0;
            Screen.SetResolution(1280, 720, true);
            Application.loadedLevelName = ""; Application.loadedLevel = 0;
            sceneToLoad = null; hovered = null; QuitRequested = false;
        }

        static List<MonoBehaviour> Live() => objects.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();
        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;
        static void Each(string message)
        {
            foreach (var mb in Live()) if (mb.started && Runs(mb)) Send(mb, message);
        }

        static void Mouse()
        {
            var cam = Camera.main;
            if (cam is null) return;
            Vector3 p = cam.ScreenToWorldPoint(Input.mousePosition);
            // For 3D, only BoxCollider components are hit-tested, unlike Unity, where any collider
            // under the mouse receives the mouse messages.
            var hit = Physics2D.Raycast(p, Vector2.zero).collider?.gameObject ?? objects.Where(g => g.activeInHierarchy)
                .SelectMany(g => g.components.OfType<BoxCollider>()).FirstOrDefault(b => b.enabled && b.Holds(p))?.gameObject;
            if (!ReferenceEquals(hit, hovered))
            {
                if (hovered) SendAll(hovered, "OnMouseExit");
                if (hit) SendAll(hit, "OnMouseEnter");
                hovered = hit;
            }
            if (hit) SendAll(hit, "OnMouseOver");
            // Only OnMouseEnter, OnMouseOver, OnMouseExit and OnMouseDown are ever sent, while
            // Unity also sends OnMouseDrag, OnMouseUp and OnMouseUpAsButton.
            if (hit && Input.GetMouseButtonDown(0)) SendAll(hit, "OnMouseDown");
        }
        static void SendAll(GameObject go, string message)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) if (Runs(mb)) Send(mb, message);
        }

        // Calls a message method, private ones and those of base classes included; false when there is none.
        internal static bool Send(MonoBehaviour mb, string name)
        {
            var key = (mb.GetType(), name);
            if (!methods.TryGetValue(key, out var m))
            {
                for (var t = mb.GetType(); m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[key] = m;
            }
            if (m == null) return false;
            // A message method that returns IEnumerator, such as a coroutine Start, only creates
            // its iterator here and its body never runs, unlike Unity, which runs it as a
            // coroutine.
            try { m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Error(e.InnerException); }
            return true;
        }
        // As in Unity, a script's exception is logged and the game goes on.
        static void Error(Exception e)
        {
            Errors.Add(e);
            Console.Error.WriteLine(e);
        }

        // Runs a coroutine to its next yield; it waits there for a frame, or until the WWW it yields is done.
        internal static void Step(MonoBehaviour mb, IEnumerator it)
        {
            try { if (it.MoveNext()) coroutines.Add((mb, it)); }
            catch (Exception e) { Error(e); }
        }

        internal static void Awaken(GameObject go)
        {
            if (building || go.asset || go.destroyed || !go.activeInHierarchy) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
                if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
            foreach (Transform child in go.transform) Awaken(child.gameObject);
        }

        static void Kill(Object obj)
        {
            if (obj is null || obj.destroyed) return;
            var go = obj as GameObject;
            if (go != null)
            {
                foreach (Transform child in go.transform) Kill(child.gameObject);
                foreach (var c in go.components.ToList()) Kill(c);
                go.transform.parent = null;
                objects.Remove(go);
            }
            else if (obj is MonoBehaviour mb && mb.awoken) Send(mb, "OnDestroy");
            if (obj is Component k && !(k is Transform && go == null)) k.gameObject.components.Remove(k);
            obj.destroyed = true;
        }

        static void Load()
        {
            string name = sceneToLoad;
            sceneToLoad = null;
            foreach (var g in objects.Where(g => g.transform.parent is null && !g.ddol).ToList()) Kill(g);
            Application.loadedLevelName = name;
            Application.loadedLevel = Scenes.IndexOf(name);
            Debug.Log("Scene " + name);
            if (Scenes.TryGetValue(name, out var build)) Build(build);
            else Debug.Log("Scene '" + name + "' is not built here: it loads empty.");
            foreach (var g in objects.ToList()) Awaken(g);
        }
        static T Build<T>(Func<T> build)
        {
            building = true;
            try { return build(); }
            finally { building = false; }
        }
        static void Build(Action build) => Build(() => { build(); return 0; });

        // The prefab is built once and kept out of the scene as a template.
        internal static GameObject Template(string path)
        {
            if (!templates.TryGetValue(path, out var t) && Prefabs.TryGetValue(path, out var build))
            {
                templates[path] = t = Build(build);
                foreach (var g in Tree(t)) { g.asset = true; objects.Remove(g); }
            }
            return t;
        }

        // Copies the hierarchy with its components; references inside it are pointed at the copies. As in Unity,
        // scripts keep only their public and [SerializeField] fields, and lists and arrays are copied.
        internal static GameObject Copy(GameObject original)
        {
            var map = new Dictionary<object, object>();
            foreach (var g in Tree(original))
            {
                map[g] = RuntimeHelpers.GetUninitializedObject(typeof(GameObject));
                foreach (var c in g.components) map[c] = Activator.CreateInstance(c.GetType(), true);
            }
            foreach (var (from, to) in map.ToList())
            {
                if (to is Component k) k.gameObject = (GameObject)map[((Component)from).gameObject];
                for (var t = from.GetType(); t != typeof(object); t = t.BaseType)
                    foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (!f.IsDefined(typeof(NonSerializedAttribute)) && (!(from is MonoBehaviour) || f.IsPublic || f.IsDefined(typeof(SerializeField))))
                            f.SetValue(to, CopyValue(f.GetValue(from), map));
                if (to is GameObject g) { g.asset = g.ddol = false; objects.Add(g); }
            }
            var copy = (GameObject)map[original];
            copy.transform.parentT = null;
            copy.name += "(Clone)";
            Awaken(copy);
            return copy;
        }
        static IEnumerable<GameObject> Tree(GameObject g) => g.transform.children.SelectMany(c => Tree(c.gameObject)).Prepend(g);
        static object CopyValue(object v, Dictionary<object, object> map)
        {
            if (v is Object o) return map.TryGetValue(o, out var c) ? c : o;
            if (v is Array a)
            {
                var n = (Array)a.Clone();
                for (int i = 0; i < n.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map), i);
                return n;
            }
            if (v is IList l && v.GetType().IsGenericType)
            {
                var n = (IList)Activator.CreateInstance(v.GetType());
                foreach (var e in l) n.Add(CopyValue(e, map));
                return n;
            }
            // Any other object, including a [Serializable] class or a Dictionary, is shared with
            // the original, unlike Unity, which clones serializable classes and leaves Dictionary
            // fields to the copy's own initializers.
            return v;
        }
    }
}
