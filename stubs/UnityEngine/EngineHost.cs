// Stand-in for the engine's player loop: scenes, frame stepping, lifecycle bookkeeping, pointer clicks (host API).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 0.02f;
        static readonly Dictionary<int, (string name, Action build)> scenes = new();
        static readonly Dictionary<Type, int> orders = new();
        static List<Behaviour> ordered = new();
        static (int index, AsyncOperation op)? pendingLoad;
        static int? pendingSync;
        internal static readonly List<GameObject> objects = new();
        internal static readonly List<Coroutine> coroutines = new();
        internal static readonly List<(Object obj, double due)> destroyQueue = new();
        internal static readonly Dictionary<int, string> layers = new();
        internal static bool building, dirty = true, inStep;
        internal static int frame, sceneIndex = -1;
        internal static string sceneName = "";

        public static event Action Ticked;
        internal static event Action Resetting;
        public static bool QuitRequested { get; set; }
        public static IReadOnlyList<GameObject> SceneObjects => objects.ToArray();

        static EngineHost() => Reset();

        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);
        public static void SetLayer(int index, string name) => layers[index] = name;

        internal static readonly Dictionary<int, (string name, Bounds region)> navAreas = new();

        /// <summary>A navmesh area (beyond Walkable, Not Walkable, Jump) over the ground within region's x and z.</summary>
        public static void SetNavMeshArea(int index, string name, Bounds region) => navAreas[index] = (name, region);

        public static GameObject CreatePrefab(string name)
        {
            var go = new GameObject(name);
            RemoveTree(go);
            return go;
        }

        public static void LoadScene(int buildIndex)
        {
            if (!scenes.TryGetValue(buildIndex, out var s)) throw new ArgumentException($"Scene {buildIndex} is not registered.");
            foreach (var go in objects.ToArray()) if (go.transform.parentT is null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics.pairs.Clear();
            sceneIndex = buildIndex;
            sceneName = s.name;
            building = true;
            try { s.build(); }
            finally { building = false; dirty = true; }
            foreach (var b in Ordered()) b.Refresh();
        }

        internal static void RequestLoad(int index, AsyncOperation op)
        {
            // A load requested outside Step runs at once here, while Unity's
            // SceneManager.LoadScene completes in the next frame; inside Step the load waits until
            // the frame has finished.
            if (op == null) { if (inStep) pendingSync = index; else LoadScene(index); }
            else pendingLoad = (index, op);
        }

        public static void Step()
        {
            inStep = true;
            frame++;
            // Every frame advances by a fixed 0.02 s times timeScale, not by measured real time as
            // in Unity; Run(1) gives Round(1 / 0.02) = 50 frames.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.unscaledDeltaTime = FrameTime;
            Time.T += 0.02 * Time.timeScale;
            Time.U += 0.02;
            try
            {
                if (pendingLoad is var (index, op))
                {
                    pendingLoad = null;
                    LoadScene(index);
                    op.isDone = true;
                }
                for (bool any = true; any;)
                {
                    any = false;
                    foreach (var b in Ordered())
                        if (!b.started && b.awoken && Live(b)) { b.started = any = true; Msg.Call(b, "Start"); }
                }
                // This loop sends Start, Update and LateUpdate but never FixedUpdate, which Unity
                // sends on its fixed timestep.
                foreach (var b in Ordered()) if (b.started && Live(b)) Msg.Call(b, "Update");
                if (Ticked != null)
                    foreach (Action h in Ticked.GetInvocationList())
                        try { h(); } catch (Exception e) { Debug.LogException(e); }
                foreach (var c in coroutines.ToArray())
                {
                    if (c.owner.destroyed) c.done = true;
                    if (!c.done && c.Ready()) c.Advance();
                }
                coroutines.RemoveAll(c => c.done);
                Physics.Tick();
                foreach (var b in Ordered()) if (b.started && Live(b)) Msg.Call(b, "LateUpdate");
                foreach (var a in Live<Animator>()) a.Tick();
                foreach (var a in Live<AudioSource>()) a.Tick();
                for (int i; (i = destroyQueue.FindIndex(x => x.due <= Time.T + 1e-6)) >= 0;)
                {
                    var o = destroyQueue[i].obj;
                    destroyQueue.RemoveAt(i);
                    DestroyNow(o);
                }
            }
            finally
            {
                Input.EndFrame();
                inStep = false;
            }
            if (pendingSync is int sync) { pendingSync = null; LoadScene(sync); }
        }

        public static void Run(float seconds)
        {
            for (int i = 0, n = (int)Math.Round(seconds / (double)FrameTime); i < n && !QuitRequested; i++) Step();
        }

        /// <summary>
        /// Handlers run only on the components of go itself, with no raycast; Unity's event system
        /// also passes pointer events up the parent chain to the first object that handles them.
        /// </summary>
        public static void Click(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            var e = new PointerEventData { position = Input.mousePosition };
            Send<IPointerEnterHandler>(go, h => h.OnPointerEnter(e));
            Send<IPointerDownHandler>(go, h => h.OnPointerDown(e));
            Send<IPointerUpHandler>(go, h => h.OnPointerUp(e));
            Send<IPointerClickHandler>(go, h => h.OnPointerClick(e));
        }

        public static void PointerExit(GameObject go)
        {
            if (go == null || !go.activeInHierarchy) return;
            Send<IPointerExitHandler>(go, h => h.OnPointerExit(new PointerEventData { position = Input.mousePosition }));
        }

        static void Send<T>(GameObject go, Action<T> act)
        {
            foreach (var c in go.comps.ToArray())
                if (c is T h && !c.destroyed && (!(c is Behaviour b) || b.isActiveAndEnabled))
                    try { act(h); } catch (Exception ex) { Debug.LogException(ex); }
        }

        public static void Reset()
        {
            Resetting?.Invoke();
            scenes.Clear();
            objects.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            Physics.pairs.Clear();
            Physics.ignored.Clear();
            pendingLoad = null;
            pendingSync = null;
            building = inStep = QuitRequested = false;
            dirty = true;
            frame = 0;
            sceneIndex = -1;
            sceneName = "";
            Time.T = Time.U = 0;
            Time.deltaTime = Time.unscaledDeltaTime = FrameTime;
            Time.timeScale = 1;
            Input.Reset();
            Cursor.visible = true;
            Cursor.lockState = CursorLockMode.None;
            Random.InitState(0);
            navAreas.Clear();
            layers.Clear();
            foreach (var (i, n) in new[] { (0, "Default"), (1, "TransparentFX"), (2, "Ignore Raycast"), (4, "Water"), (5, "UI") }) layers[i] = n;
        }

        static bool Live(Behaviour b) => !b.destroyed && b.en && b.gameObject.inScene && b.gameObject.activeInHierarchy;

        internal static List<T> Live<T>() where T : Component
        {
            var l = new List<T>();
            foreach (var go in objects)
                if (go.activeInHierarchy)
                    foreach (var c in go.comps) if (c is T t) l.Add(t);
            return l;
        }

        static Behaviour[] Ordered()
        {
            if (dirty)
            {
                dirty = false;
                ordered = objects.SelectMany(g => g.comps).OfType<Behaviour>().ToList();
                ordered.Sort((a, b) => Order(a) != Order(b) ? Order(a).CompareTo(Order(b)) : a.id.CompareTo(b.id));
            }
            return ordered.ToArray();
        }

        static int Order(Behaviour b)
        {
            var t = b.GetType();
            if (!orders.TryGetValue(t, out var o))
                orders[t] = o = t.GetCustomAttributes(typeof(DefaultExecutionOrder), true) is DefaultExecutionOrder[] a && a.Length > 0 ? a[0].order : 0;
            return o;
        }

        internal static void AddTree(GameObject root)
        {
            foreach (var g in root.Tree())
                if (!g.inScene && !g.destroyed) { g.inScene = true; objects.Add(g); dirty = true; }
            RefreshTree(root);
        }

        internal static void RemoveTree(GameObject root)
        {
            foreach (var g in root.Tree())
                if (g.inScene) { g.inScene = false; objects.Remove(g); dirty = true; }
        }

        internal static void RefreshTree(GameObject root)
        {
            if (building || !root.inScene) return;
            foreach (var g in root.Tree())
                foreach (var c in g.comps.ToArray())
                    if (c is Behaviour b) b.Refresh();
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            switch (o)
            {
                case GameObject go:
                    var all = go.Tree().ToList();
                    var bs = all.SelectMany(g => g.comps).OfType<Behaviour>().ToList();
                    if (go.inScene)
                    {
                        foreach (var b in bs) if (b.enabledSent) { b.enabledSent = false; Msg.Call(b, "OnDisable"); }
                        foreach (var b in bs) if (b.awoken) Msg.Call(b, "OnDestroy");
                    }
                    foreach (var g in all)
                    {
                        g.destroyed = true;
                        foreach (var c in g.comps) c.MarkDestroyed();
                    }
                    RemoveTree(go);
                    go.transform.parentT?.kids.Remove(go.transform);
                    go.transform.parentT = null;
                    break;
                case Transform:
                    Debug.LogError("Destroying the transform component is not permitted.");
                    return;
                case Component c:
                    if (c is Behaviour b1 && c.gameObject.inScene)
                    {
                        if (b1.enabledSent) { b1.enabledSent = false; Msg.Call(b1, "OnDisable"); }
                        if (b1.awoken) Msg.Call(b1, "OnDestroy");
                    }
                    c.MarkDestroyed();
                    c.gameObject.comps.Remove(c);
                    dirty = true;
                    break;
                case ScriptableObject so:
                    Msg.Call(so, "OnDisable");
                    Msg.Call(so, "OnDestroy");
                    so.destroyed = true;
                    break;
                default:
                    o.destroyed = true;
                    break;
            }
            foreach (var c in coroutines) if (c.owner.destroyed) c.done = true;
        }
    }
}
