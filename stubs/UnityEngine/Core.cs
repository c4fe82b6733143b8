// Stand-in for the game engine's core (UnityEngine): objects, components, transforms, the player
// loop with its lifecycle calls, coroutines and main-thread SynchronizationContext, scene loading.
// Nothing is drawn. EngineHost holds the entry points that the host program (example/, tests) uses.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public class Object
    {
        private string _name;
        internal bool destroyed;

        public virtual string name { get => _name; set => _name = value; }

        public static GameObject Instantiate(GameObject original, Transform parent) => EngineHost.Clone(original, parent);

        public static void Destroy(Object obj) => EngineHost.destroyQueue.Add(obj);

        public static T FindObjectOfType<T>() where T : Object =>
            EngineHost.objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().FirstOrDefault();

        public override string ToString() => name;
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;

        public Transform transform { get; }
        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy =>
            !destroyed && activeSelf && (transform.parent == null ? !isAsset : transform.parent.gameObject.activeInHierarchy);

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            EngineHost.objects.Add(this);
            foreach (var type in components.Where(t => !typeof(Transform).IsAssignableFrom(t)))
                AddComponent(type);
        }

        public void SetActive(bool value)
        {
            if (activeSelf == value)
                return;
            bool was = activeInHierarchy;
            activeSelf = value;
            if (was != activeInHierarchy && !EngineHost.loading)
                EngineHost.SetActiveState(this, value);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                if (GetComponent(req.type) == null)
                    AddComponent(req.type);
            var component = (Component)Activator.CreateInstance(type, true);
            component.gameObject = this;
            components.Add(component);
            if (!EngineHost.loading && activeInHierarchy && component is MonoBehaviour mb)
                EngineHost.Activate(mb);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);

        public T[] GetComponentsInChildren<T>() =>
            components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
    }

    public class Behaviour : Component
    {
        public bool enabled { get; set; } = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, enabledState;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine { owner = this };
            coroutine.stack.Push(routine);
            EngineHost.Step(coroutine);
            if (!coroutine.done)
                EngineHost.coroutines.Add(coroutine);
            return coroutine;
        }
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform _parent;

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;
        public Vector3 eulerAngles { get; set; }

        public Vector3 position
        {
            get => (_parent == null ? Vector3.zero : _parent.position) + localPosition;
            set => localPosition = value - (_parent == null ? Vector3.zero : _parent.position);
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];

        public Transform parent
        {
            get => _parent;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var world = position;
            _parent?.children.Remove(this);
            _parent = newParent;
            newParent?.children.Add(this);
            if (worldPositionStays)
                position = world;
        }

        public void SetAsFirstSibling()
        {
            if (_parent == null)
                return;
            _parent.children.Remove(this);
            _parent.children.Insert(0, this);
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition { get; set; }
        public Vector2 sizeDelta { get; set; }
        public Rect rect => new Rect(-sizeDelta.x / 2, -sizeDelta.y / 2, sizeDelta.x, sizeDelta.y);
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
    public sealed class RequireComponent : Attribute
    {
        public readonly Type type;
        public RequireComponent(Type type) { this.type = type; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        internal object wait;
        internal int waitFrame;
        internal float waitUntil;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> _predicate;
        public WaitUntil(Func<bool> predicate) { _predicate = predicate; }
        public override bool keepWaiting => !_predicate();
    }

    public class AsyncOperation : YieldInstruction
    {
        public virtual bool isDone => true;
    }

    /// <summary>The host's side of the engine: scenes, frames, keys, assets and quitting.</summary>
    public static class EngineHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static bool loading;
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        private static readonly MainThreadContext context = new MainThreadContext();
        private static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();
        private static int? pendingScene;
        private static bool quitRequested;
        private static double lastFrame;

        /// <summary>Real time between two frames of Run.</summary>
        public static float FrameStep { get; set; } = 1f / 60f;
        public static bool IsRunning { get; private set; }
        public static int FrameCount { get; private set; }

        public static void RegisterScene(int buildIndex, Action builder) => scenes[buildIndex] = builder;

        /// <summary>Marks a GameObject as an asset (a prefab): it lives outside the scene and only its clones run.</summary>
        public static GameObject MakeAsset(GameObject go)
        {
            go.isAsset = true;
            return go;
        }

        /// <summary>Installs the main thread's context and loads the scene now.</summary>
        public static void Start(int buildIndex)
        {
            SynchronizationContext.SetSynchronizationContext(context);
            context.mainThread = Thread.CurrentThread;
            quitRequested = false;
            IsRunning = true;
            lastFrame = clock.Elapsed.TotalSeconds;
            LoadNow(buildIndex);
        }

        /// <summary>Queues an action for the main thread (the host's input reader uses it).</summary>
        public static void Post(Action action) => context.Post(_ => action(), null);

        public static void PressKey(KeyCode key) => Input.Press(key);

        /// <summary>Runs frames at the fixed step until Application.Quit or until the condition holds.</summary>
        public static bool Run(Func<bool> until = null, float timeoutSeconds = float.PositiveInfinity)
        {
            var end = clock.Elapsed.TotalSeconds + timeoutSeconds;
            while (IsRunning && clock.Elapsed.TotalSeconds < end)
            {
                if (until != null && until())
                    return true;
                var next = lastFrame + FrameStep;
                var wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
                RunFrame();
            }
            return until != null && until();
        }

        public static void RunFrame()
        {
            var now = clock.Elapsed.TotalSeconds;
            Time.deltaTime = Time.unscaledDeltaTime = (float)(now - lastFrame);
            Time.time = (float)now;
            lastFrame = now;
            FrameCount++;
            Input.NextFrame();

            var behaviours = Live().ToList();
            foreach (var mb in behaviours.Where(b => !b.started && IsLive(b)))
            {
                mb.started = true;
                Call(mb, "Start");
            }
            foreach (var mb in behaviours.Where(IsLive)) Call(mb, "Update");
            foreach (var c in coroutines.ToList())
            {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) coroutines.Remove(c);
                else Step(c);
            }
            coroutines.RemoveAll(c => c.done);
            foreach (var mb in behaviours.Where(IsLive)) Call(mb, "LateUpdate");
            context.Drain();

            foreach (var obj in destroyQueue.ToList())
                DestroyNow(obj);
            destroyQueue.Clear();
            if (pendingScene is int scene)
                LoadNow(scene);
            if (quitRequested)
            {
                foreach (var mb in objects.SelectMany(go => go.components).OfType<MonoBehaviour>().ToList())
                    Call(mb, "OnApplicationQuit");
                IsRunning = false;
            }
        }

        internal static void RequestLoad(int buildIndex) => pendingScene = buildIndex;
        internal static void RequestQuit() => quitRequested = true;

        private static bool IsLive(MonoBehaviour mb) => !mb.destroyed && mb.enabled && mb.gameObject.activeInHierarchy;

        private static IEnumerable<MonoBehaviour> Live() =>
            objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<MonoBehaviour>().Where(mb => mb.enabled);

        private static void LoadNow(int buildIndex)
        {
            pendingScene = null;
            foreach (var go in objects.ToList().Where(go => go.transform.parent == null))
                DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            loading = true;
            try { scenes[buildIndex](); }
            finally { loading = false; }
            foreach (var go in objects.Where(go => go.transform.parent == null && go.activeInHierarchy).ToList())
                SetActiveState(go, true);
        }

        private static void DestroyNow(Object obj)
        {
            var go = obj as GameObject;
            if (go == null || go.destroyed)
                return;
            if (go.activeInHierarchy)
                SetActiveState(go, false);
            foreach (var t in go.GetComponentsInChildren<Transform>())
            {
                t.gameObject.destroyed = true;
                foreach (var c in t.gameObject.components) c.destroyed = true;
                objects.Remove(t.gameObject);
            }
            go.transform.SetParent(null, false);
        }

        internal static void SetActiveState(GameObject go, bool active)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active) Activate(mb);
                else if (mb.enabledState)
                {
                    mb.enabledState = false;
                    Call(mb, "OnDisable");
                }
            }
            foreach (var child in go.transform.children.ToList())
                if (child.gameObject.activeSelf)
                    SetActiveState(child.gameObject, active);
        }

        internal static void Activate(MonoBehaviour mb)
        {
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.enabledState && mb.gameObject.activeInHierarchy)
            {
                mb.enabledState = true;
                Call(mb, "OnEnable");
            }
        }

        /// <summary>Calls a lifecycle method found by name on the type or a base type, private ones included.</summary>
        internal static void Call(MonoBehaviour mb, string method)
        {
            var type = mb.GetType();
            if (!methods.TryGetValue((type, method), out var info))
            {
                for (var t = type; info == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    info = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = info;
            }
            try { info?.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        internal static void Step(Coroutine c)
        {
            while (true)
            {
                switch (c.wait)
                {
                    case null: break;
                    case Coroutine inner when !inner.done: return;
                    case AsyncOperation op when !op.isDone: return;
                    case WaitForSeconds _ when Time.time < c.waitUntil: return;
                    case int _ when FrameCount <= c.waitFrame: return;
                }
                c.wait = null;
                var top = c.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    c.done = true;
                    return;
                }
                if (!moved)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0)
                    {
                        c.done = true;
                        return;
                    }
                    continue;
                }
                switch (top.Current)
                {
                    case IEnumerator nested:
                        c.stack.Push(nested);
                        continue;
                    case WaitForSeconds w:
                        c.waitUntil = Time.time + w.seconds;
                        c.wait = w;
                        return;
                    case YieldInstruction y:
                        c.wait = y;
                        return;
                    default:
                        c.wait = 0;
                        c.waitFrame = FrameCount;
                        return;
                }
            }
        }

        internal static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            bool wasLoading = loading;
            loading = true;
            GameObject root;
            try
            {
                root = CloneTree(original, parent, map);
                root.name = original.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
                    CopyFields(pair.Key, pair.Value, map);
            }
            finally { loading = wasLoading; }
            if (!loading && root.activeInHierarchy)
                SetActiveState(root, true);
            return root;
        }

        private static GameObject CloneTree(GameObject original, Transform parent, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(original.name, original.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes);
            copy.SetActive(original.activeSelf);
            map[original] = copy;
            map[original.transform] = copy.transform;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = original.transform.localPosition;
            copy.transform.localScale = original.transform.localScale;
            copy.transform.eulerAngles = original.transform.eulerAngles;
            if (original.transform is RectTransform r)
            {
                ((RectTransform)copy.transform).anchoredPosition = r.anchoredPosition;
                ((RectTransform)copy.transform).sizeDelta = r.sizeDelta;
            }
            foreach (var component in original.components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.gameObject = copy;
                copy.components.Add(clone);
                map[component] = clone;
            }
            foreach (var child in original.transform.children)
                CloneTree(child.gameObject, copy.transform, map);
            return copy;
        }

        private static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            if (from is Behaviour b) ((Behaviour)to).enabled = b.enabled;
            for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    f.SetValue(to, Remap(f.GetValue(from), map));
        }

        private static object Remap(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o: return map.TryGetValue(o, out var mapped) ? mapped : o;
                case Array a when typeof(Object).IsAssignableFrom(a.GetType().GetElementType()):
                    var array = (Array)a.Clone();
                    for (int i = 0; i < array.Length; i++) array.SetValue(Remap(array.GetValue(i), map), i);
                    return array;
                case IList list when value.GetType().IsGenericType && typeof(Object).IsAssignableFrom(value.GetType().GetGenericArguments()[0]):
                    var copy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list) copy.Add(Remap(item, map));
                    return copy;
                default: return value;
            }
        }

        private sealed class MainThreadContext : SynchronizationContext
        {
            private readonly ConcurrentQueue<(SendOrPostCallback, object)> _queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
            internal Thread mainThread;

            public override void Post(SendOrPostCallback d, object state) => _queue.Enqueue((d, state));

            public override void Send(SendOrPostCallback d, object state)
            {
                if (Thread.CurrentThread == mainThread)
                {
                    d(state);
                    return;
                }
                using var done = new ManualResetEventSlim();
                Post(s => { try { d(s); } finally { done.Set(); } }, state);
                done.Wait();
            }

            public override SynchronizationContext CreateCopy() => this;

            /// <summary>Runs what was queued before this frame's drain; what that posts waits for the next frame.</summary>
            internal void Drain()
            {
                for (int n = _queue.Count; n > 0 && _queue.TryDequeue(out var item); n--)
                {
                    try { item.Item1(item.Item2); }
                    catch (Exception e) { Debug.LogException(e); }
                }
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex);
    }
}
