// Stands in for the engine's player loop: the frame, scene switching, lifecycle messages, timers and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Simulates a player loop with static lists of roots, registered behaviours, coroutines,
    /// invokes and delayed destroys, which Reset clears between runs. Each Frame first waits on
    /// pending web and socket traffic and advances the clocks by FrameStep. It then switches a
    /// requested scene, runs Start and catches up FixedUpdate. After that come Update, coroutines,
    /// Invokes, LateUpdate and end-of-frame coroutines, then due destroys and a second scene
    /// switch. AddComponent and EnterScene register behaviours, Refresh sends Awake, OnEnable and
    /// OnDisable, and DestroyNow sends OnDisable before OnDestroy.
    /// </summary>
    public static class EngineHost
    {
        /// <summary>
        /// Every frame advances time by this fixed step, unlike Unity, where deltaTime is the
        /// measured length of the previous frame.
        /// </summary>
        public static float FrameStep = 1f / 30f;
        /// <summary>Set by the host: lets real time pass (bounded) while a socket message the game sent awaits its answer.</summary>
        public static Action WaitForSockets;

        static readonly List<GameObject> roots = new List<GameObject>();
        static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static readonly List<KeyValuePair<Object, double>> destroyQueue = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static bool pendingAdditive;
        static AsyncOperation pendingOp;
        static bool inFrame;
        internal static double clock, unscaledClock, fixedClock;

        class InvokeEntry { public MonoBehaviour target; public string method; public double due; public float rate; }

        public static string ActiveScene { get; private set; } = "";
        public static IEnumerable<GameObject> Roots { get { return roots.ToArray(); } }

        public static void Reset()
        {
            foreach (var go in roots.ToArray()) SafeDestroy(go);
            roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); scenes.Clear();
            pendingScene = null; pendingOp = null; ActiveScene = "";
            Placeholders.unfilled.Clear(); Placeholders.missing.Clear();
            clock = unscaledClock = fixedClock = 0;
            Time.Reset();
            Application.QuitRequested = false;
            PlayerPrefs.ClearCache();
            Resources.ClearCache();
        }

        static void SafeDestroy(Object o)
        {
            try { DestroyNow(o); } catch (Exception e) { Debug.LogException(e); }
        }

        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        public static void LoadScene(string name)
        {
            RequestScene(name, false, null);
            // Outside a frame the new scene is built before LoadScene returns, unlike Unity, which
            // loads it only in the next frame. Inside a frame the switch waits for EndOfFrame.
            if (!inFrame) SwitchScene();
        }

        internal static void RequestScene(string name, bool additive, AsyncOperation op)
        {
            pendingScene = name; pendingAdditive = additive; pendingOp = op;
        }

        static void SwitchScene()
        {
            if (pendingScene == null) return;
            if (pendingOp != null)
            {
                pendingOp.progress = 0.9f;
                if (!pendingOp.allowSceneActivation) return;
            }
            string name = pendingScene; bool additive = pendingAdditive; var op = pendingOp;
            pendingScene = null; pendingOp = null;
            Action build;
            if (!scenes.TryGetValue(name, out build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            // Behaviours added this frame start before the old scene goes, as in Unity (a DontDestroyOnLoad in Start keeps them).
            RunStarts();
            if (!additive)
            {
                foreach (var go in roots.ToArray()) if (!go.persistent) SafeDestroy(go);
                ActiveScene = name;
            }
            try { build(); } catch (Exception e) { Debug.LogException(e); }
            if (op != null) { op.progress = 1f; op.isDone = true; }
        }

        public static void Frame()
        {
            inFrame = true;
            try
            {
                WWW.WaitForPending();
                WaitForSockets?.Invoke();
                Time.frameCount++;
                Time.unscaledDeltaTime = FrameStep;
                Time.deltaTime = FrameStep * Time.timeScale;
                clock += Time.deltaTime;
                unscaledClock += FrameStep;

                // A scene requested between frames (by a command or a message) loads before this frame's Update, as in Unity.
                SwitchScene();
                RunStarts();
                float dt = Time.deltaTime;
                // Fixed steps repeat until fixedClock reaches the scaled clock, with no limit on
                // their number, whereas Unity caps the catch-up by Time.maximumDeltaTime.
                while (Time.fixedDeltaTime > 0 && fixedClock + Time.fixedDeltaTime <= clock + 1e-6)
                {
                    fixedClock += Time.fixedDeltaTime;
                    Time.deltaTime = Time.fixedDeltaTime;
                    ForEachRunning("FixedUpdate");
                    ResumeCoroutines(c => c.waitFixed);
                }
                Time.deltaTime = dt;
                ForEachRunning("Update");
                ResumeCoroutines(c => c.Ready());
                RunInvokes();
                ForEachRunning("LateUpdate");
                ResumeCoroutines(c => c.waitEndOfFrame);
                EndOfFrame();
            }
            finally { inFrame = false; }
        }

        /// <summary>Runs frames until the unscaled clock has advanced by seconds, so a paused game (timeScale 0) still returns.</summary>
        public static void RunFor(float seconds)
        {
            double target = unscaledClock + seconds - 1e-6;
            while (unscaledClock < target) Frame();
        }

        /// <summary>A scene object that holds only what the code puts under it: the placeholder rules stop there.</summary>
        public static void MarkPlain(GameObject go)
        {
            go.placeholder = false;
            go.plain = true;
        }

        /// <summary>Children that the code adds itself where it finds none: lookups under placeholders answer null for them.</summary>
        public static void MarkMissing(params string[] names) { Placeholders.missing.UnionWith(names); }

        /// <summary>Game scripts that the placeholder rules leave out of fields: the code sets them.</summary>
        public static void LeaveUnfilled(params Type[] scripts) { Placeholders.unfilled.UnionWith(scripts); }

        public static void MarkPlaceholder(GameObject go)
        {
            go.placeholder = true;
            foreach (var t in go.transform.Subtree())
                foreach (var c in t.go.components.ToArray()) Placeholders.Fill(c);
        }

        public static GameObject FindPath(string path)
        {
            var parts = path.Trim('/').Split('/');
            foreach (var r in roots.OrderBy(o => !o.activeSelf).ToArray())
            {
                var t = Walk(r.transform, parts, 0);
                if (t != null) return t.go;
            }
            return null;
        }

        static Transform Walk(Transform t, string[] parts, int i)
        {
            if (t.go.name != Bare(parts[i], out _)) return null;
            if (i == parts.Length - 1) return t;
            // "NAME#N" is the N-th (from 0) of the siblings named NAME; of same-named ones, those shown
            // (active, and not a slot whose children are all hidden) are tried first.
            string next = Bare(parts[i + 1], out int nth);
            foreach (var c in t.children.Where(c => nth < 0 || c.go.name == next).Skip(Math.Max(nth, 0)).Take(nth < 0 ? int.MaxValue : 1).OrderBy(c => !c.go.activeSelf || c.children.Count > 0 && c.children.All(k => !k.go.activeSelf)).ToArray())
            {
                var r = Walk(c, parts, i + 1);
                if (r != null) return r;
            }
            return null;
        }

        static string Bare(string part, out int nth)
        {
            int hash = part.LastIndexOf('#');
            nth = hash > 0 && int.TryParse(part.Substring(hash + 1), out int n) && n >= 0 ? n : -1;
            return nth < 0 ? part : part.Substring(0, hash);
        }

        // ---- the scene's objects ----

        internal static void AddRoot(GameObject go) { if (!roots.Contains(go)) roots.Add(go); }
        internal static void RemoveRoot(GameObject go) { roots.Remove(go); }
        internal static int RootIndex(GameObject go) { return roots.IndexOf(go); }
        internal static void SetRootIndex(GameObject go, int index)
        {
            if (!roots.Remove(go)) return;
            roots.Insert(Mathf.Clamp(index, 0, roots.Count), go);
        }

        internal static IEnumerable<Transform> AllSceneTransforms()
        {
            foreach (var r in roots.ToArray())
                foreach (var t in r.transform.Subtree()) yield return t;
        }

        internal static IEnumerable<Object> SceneObjectsOfType(Type type)
        {
            foreach (var t in AllSceneTransforms())
            {
                if (!t.go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(t.go)) yield return t.go;
                foreach (var c in t.go.components.ToArray()) if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static GameObject FindActive(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var t in AllSceneTransforms()) if (t.go.name == name && t.go.activeInHierarchy) return t.go;
                return null;
            }
            bool rooted = name[0] == '/';
            var parts = name.Trim('/').Split('/');
            foreach (var t in rooted ? (IEnumerable<Transform>)RootTransforms() : AllSceneTransforms())
            {
                if (t.go.name != parts[0]) continue;
                var found = t.FindPlain(string.Join("/", parts, 1, parts.Length - 1));
                if (found != null && found.go.activeInHierarchy) return found.go;
            }
            return null;
        }

        static IEnumerable<Transform> RootTransforms()
        {
            foreach (var r in roots.ToArray()) yield return r.transform;
        }

        // ---- components and their messages ----

        internal static Component AddComponent(GameObject go, Type type, bool fill)
        {
            if (type == typeof(RectTransform)) return MakeRectTransform(go);
            if (!GameObject.CanAdd(type)) { Debug.LogError("Cannot add component of type " + type); return null; }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var t in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                    if (t != null && go.FindComponent(t) == null && GameObject.CanAdd(t)) AddComponent(go, t, fill);
            var c = (Component)Activator.CreateInstance(type, true);
            c.go = go;
            go.components.Add(c);
            if (fill) Placeholders.Fill(c);
            var b = c as MonoBehaviour;
            if (b != null && go.inScene)
            {
                Register(b);
                Refresh(b);
            }
            return c;
        }

        static Component MakeRectTransform(GameObject go)
        {
            var old = go.transform;
            if (old is RectTransform) return old;
            var rt = new RectTransform();
            rt.go = go;
            rt.parentTr = old.parentTr;
            rt.localPosition = old.localPosition; rt.localRotation = old.localRotation; rt.localScale = old.localScale;
            if (old.parentTr != null) old.parentTr.children[old.parentTr.children.IndexOf(old)] = rt;
            foreach (var c in old.children) { c.parentTr = rt; rt.children.Add(c); }
            go.components[0] = rt;
            go.tr = rt;
            old.destroyed = true;
            return rt;
        }

        /// <summary>Registers the behaviours of a tree that has just entered the scene (a clone) and runs their Awake/OnEnable.</summary>
        internal static void EnterScene(GameObject go)
        {
            foreach (var t in go.transform.Subtree())
                foreach (var c in t.go.components)
                    if (c is MonoBehaviour b) Register(b);
            RefreshTree(go);
        }

        static void Register(MonoBehaviour b)
        {
            if (b.registered) return;
            b.registered = true;
            behaviours.Add(b);
        }

        internal static void RefreshTree(GameObject go)
        {
            foreach (var t in go.transform.Subtree())
                foreach (var c in t.go.components.ToArray())
                    if (c is MonoBehaviour b) Refresh(b);
        }

        internal static void Refresh(Behaviour behaviour)
        {
            var b = behaviour as MonoBehaviour;
            if (b == null || b.destroyed || b.go == null || !b.go.inScene) return;
            bool on = b.go.activeInHierarchy;
            if (on && !b.awoken)
            {
                b.awoken = true;
                Messages.Lifecycle(b, "Awake");
                if (b.destroyed) return;
                on = b.go.activeInHierarchy;
            }
            bool want = on && b.enabled;
            if (want && !b.enabledState)
            {
                b.enabledState = true;
                Messages.Lifecycle(b, "OnEnable");
            }
            else if (!want && b.enabledState)
            {
                b.enabledState = false;
                Messages.Lifecycle(b, "OnDisable");
            }
            if (!on) StopCoroutines(b, c => true);
        }

        static void RunStarts()
        {
            // At most 100 passes run per call, unlike Unity, which has no such limit. A behaviour
            // first enabled in a later pass gets Start only on the next call.
            for (int round = 0; round < 100; round++)
            {
                bool any = false;
                foreach (var b in behaviours.ToArray())
                {
                    if (b.started || b.destroyed || !b.enabledState) continue;
                    b.started = true; any = true;
                    Messages.Lifecycle(b, "Start");
                }
                if (!any) break;
            }
        }

        static void ForEachRunning(string message)
        {
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enabledState && !b.destroyed && Messages.Has(b, message)) Messages.Lifecycle(b, message);
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            if (routine == null) return null;
            if (!owner.go.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var c = new Coroutine(owner, routine, methodName);
            coroutines.Add(c);
            c.Step();
            return c;
        }

        internal static void StopCoroutines(MonoBehaviour owner, Predicate<Coroutine> which)
        {
            foreach (var c in coroutines.ToArray())
                if (c.owner == owner && which(c)) { c.Finish(); coroutines.Remove(c); }
        }

        static void ResumeCoroutines(Predicate<Coroutine> ready)
        {
            foreach (var c in coroutines.ToArray())
            {
                if (c.done) { coroutines.Remove(c); continue; }
                bool go;
                try { go = ready(c); }
                catch (Exception e) { Debug.LogException(e, c.owner); c.Finish(); go = false; }
                if (go) c.Step();
                if (c.done) coroutines.Remove(c);
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour target, string method, float time, float rate)
        {
            invokes.Add(new InvokeEntry { target = target, method = method, due = clock + Math.Max(0f, time), rate = rate });
        }

        internal static void CancelInvoke(MonoBehaviour target, string method)
        {
            invokes.RemoveAll(e => e.target == (object)target && (method == null || e.method == method));
        }

        internal static bool IsInvoking(MonoBehaviour target, string method)
        {
            return invokes.Exists(e => e.target == (object)target && (method == null || e.method == method));
        }

        static void RunInvokes()
        {
            foreach (var e in invokes.ToArray())
            {
                if (!invokes.Contains(e)) continue;
                if (e.target.destroyed) { invokes.Remove(e); continue; }
                if (e.due > clock + 1e-6) continue;
                if (e.rate > 0f) e.due += e.rate; else invokes.Remove(e);
                if (!e.target.go.activeInHierarchy) continue;
                if (Messages.HasParameterless(e.target, e.method)) Messages.Call(e.target, e.method, null, false);
                else Debug.LogError("Trying to Invoke method: " + e.target.GetType().Name + "." + e.method + " couldn't be called.");
            }
        }

        // ---- destruction ----

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, double>(obj, clock + Math.Max(0f, delay)));
        }

        static void EndOfFrame()
        {
            foreach (var e in destroyQueue.ToArray())
            {
                if (e.Value > clock + 1e-6) continue;
                destroyQueue.Remove(e);
                if (e.Key) SafeDestroy(e.Key);
            }
            SwitchScene();
        }

        internal static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go != null)
            {
                var all = new List<Transform>(go.transform.Subtree());
                foreach (var t in all)
                    foreach (var c in t.go.components.ToArray())
                        if (c is MonoBehaviour b && b.enabledState) { b.enabledState = false; Messages.Lifecycle(b, "OnDisable"); }
                foreach (var t in all)
                    foreach (var c in t.go.components.ToArray())
                        if (c is MonoBehaviour b && b.awoken && !b.destroyed) { Messages.Lifecycle(b, "OnDestroy"); }
                foreach (var t in all)
                {
                    foreach (var c in t.go.components) Forget(c);
                    t.go.destroyed = true;
                }
                if (go.transform.parentTr != null) go.transform.parentTr.children.Remove(go.transform);
                else roots.Remove(go);
                return;
            }
            var comp = obj as Component;
            if (comp != null)
            {
                if (comp is Transform) { Debug.LogError("Destroying the transform component is not allowed."); return; }
                if (comp is MonoBehaviour b)
                {
                    if (b.enabledState) { b.enabledState = false; Messages.Lifecycle(b, "OnDisable"); }
                    if (b.awoken) Messages.Lifecycle(b, "OnDestroy");
                }
                Forget(comp);
                comp.go?.components.Remove(comp);
                return;
            }
            obj.destroyed = true;
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            // Compared as a plain reference: the destroyed behaviour already equals null.
            var b = c as MonoBehaviour;
            if ((object)b == null) return;
            if (b.registered) behaviours.Remove(b);
            b.registered = false;
            StopCoroutines(b, x => true);
            CancelInvoke(b, null);
        }
    }
}
