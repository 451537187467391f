// Stand-in for Unity's player: the object registry, the life-cycle messages sent by reflection
// (Awake, OnEnable, Start, Update, LateUpdate, OnPostRender, OnGUI, OnDisable, OnDestroy,
// OnApplicationPause, OnApplicationQuit), coroutines, end-of-frame destruction and scene loading.
// A host (the example program, the tests) registers scenes and prefabs and drives the frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine
{
    /// <summary>
    /// Runs a single-threaded player loop over a registry of GameObjects. Build holds back Awake
    /// and OnEnable until a whole batch of objects exists. Frame first drains the actions posted
    /// from other threads, then sends Start, Update, coroutine steps, LateUpdate, OnPostRender and
    /// OnGUI by reflection, and EndOfFrame carries out queued destruction and any pending scene
    /// load. Message methods are looked up once per type, name and argument count and then cached.
    /// An exception in one is logged and the frame goes on.
    /// </summary>
    public static class Engine
    {
        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
        static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, GameObject> s_Prefabs = new Dictionary<string, GameObject>();
        static readonly Queue<Action> s_MainThread = new Queue<Action>();
        static readonly Dictionary<string, MethodInfo> s_Methods = new Dictionary<string, MethodInfo>();
        static List<Component> s_Deferred;
        static bool s_BuildingAsset;
        static string s_PendingScene;
        static DateTime s_LastFrame;

        /// <summary>Every line the stand-ins print (logs, scene loads, URLs, Android calls).</summary>
        public static event Action<string> Output;
        /// <summary>Advance game time by one frame per step, without waiting for the clock.</summary>
        public static bool FastMode;
        public static bool Paused { get; private set; }
        public static bool QuitRequested { get; internal set; }
        internal static string ActiveScene = "";

        public static void Print(string line)
        {
            lock (s_MainThread)
            {
                Console.WriteLine(line);
                var h = Output;
                if (h != null) h(line);
            }
        }

        /// <summary>Runs an action on the main thread at the start of the next frame.</summary>
        public static void Post(Action action) { lock (s_MainThread) s_MainThread.Enqueue(action); }

        // ---------------------------------------------------------------- registry

        internal static void Register(GameObject go)
        {
            if (s_BuildingAsset) { go.m_IsAsset = true; return; }
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(o => !o.m_Destroyed).ToList(); }

        public static IEnumerable<GameObject> RootObjects() { return LiveObjects().Where(o => o.transform.parent == null); }

        internal static IEnumerable<Object> FindObjectsOfType(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type)) return LiveObjects().Where(g => g.activeInHierarchy).Cast<Object>();
            return LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components)
                .Where(c => !c.m_Destroyed && type.IsInstanceOfType(c)).Cast<Object>();
        }

        // ---------------------------------------------------------------- scenes and prefabs

        public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }

        /// <summary>Builds a prefab asset: the objects created by build are kept out of every scene.</summary>
        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            bool was = s_BuildingAsset;
            s_BuildingAsset = true;
            try { s_Prefabs[path] = build(); }
            finally { s_BuildingAsset = was; }
        }

        internal static GameObject FindPrefab(string path)
        {
            GameObject go;
            return s_Prefabs.TryGetValue(path, out go) ? go : null;
        }

        /// <summary>Creates objects as a scene file would: their Awake waits until Build returns.</summary>
        public static void Build(Action build)
        {
            bool outer = s_Deferred == null;
            if (outer) s_Deferred = new List<Component>();
            try { build(); }
            finally
            {
                if (outer)
                {
                    var list = s_Deferred;
                    s_Deferred = null;
                    AwakeAll(list);
                }
            }
        }

        internal static void RequestLoadScene(string name) { s_PendingScene = name; }

        /// <summary>Loads a scene at once (the host's first scene, or a pending load at frame end).</summary>
        public static void LoadSceneNow(string name)
        {
            foreach (var root in RootObjects().Where(r => !r.m_DontDestroyOnLoad).ToList()) DestroyNow(root);
            ActiveScene = name;
            Print("scene loaded: " + name);
            Action build;
            if (s_Scenes.TryGetValue(name, out build)) Build(build);
        }

        /// <summary>Destroys every object, prefab and pending work: a fresh player for the next run.</summary>
        public static void Reset()
        {
            foreach (var go in LiveObjects().Where(g => g.transform.parent == null)) DestroyNow(go);
            s_Objects.Clear();
            s_Coroutines.Clear();
            s_DestroyQueue.Clear();
            s_Scenes.Clear();
            s_Prefabs.Clear();
            lock (s_MainThread) s_MainThread.Clear();
            s_PendingScene = null;
            ActiveScene = "";
            Paused = false;
            QuitRequested = false;
            Time.Reset();
            Microphone.Reset();
            Resources.ClearCache();
            PlayerPrefs.Reload();
            AndroidStandIns.UnityPlayer.Reset();
            s_LastFrame = DateTime.Now;
        }

        // ---------------------------------------------------------------- life cycle

        internal static void OnComponentAdded(Component c)
        {
            if (c.m_GameObject.m_IsAsset) return;
            if (s_Deferred != null) { s_Deferred.Add(c); return; }
            if (c.m_GameObject.activeInHierarchy) AwakeAll(new List<Component> { c });
        }

        /// <summary>Awake, then OnEnable, for each component whose object is active.</summary>
        internal static void AwakeAll(IEnumerable<Component> comps)
        {
            foreach (var c in comps.ToList())
            {
                if (c.m_Destroyed || c.m_Awoken || !c.m_GameObject.activeInHierarchy) continue;
                c.m_Awoken = true;
                c.EngineAwake();
                var mb = c as MonoBehaviour;
                if (mb == null) continue;
                Send(mb, "Awake");
                if (mb.enabled && !mb.m_Destroyed) Send(mb, "OnEnable");
            }
        }

        internal static void OnActivationChanged(GameObject go, bool active)
        {
            if (go.m_IsAsset || s_Deferred != null) return;
            var comps = new List<Component>();
            CollectActive(go, comps, active);
            if (active)
            {
                foreach (var c in comps)
                {
                    if (!c.m_Awoken) AwakeAll(new[] { c });
                    else if (c is MonoBehaviour && ((MonoBehaviour)c).enabled) Send((MonoBehaviour)c, "OnEnable");
                }
            }
            else
            {
                foreach (var c in comps.OfType<MonoBehaviour>())
                {
                    if (c.m_Awoken && c.enabled) Send(c, "OnDisable");
                    StopCoroutine(c, null);
                }
            }
        }

        static void CollectActive(GameObject go, List<Component> list, bool active)
        {
            // Children whose own flag is off stay inactive either way.
            if (!go.activeSelf) return;
            list.AddRange(go.m_Components);
            foreach (var child in go.transform.m_Children.ToList()) CollectActive(child.gameObject, list, active);
        }

        internal static void OnEnabledChanged(Behaviour b, bool enabled)
        {
            var mb = b as MonoBehaviour;
            if (mb == null || !mb.m_Awoken || !mb.m_GameObject.activeInHierarchy) return;
            Send(mb, enabled ? "OnEnable" : "OnDisable");
        }

        // ---------------------------------------------------------------- messages

        internal static MethodInfo FindMethod(Type type, string name, int argCount)
        {
            string key = type.FullName + "." + name + "/" + argCount;
            MethodInfo found;
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out found)) return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && (argCount < 0 || m.GetParameters().Length == argCount)
                        && !m.IsGenericMethod);
                if (found != null) break;
            }
            lock (s_Methods) s_Methods[key] = found;
            return found;
        }

        internal static object Invoke(object target, MethodInfo m, object[] args)
        {
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (Exception e) { Debug.LogException(e); }
            return null;
        }

        /// <summary>Calls a message method if the behaviour has one; an exception is logged and play goes on.</summary>
        internal static void Send(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, args.Length);
            if (m == null) return;
            object r = Invoke(mb, m, args.Length == 0 ? null : args);
            var routine = r as IEnumerator;
            if (routine != null) StartCoroutine(mb, routine);
        }

        /// <summary>Runs an action, logging an exception the way Unity does for a script error.</summary>
        public static void Guard(Action action)
        {
            try { action(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        static List<MonoBehaviour> ActiveBehaviours()
        {
            return LiveObjects().Where(g => g.activeInHierarchy)
                .SelectMany(g => g.m_Components.OfType<MonoBehaviour>()).ToList();
        }

        static void Broadcast(string name, params object[] args)
        {
            foreach (var mb in ActiveBehaviours())
            {
                if (!mb.m_Destroyed && mb.enabled && mb.m_Awoken && mb.m_GameObject.activeInHierarchy) Send(mb, name, args);
            }
        }

        // ---------------------------------------------------------------- frames

        /// <summary>Runs one frame: Start, Update, coroutines, LateUpdate, render hooks, OnGUI, end of frame.</summary>
        public static void Frame()
        {
            DateTime now = DateTime.Now;
            // Measured time is capped at 0.333 s, like Unity's default maximum delta. In FastMode
            // each frame advances exactly 1/targetFrameRate, and a targetFrameRate of 0 or less
            // counts as 1, so such a frame moves a whole second. Unity treats -1 as the platform's
            // default rate.
            float dt = FastMode ? 1f / Math.Max(1, Application.targetFrameRate)
                : (float)Math.Min(0.333, Math.Max(0.0, (now - s_LastFrame).TotalSeconds));
            s_LastFrame = now;
            Time.Advance(dt);
            Microphone.Advance();

            while (true)
            {
                Action a;
                lock (s_MainThread)
                {
                    if (s_MainThread.Count == 0) break;
                    a = s_MainThread.Dequeue();
                }
                Guard(a);
            }

            foreach (var mb in ActiveBehaviours())
            {
                if (mb.m_Destroyed || mb.m_Started || !mb.m_Awoken || !mb.enabled || !mb.m_GameObject.activeInHierarchy) continue;
                mb.m_Started = true;
                Send(mb, "Start");
            }
            // No FixedUpdate is sent in any frame, whereas Unity calls it at a fixed time step, so
            // code a script keeps in FixedUpdate never runs here.
            foreach (var mb in ActiveBehaviours())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.enabled && mb.m_GameObject.activeInHierarchy) Send(mb, "Update");
            }
            StepCoroutines();
            foreach (var mb in ActiveBehaviours())
            {
                if (mb.m_Started && !mb.m_Destroyed && mb.enabled && mb.m_GameObject.activeInHierarchy) Send(mb, "LateUpdate");
            }
            foreach (var cam in FindObjectsOfType(typeof(Camera)).Cast<Camera>().Where(c => c.enabled).ToList())
            {
                foreach (var mb in cam.GetComponents<MonoBehaviour>())
                {
                    if (!mb.m_Destroyed && mb.enabled && mb.m_Awoken) Send(mb, "OnPostRender");
                }
            }
            // OnGUI is sent once per frame here. Unity calls it once per GUI event, at least once
            // for layout and once for repaint, so its call count differs.
            Broadcast("OnGUI");
            EndOfFrame();
        }

        /// <summary>Frames until the given game time has passed; in real time unless FastMode.</summary>
        public static void Run(float seconds)
        {
            float end = Time.time + seconds;
            while (Time.time < end && !QuitRequested)
            {
                if (!FastMode) WaitForNextFrame();
                Frame();
            }
        }

        /// <summary>Sleeps until the next frame is due at Application.targetFrameRate.</summary>
        public static void WaitForNextFrame()
        {
            double frame = 1.0 / Math.Max(1, Application.targetFrameRate);
            double left = frame - (DateTime.Now - s_LastFrame).TotalSeconds;
            if (left > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(left));
        }

        static void EndOfFrame()
        {
            var due = s_DestroyQueue.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due) s_DestroyQueue.Remove(p);
            foreach (var p in due) DestroyNow(p.Key);
            if (s_PendingScene != null)
            {
                string name = s_PendingScene;
                s_PendingScene = null;
                LoadSceneNow(name);
            }
            s_Objects.RemoveAll(o => o.m_Destroyed);
        }

        public static void SetPaused(bool pause)
        {
            if (Paused == pause) return;
            Paused = pause;
            Broadcast("OnApplicationPause", pause);
        }

        public static void Quit()
        {
            // Only OnApplicationQuit is sent here, and then QuitRequested is set. Unity goes on to
            // disable and destroy the scene's objects, sending OnDisable and OnDestroy, which
            // never happens in this stub.
            Broadcast("OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        // ---------------------------------------------------------------- destruction

        internal static void QueueDestroy(Object obj, float delay)
        {
            if (ReferenceEquals(obj, null)) return;
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        public static void DestroyNow(Object obj)
        {
            if (ReferenceEquals(obj, null) || obj.m_Destroyed) return;
            var go = obj as GameObject;
            var comp = obj as Component;
            if (go != null)
            {
                var all = new List<GameObject>();
                CollectTree(go, all);
                foreach (var g in all)
                {
                    foreach (var c in g.m_Components.ToList()) DestroyComponent(c, g.activeInHierarchy);
                }
                if (go.transform.m_Parent != null) go.transform.m_Parent.m_Children.Remove(go.transform);
                foreach (var g in all) g.m_Destroyed = true;
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroy: a Transform goes only with its GameObject (" + comp.name + ")."); return; }
                DestroyComponent(comp, comp.m_GameObject.activeInHierarchy);
                comp.m_GameObject.m_Components.Remove(comp);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        static void CollectTree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (var t in go.transform.m_Children.ToList()) CollectTree(t.gameObject, list);
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_Destroyed) return;
            var mb = c as MonoBehaviour;
            if (mb != null && mb.m_Awoken)
            {
                if (active && mb.enabled) Send(mb, "OnDisable");
                Send(mb, "OnDestroy");
                StopCoroutine(mb, null);
            }
            c.m_Destroyed = true;
        }

        // ---------------------------------------------------------------- coroutines

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("StartCoroutine: " + owner.name + " is not active, so the coroutine does not run.");
                return null;
            }
            var co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in s_Coroutines.Where(c => ReferenceEquals(c.m_Owner, owner)))
            {
                if (routine == null || co.m_Stack.Contains(routine)) co.m_Done = true;
            }
        }

        static void StepCoroutines()
        {
            foreach (var co in s_Coroutines.ToList())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
                if (co.m_LastFrame == Time.frameCount) continue;
                if (co.m_WaitUntil > Time.time) continue;
                if (co.m_WaitFor != null && !co.m_WaitFor.m_Done) continue;
                Step(co);
            }
            s_Coroutines.RemoveAll(c => c.m_Done);
        }

        static void Step(Coroutine co)
        {
            co.m_LastFrame = Time.frameCount;
            co.m_WaitUntil = 0;
            co.m_WaitFor = null;
            while (!co.m_Done)
            {
                if (co.m_Stack.Count == 0) { co.m_Done = true; return; }
                IEnumerator top = co.m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
                if (!more) { co.m_Stack.Pop(); continue; }
                object y = top.Current;
                var wait = y as WaitForSeconds;
                if (wait != null) { co.m_WaitUntil = Time.time + wait.m_Seconds; return; }
                var other = y as Coroutine;
                if (other != null) { co.m_WaitFor = other; return; }
                var nested = y as IEnumerator;
                if (nested != null) { co.m_Stack.Push(nested); continue; }
                return;
            }
        }

        internal static void Rethrow(Exception e) { ExceptionDispatchInfo.Capture(e).Throw(); }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal bool m_Done;
        internal int m_LastFrame;
        internal float m_WaitUntil;
        internal Coroutine m_WaitFor;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

}
