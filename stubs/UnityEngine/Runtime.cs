// Stand-in for the engine's player loop (host side): frames, messages to scripts by reflection, invokes, coroutines, destroys, level loads, reset.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Runtime
    {
        // The host's level loader: makes the objects of level n (there are no scene files).
        public static Action<int> LevelLoader;

        internal sealed class InvokeCall { public MonoBehaviour owner; public string method; public double due; public float rate; public bool repeat, cancelled; }

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> pendingStart = new List<MonoBehaviour>();
        internal static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<InvokeCall> invokes = new List<InvokeCall>();
        internal static readonly List<KeyValuePair<AsyncOperation, int>> asyncLoads = new List<KeyValuePair<AsyncOperation, int>>();
        internal static bool inFrame;
        internal static int pendingLevel = -1;

        public static void Step(float seconds)
        {
            inFrame = true;
            try
            {
                Time.rt += seconds;
                Time.deltaTime = seconds * Time.timeScale;
                Time.t += Time.deltaTime;
                Time.frameCount++;
                // Physics advances once per Step by the scaled delta, and no FixedUpdate message
                // is sent; Unity steps physics and FixedUpdate on a fixed timestep, zero or more
                // times per frame.
                Physics.Simulate(Time.deltaTime);
                RunStarts();
                foreach (MonoBehaviour mb in Scripts()) if (mb.started && Ready(mb)) Call(mb, "Update", null, false);
                RunInvokes();
                RunCoroutines(false);
                Animation.AdvanceAll(Time.deltaTime);
                foreach (MonoBehaviour mb in Scripts()) if (mb.started && Ready(mb)) Call(mb, "LateUpdate", null, false);
                Camera.CheckVisibility();
                RunCoroutines(true);
                RunDestroys();
                if (pendingLevel >= 0) { int n = pendingLevel; pendingLevel = -1; LoadLevelNow(n); }
                // An async load finishes whole within the first Step whose frame count is past the
                // operation's frame; Unity loads in the background over as many frames as loading
                // takes.
                foreach (KeyValuePair<AsyncOperation, int> a in asyncLoads.ToArray())
                    if (a.Key.frame < Time.frameCount)
                    {
                        asyncLoads.Remove(a);
                        LoadLevelNow(a.Value);
                        a.Key.isDone = true;
                    }
                Input.ClearEdges();
            }
            finally { inFrame = false; }
        }

        // Sends OnApplicationPause(paused) to every script of the active objects.
        public static void Pause(bool paused) { foreach (MonoBehaviour mb in Scripts()) if (Object.Alive(mb)) Call(mb, "OnApplicationPause", paused, true); }

        public static void Reset()
        {
            for (int pass = 0; pass < 10 && objects.Count > 0; pass++) // OnDisable/OnDestroy may make new objects
                foreach (GameObject go in objects.ToArray()) if ((object)go.transform.parentT == null) DestroyNow(go);
            objects.Clear();
            pendingStart.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            invokes.Clear();
            asyncLoads.Clear();
            pendingLevel = -1;
            PlayerPrefs.DeleteAll();
            Time.Reset();
            Input.Reset();
            Screen.Reset();
            Application.Reset();
            Resources.Reset();
            Physics.ResetState();
            Random.InitState(0);
            Debug.Messages.Clear();
        }

        internal static List<T> Live<T>() where T : Component
        {
            List<T> r = new List<T>();
            foreach (GameObject go in objects.ToArray())
                if (go.activeInHierarchy)
                    foreach (Component c in go.components) if (!c.destroyed && c is T) r.Add((T)c);
            return r;
        }

        static List<MonoBehaviour> Scripts() { return Live<MonoBehaviour>(); }
        static bool Ready(MonoBehaviour mb) { return Object.Alive(mb) && mb.isEnabled && mb.go.activeInHierarchy; }

        static void RunStarts()
        {
            for (int guard = 0; guard < 100 && pendingStart.Count > 0; guard++)
            {
                List<MonoBehaviour> ready = pendingStart.FindAll(mb => !Object.Alive(mb) || (mb.awoken && Ready(mb)));
                if (ready.Count == 0) return;
                HashSet<MonoBehaviour> set = new HashSet<MonoBehaviour>(ready, ReferenceEqualityComparer.Instance);
                pendingStart.RemoveAll(set.Contains);
                foreach (MonoBehaviour mb in ready)
                {
                    if (!Object.Alive(mb) || mb.started) continue;
                    if (!Ready(mb)) { pendingStart.Add(mb); continue; }
                    mb.started = true;
                    Call(mb, "Start", null, false);
                }
            }
        }

        // Awake when first active, OnEnable / OnDisable as "enabled and active" changes; coroutines stop when inactive.
        internal static void Refresh(MonoBehaviour mb)
        {
            if (!Object.Alive(mb) || mb.dying) return;
            bool active = mb.go.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake", null, false);
                if (!Object.Alive(mb) || mb.dying) return;
                active = mb.go.activeInHierarchy;
            }
            bool want = active && mb.isEnabled;
            if (want && !mb.enableSent) { mb.enableSent = true; Call(mb, "OnEnable", null, false); }
            else if (!want && mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable", null, false); }
            if (!mb.go.activeInHierarchy) StopCoroutines(mb);
        }

        // Messages: methods of that name on the script's own class first, then its bases; private ones too.
        static readonly Dictionary<KeyValuePair<Type, string>, MethodInfo[]> methodCache = new Dictionary<KeyValuePair<Type, string>, MethodInfo[]>();
        static MethodInfo[] Methods(Type type, string name)
        {
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            MethodInfo[] r;
            if (methodCache.TryGetValue(key, out r)) return r;
            List<MethodInfo> list = new List<MethodInfo>();
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.ContainsGenericParameters && m.GetParameters().Length <= 1) list.Add(m);
            return methodCache[key] = list.ToArray();
        }

        internal static bool Call(MonoBehaviour mb, string name, object arg, bool hasArg)
        {
            MethodInfo[] ms = Methods(mb.GetType(), name);
            if (ms.Length == 0) return false;
            MethodInfo pick = null;
            if (hasArg)
                foreach (MethodInfo m in ms)
                {
                    if (m.GetParameters().Length != 1) continue;
                    Type p = m.GetParameters()[0].ParameterType;
                    if (arg == null ? !p.IsValueType || Nullable.GetUnderlyingType(p) != null : p.IsInstanceOfType(arg)) { pick = m; break; }
                }
            if (pick == null) pick = Array.Find(ms, m => m.GetParameters().Length == 0);
            if (pick == null) return false;
            try
            {
                object r = pick.Invoke(mb, pick.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator && Object.Alive(mb)) StartCoroutine(mb, (IEnumerator)r, name);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }

        internal static void Send(GameObject go, string name, object arg, bool hasArg, SendMessageOptions options, bool broadcast)
        {
            bool found = false;
            if (go.activeInHierarchy)
            {
                List<GameObject> targets = new List<GameObject>();
                if (broadcast) go.Collect(targets); else targets.Add(go);
                foreach (GameObject g in targets)
                    if (g.activeInHierarchy)
                        foreach (Component c in g.components.ToArray())
                            if (c is MonoBehaviour && Object.Alive(c) && Call((MonoBehaviour)c, name, arg, hasArg)) found = true;
            }
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }

        static void RunInvokes()
        {
            foreach (InvokeCall c in invokes.ToArray())
            {
                if (c.cancelled) continue;
                if (!Object.Alive(c.owner)) { c.cancelled = true; continue; }
                if (c.due > Time.t) continue;
                if (c.repeat) { c.due += c.rate; if (c.due < Time.t) c.due = Time.t; }
                else c.cancelled = true;
                if (!Call(c.owner, c.method, null, false))
                    Debug.LogError("Trying to Invoke method: " + c.owner.GetType().Name + "." + c.method + " couldn't be called.");
            }
            invokes.RemoveAll(c => c.cancelled);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
        {
            Coroutine co = new Coroutine { owner = mb, method = method };
            co.stack.Push(routine);
            if (!mb.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + mb.name + "' is inactive!");
                co.done = true;
                return co;
            }
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour mb) { foreach (Coroutine c in coroutines) if (ReferenceEquals(c.owner, mb)) c.done = true; }

        static void Advance(Coroutine co)
        {
            co.lastFrame = Time.frameCount;
            co.wait = null;
            while (!co.done)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); co.done = true; return; }
                if (co.done) return;
                if (!more)
                {
                    co.stack.Pop();
                    if (co.stack.Count > 0) continue;
                    co.done = true;
                    foreach (Coroutine w in coroutines.ToArray())
                        if (ReferenceEquals(w.wait, co) && !w.done && w.lastFrame < Time.frameCount) Advance(w);
                    return;
                }
                object cur = top.Current;
                if (cur is IEnumerator) { co.stack.Push((IEnumerator)cur); continue; }
                co.wait = cur;
                if (cur is WaitForSeconds) co.resumeAt = Time.t + ((WaitForSeconds)cur).seconds;
                return;
            }
        }

        static bool Due(Coroutine co)
        {
            if (co.lastFrame >= Time.frameCount) return false;
            object w = co.wait;
            if (w is WaitForSeconds) return Time.t >= co.resumeAt;
            if (w is Coroutine) return ((Coroutine)w).done;
            if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
            if (w is WWW) return ((WWW)w).isDone;
            return true;
        }

        static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (co.done) continue;
                if (!Object.Alive(co.owner) || !co.owner.go.activeInHierarchy) { co.done = true; continue; }
                bool eof = co.wait is WaitForEndOfFrame;
                if (endOfFrame ? eof : !eof && Due(co)) Advance(co);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void RunDestroys()
        {
            for (int guard = 0; guard < 100; guard++)
            {
                List<KeyValuePair<Object, double>> due = destroyQueue.FindAll(e => e.Value <= Time.t);
                if (due.Count == 0) return;
                destroyQueue.RemoveAll(e => e.Value <= Time.t);
                foreach (KeyValuePair<Object, double> e in due) DestroyNow(e.Key);
            }
        }

        internal static void DestroyNow(Object o)
        {
            if (!Object.Alive(o) || o.dying) return;
            GameObject go = o as GameObject;
            Component comp = o as Component;
            if (go != null)
            {
                List<GameObject> all = new List<GameObject>();
                go.Collect(all);
                foreach (GameObject g in all) { g.dying = true; foreach (Component c in g.components) c.dying = true; }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                    {
                        MonoBehaviour mb = c as MonoBehaviour;
                        if (mb != null && mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable", null, false); }
                    }
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                        if (c is MonoBehaviour && ((MonoBehaviour)c).awoken) Call((MonoBehaviour)c, "OnDestroy", null, false);
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components) Kill(c);
                    g.destroyed = true;
                    RemoveRef(objects, g);
                }
                if ((object)go.transform.parentT != null) RemoveRef(go.transform.parentT.children, go.transform);
            }
            else if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead."); return; }
                comp.dying = true;
                MonoBehaviour mb = comp as MonoBehaviour;
                if (mb != null && mb.enableSent) { mb.enableSent = false; Call(mb, "OnDisable", null, false); }
                if (mb != null && mb.awoken) Call(mb, "OnDestroy", null, false);
                Kill(comp);
                RemoveRef(comp.go.components, comp);
            }
            else o.destroyed = true;
        }

        // List.Remove would use the engine's equality, where all destroyed objects are equal.
        internal static void RemoveRef<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        static void Kill(Component c)
        {
            c.destroyed = true;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb == null) return;
            StopCoroutines(mb);
            foreach (InvokeCall i in invokes) if (ReferenceEquals(i.owner, mb)) i.cancelled = true;
            RemoveRef(pendingStart, mb);
        }

        // Destroys every scene object not kept by DontDestroyOnLoad, then lets the host make level n.
        internal static void LoadLevelNow(int n)
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && (object)go.transform.parentT == null && !go.keepOnLoad) DestroyNow(go);
            Application.loadedLevel = n;
            if (LevelLoader != null) LevelLoader(n);
            else Debug.LogWarning("No level loader registered for level " + n);
            foreach (MonoBehaviour mb in Scripts()) Call(mb, "OnLevelWasLoaded", n, true);
        }
    }
}
