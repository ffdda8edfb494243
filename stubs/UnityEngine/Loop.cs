// Stands in for Unity's engine (UnityEngine): the player loop a host drives (Player), Time, coroutines, Invoke, Instantiate.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    // Host hooks: the program that runs the game sets the roots and the scene loader, then calls RunFrame.
    public static class Player
    {
        static string dataRoot, resourcesRoot;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Invocation> invokes = new List<Invocation>();
        static readonly Dictionary<Type, Dictionary<string, MethodInfo>> methods = new Dictionary<Type, Dictionary<string, MethodInfo>>();
        static readonly Dictionary<string, Type> types = new Dictionary<string, Type>();
        static string pendingLevel;
        static AsyncOperation pendingOp;
        static double clock, fixedClock;

        // Called with the scene name by Application.LoadLevel/LoadLevelAsync, after the old scene's objects are gone.
        public static Action<string> SceneLoader;
        public static bool QuitRequested { get; internal set; }

        // dataPath, streamingAssetsPath and persistentDataPath live under this folder (default $UNITY_DATA_ROOT or ./UnityData).
        public static string DataRoot
        {
            get
            {
                if (dataRoot == null)
                {
                    string env = Environment.GetEnvironmentVariable("UNITY_DATA_ROOT");
                    dataRoot = Path.GetFullPath(string.IsNullOrEmpty(env) ? "UnityData" : env);
                }
                return dataRoot;
            }
            set { dataRoot = value == null ? null : Path.GetFullPath(value); }
        }

        // Resources.Load reads this folder (default $UNITY_RESOURCES_ROOT or dataPath/Resources).
        public static string ResourcesRoot
        {
            get
            {
                if (resourcesRoot != null) return resourcesRoot;
                string env = Environment.GetEnvironmentVariable("UNITY_RESOURCES_ROOT");
                return string.IsNullOrEmpty(env) ? Path.Combine(Application.dataPath, "Resources") : env;
            }
            set { resourcesRoot = value; }
        }

        public static GameObject[] RootObjects() { return roots.FindAll(g => !g.destroyed).ToArray(); }

        public static void RunFrame() { RunFrame(Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : 1f / 30f); }

        public static void RunFrame(float deltaTime)
        {
            Time.frameCount++;
            Time.deltaTime = deltaTime * Time.timeScale;
            clock += (double)deltaTime * Time.timeScale;
            Time.time = (float)clock;
            // Input between frames acts as in Unity's Update: what it destroyed is gone before the new frame's starts.
            DestroyPending();
            RunStarts();
            float frameDelta = Time.deltaTime;
            // Unity caps the game time one frame may advance (Time.maximumDeltaTime), which bounds
            // how many FixedUpdate steps a long frame runs; this loop has no such cap, so a large
            // deltaTime runs every 0.02 step it covers.
            while (fixedClock + Time.fixedDeltaTime <= clock + 1e-6)
            {
                fixedClock += Time.fixedDeltaTime;
                // Time.time is left at the frame's clock during these steps, whereas Unity reports
                // the fixed-step time (Time.fixedTime) from inside FixedUpdate.
                Time.deltaTime = Time.fixedDeltaTime;
                Send("FixedUpdate");
                StepCoroutines(0);
            }
            Time.deltaTime = frameDelta;
            Send("Update");
            RunInvokes();
            StepCoroutines(1);
            Send("LateUpdate");
            DestroyPending();
            StepCoroutines(2);
            DestroyPending();
            LoadPendingLevel();
        }

        // Sends OnApplicationQuit to the live scripts, as Unity does before it exits.
        public static void Shutdown() { Send("OnApplicationQuit"); }

        internal static void AddRoot(GameObject g) { if (!g.rooted) { g.rooted = true; roots.Add(g); } }
        internal static void RemoveRoot(GameObject g) { if (g.rooted) { g.rooted = false; roots.Remove(g); } }

        internal static List<GameObject> LiveObjects()
        {
            List<GameObject> list = new List<GameObject>();
            foreach (GameObject r in roots.ToArray()) AddLive(r, list);
            return list;
        }
        static void AddLive(GameObject g, List<GameObject> list)
        {
            if (!g.live) return;
            list.Add(g);
            foreach (Transform k in g.tr.kids) AddLive(k.go, list);
        }

        internal static GameObject FindObject(string name)
        {
            string[] parts = name.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return null;
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject g in LiveObjects())
            {
                if (g.name != parts[0] || (name.StartsWith("/") && g.tr.par != null)) continue;
                if (rest.Length == 0) return g;
                Transform t = g.tr.Walk(rest, false);
                if (t != null && t.go.live) return t.go;
            }
            return null;
        }

        internal static Type FindType(string name)
        {
            Type found;
            if (types.TryGetValue(name, out found)) return found;
            foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
            {
                Type[] all;
                try { all = a.GetTypes(); } catch (ReflectionTypeLoadException e) { all = e.Types; }
                foreach (Type t in all)
                    if (t != null && (t.Name == name || t.FullName == name) && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
                if (found != null) break;
            }
            types[name] = found;
            return found;
        }

        // Messages are found by name on any access level, as Unity does.
        static MethodInfo Method(Type type, string name)
        {
            Dictionary<string, MethodInfo> byName;
            if (!methods.TryGetValue(type, out byName)) methods[type] = byName = new Dictionary<string, MethodInfo>();
            MethodInfo m;
            if (byName.TryGetValue(name, out m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && !c.IsGenericMethodDefinition && c.GetParameters().Length == 0) { m = c; break; }
            byName[name] = m;
            return m;
        }

        internal static bool Call(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name);
            if (m == null) return false;
            Run(mb, m);
            return true;
        }

        internal static object CallForResult(MonoBehaviour mb, string name)
        {
            MethodInfo m = Method(mb.GetType(), name);
            return m == null ? null : Run(mb, m);
        }

        // A method of one parameter that takes the value, as StartCoroutine(name, value) calls it.
        internal static object CallForResult(MonoBehaviour mb, string name, object value)
        {
            for (Type t = mb.GetType(); t != null; t = t.BaseType)
                foreach (MethodInfo c in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (c.Name == name && c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(value))
                        return Run(mb, c, value);
            return null;
        }

        // An exception in a script is logged and the loop goes on, as in Unity.
        static object Run(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            try { return m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }

        internal static void Wake(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if (!c.awoken)
            {
                c.awoken = true;
                if (mb != null) CallForResult(mb, "Awake");
            }
            if (mb == null || mb.destroyed || !mb.on || mb.enableSent || !mb.go.live) return;
            mb.enableSent = true;
            CallForResult(mb, "OnEnable");
            if (!mb.started) pendingStart.Add(mb);
        }

        internal static void Sleep(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.enableSent)
            {
                mb.enableSent = false;
                CallForResult(mb, "OnDisable");
            }
            if (stopCoroutines) StopCoroutines(mb, null, null);
        }

        // Brings a GameObject's subtree in line with its active state: Awake/OnEnable or OnDisable.
        internal static void Refresh(GameObject g)
        {
            bool now = !g.destroyed && g.activeInHierarchy && g.Root().rooted;
            if (now == g.live) return;
            g.live = now;
            foreach (Component c in g.comps.ToArray())
            {
                if (g.live != now) return;
                if (now) Wake(c);
                else if (c is MonoBehaviour) Sleep((MonoBehaviour)c, true);
            }
            foreach (Transform k in g.tr.kids.ToArray()) Refresh(k.go);
        }

        static void RunStarts()
        {
            while (pendingStart.Count > 0)
            {
                MonoBehaviour[] batch = pendingStart.ToArray();
                pendingStart.Clear();
                foreach (MonoBehaviour mb in batch)
                {
                    if (mb.destroyed || mb.started || !mb.on || !mb.go.live) continue;
                    mb.started = true;
                    IEnumerator routine = CallForResult(mb, "Start") as IEnumerator;
                    if (routine != null) StartCoroutine(mb, routine, null);
                }
            }
        }

        static void Send(string message)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject g in LiveObjects())
                foreach (Component c in g.comps)
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb != null && mb.started && mb.on && Method(mb.GetType(), message) != null) list.Add(mb);
                }
            foreach (MonoBehaviour mb in list)
                if (!mb.destroyed && mb.on && mb.go.live) CallForResult(mb, message);
        }

        internal static void DestroyLater(Object o) { if ((object)o != null) pendingDestroy.Add(o); }

        static void DestroyPending()
        {
            while (pendingDestroy.Count > 0)
            {
                Object[] batch = pendingDestroy.ToArray();
                pendingDestroy.Clear();
                foreach (Object o in batch) DestroyNow(o);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (o == null) return;
            GameObject g = o as GameObject;
            Component c = o as Component;
            if (g != null)
            {
                Transform p = g.tr.par;
                DestroyTree(g);
                if (p != null) p.kids.Remove(g.tr); else RemoveRoot(g);
            }
            else if (c != null)
            {
                // Unity logs an error when asked to destroy a Transform and points to destroying
                // the GameObject; here the request is dropped with no message.
                if (c is Transform) return;
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Sleep(mb, true);
                    if (mb.awoken) CallForResult(mb, "OnDestroy");
                }
                c.destroyed = true;
                if (c.go != null) c.go.comps.Remove(c);
            }
            else o.destroyed = true;
        }

        static void DestroyTree(GameObject g)
        {
            Component[] comps = g.comps.ToArray();
            foreach (Component c in comps) if (c is MonoBehaviour) Sleep((MonoBehaviour)c, true);
            foreach (Component c in comps) if (c is MonoBehaviour && c.awoken) CallForResult((MonoBehaviour)c, "OnDestroy");
            g.live = false;
            foreach (Transform k in g.tr.kids.ToArray()) DestroyTree(k.go);
            foreach (Component c in comps) c.destroyed = true;
            g.destroyed = true;
        }

        internal static void RequestLevel(string name, AsyncOperation op)
        {
            pendingLevel = name;
            pendingOp = op;
        }

        // Scenes change at the end of a frame; an async load held by allowSceneActivation stops at 0.9.
        static void LoadPendingLevel()
        {
            if (pendingLevel == null) return;
            if (pendingOp != null && !pendingOp.allowSceneActivation) { pendingOp.progress = 0.9f; return; }
            string name = pendingLevel;
            AsyncOperation op = pendingOp;
            pendingLevel = null;
            pendingOp = null;
            foreach (GameObject r in roots.ToArray()) if (!r.keep) DestroyNow(r);
            Application.loadedLevelName = name;
            if (SceneLoader != null) SceneLoader(name);
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string name)
        {
            if (routine == null) return null;
            if (mb.go == null || !mb.go.live)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
                return null;
            }
            Coroutine c = new Coroutine(mb, routine, name);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour mb, IEnumerator routine, string name)
        {
            foreach (Coroutine c in coroutines)
                if (ReferenceEquals(c.owner, mb) && ((routine == null && name == null) || (routine != null && ReferenceEquals(c.routine, routine)) || (name != null && c.methodName == name)))
                    c.done = true;
        }

        // phase 0: after a FixedUpdate step, 1: after Update, 2: end of frame.
        static void StepCoroutines(int phase)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed || !c.owner.go.live) { c.done = true; continue; }
                if (c.Ready(phase)) c.Advance();
            }
            coroutines.RemoveAll(c => c.done);
        }

        sealed class Invocation
        {
            internal MonoBehaviour mb;
            internal string name;
            internal float at, rate;
            internal bool dead;
        }

        internal static void AddInvoke(MonoBehaviour mb, string name, float time, float rate)
        {
            invokes.Add(new Invocation { mb = mb, name = name, at = Time.time + time, rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour mb, string name)
        {
            foreach (Invocation i in invokes) if (ReferenceEquals(i.mb, mb) && i.name == name) i.dead = true;
            invokes.RemoveAll(i => i.dead);
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            return invokes.Exists(i => !i.dead && ReferenceEquals(i.mb, mb) && i.name == name);
        }

        static void RunInvokes()
        {
            foreach (Invocation i in invokes.ToArray())
            {
                if (i.dead) continue;
                if (i.mb.destroyed) { i.dead = true; continue; }
                if (Time.time < i.at) continue;
                if (i.rate < 0f) i.dead = true; else i.at = i.rate > 0f ? i.at + i.rate : Time.time;
                if (!Call(i.mb, i.name)) Debug.LogError("Trying to Invoke method: " + i.mb.GetType().Name + "." + i.name + " couldn't be called.");
            }
            invokes.RemoveAll(i => i.dead);
        }
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 and not settable here, whereas Unity's Time.fixedDeltaTime defaults to
        /// 0.02 but scripts can assign it.
        /// </summary>
        internal const float fixedDeltaTime = 0.02f;
        public static float time { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        public bool allowSceneActivation { get; set; } = true;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal readonly string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        object wait;
        int frame;
        float resumeAt;
        internal bool done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            this.owner = owner;
            this.routine = routine;
            this.methodName = methodName;
            stack.Push(routine);
        }

        // Runs to the next yield; a yielded IEnumerator runs nested in place.
        internal void Advance()
        {
            while (!done)
            {
                IEnumerator top = stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { stack.Push((IEnumerator)y); continue; }
                wait = y;
                frame = Time.frameCount;
                WaitForSeconds s = y as WaitForSeconds;
                if (s != null) resumeAt = Time.time + s.seconds;
                return;
            }
        }

        internal bool Ready(int phase)
        {
            if (wait is WaitForEndOfFrame) return phase == 2;
            if (wait is WaitForFixedUpdate) return phase == 0;
            if (phase != 1 || Time.frameCount <= frame) return false;
            if (wait is WaitForSeconds) return Time.time >= resumeAt;
            if (wait is AsyncOperation) return ((AsyncOperation)wait).isDone;
            if (wait is WWW) return ((WWW)wait).isDone;
            if (wait is Coroutine) return ((Coroutine)wait).done;
            return true;
        }
    }

    // Object.Instantiate: copies a GameObject tree, its components and their field values; references into the tree follow the copy.
    static class Cloner
    {
        internal static Object Clone(Object original)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            Component comp = original as Component;
            GameObject g = comp != null ? comp.go : original as GameObject;
            if (g == null)
            {
                Object o = original.ShallowCopy();
                o.name = original.name + "(Clone)";
                return o;
            }
            Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject copy = CopyTree(g, map);
            foreach (KeyValuePair<object, object> p in new List<KeyValuePair<object, object>>(map))
                if (p.Key is Component && !(p.Key is Transform)) CopyFields(p.Key, p.Value, p.Key.GetType(), map, 0);
            copy.name = g.name + "(Clone)";
            Player.AddRoot(copy);
            Player.Refresh(copy);
            return comp != null ? (Object)map[comp] : copy;
        }

        static GameObject CopyTree(GameObject src, Dictionary<object, object> map)
        {
            GameObject d = new GameObject(src.name, false);
            d.tag = src.tag;
            d.layer = src.layer;
            d.selfActive = src.selfActive;
            d.placeholder = src.placeholder;
            d.tr.CopyLocal(src.tr);
            map[src] = d;
            map[src.tr] = d.tr;
            foreach (Component c in src.comps)
            {
                if (c is Transform) continue;
                Component n = (Component)Activator.CreateInstance(c.GetType(), true);
                n.go = d;
                d.comps.Add(n);
                map[c] = n;
                if (c is Behaviour) ((Behaviour)n).on = ((Behaviour)c).on;
            }
            foreach (Transform k in src.tr.kids)
            {
                GameObject kc = CopyTree(k.go, map);
                kc.tr.par = d.tr;
                d.tr.kids.Add(kc.tr);
            }
            return d;
        }

        static void CopyFields(object src, object dst, Type type, Dictionary<object, object> map, int depth)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (!f.IsInitOnly && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                        f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
        }

        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            object m;
            if (map.TryGetValue(v, out m)) return m;
            Type t = v.GetType();
            if (v is Object || v is string || t.IsValueType || depth >= 7) return v;
            Array a = v as Array;
            if (a != null)
            {
                if (a.Rank != 1) return a.Clone();
                Array n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList n = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) n.Add(CopyValue(e, map, depth + 1));
                return n;
            }
            if (t.IsDefined(typeof(SerializableAttribute), false) && !(v is Delegate) && (t.Namespace == null || !t.Namespace.StartsWith("System"))
                && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
            {
                object n = Activator.CreateInstance(t, true);
                CopyFields(v, n, t, map, depth + 1);
                return n;
            }
            return v;
        }
    }
}
