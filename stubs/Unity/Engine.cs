// Stand-in for the Unity engine core (UnityEngine object model, life cycle, coroutines, time,
// scenes) and the host API that plays Unity's part here. Nothing renders; see README.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        string objName = "";
        internal bool destroyed;
        public string name { get => GetName(); set => SetName(value); }
        internal virtual string GetName() => objName;
        internal virtual void SetName(string value) => objName = value;

        static bool Alive(Object o) => (object)o != null && !o.destroyed;
        public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => Alive(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && !Alive(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => $"{name} ({GetType().FullName})";

        public static void Destroy(Object obj) => Engine.Destroy(obj);
        public static void DestroyImmediate(Object obj) => Engine.DestroyNow(obj);
        public static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go) go.transform.root.gameObject.sceneData = SceneManager.DontDestroy;
        }
        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();
        /// <summary>
        /// For a type that is not a component, only GameObjects are searched, and inactive ones are
        /// included. Unity leaves inactive objects out, and it can also find loaded assets such as
        /// a ScriptableObject, which this stub never returns.
        /// </summary>
        public static T[] FindObjectsOfType<T>() where T : Object =>
            typeof(Component).IsAssignableFrom(typeof(T))
                ? Engine.Objects.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().Where(c => c).ToArray()
                : Engine.Objects.OfType<T>().ToArray();
        /// <summary>
        /// The original is cast straight to GameObject, so passing a component throws here. Unity
        /// would clone that component's GameObject and return the matching component on the clone.
        /// worldPositionStays is ignored.
        /// </summary>
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            var source = (GameObject)(object)original;
            var clone = Engine.Clone(source, parent);
            clone.name = source.name + "(Clone)";
            return (T)(object)clone;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool activeField = true;
        internal SceneData sceneData;
        public Transform transform { get; internal set; }
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }

        public GameObject(string name)
        {
            this.name = name;
            sceneData = Engine.Building ?? SceneManager.Active;
            Engine.Objects.Add(this);
            transform = new Transform();
            Attach(transform);
        }
        public GameObject gameObject => this;
        public bool activeSelf => activeField;
        public bool activeInHierarchy => activeField && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);
        public bool CompareTag(string t) => tag == t;

        public void SetActive(bool value)
        {
            if (activeField == value) return;
            activeField = value;
            Engine.Refresh(this);
        }

        void Attach(Component c)
        {
            c.gameObject = this;
            components.Add(c);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform) && transform is not RectTransform)
            {
                var rt = new RectTransform();
                rt.CopyFrom(transform);
                components[components.IndexOf(transform)] = rt;
                rt.gameObject = this;
                transform = rt;
                return rt;
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            Serializer.ApplyDefaults(c);
            Engine.Added(c);
            return c;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault(c => c is not Object o || o);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();
        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Subtree(this).Where(go => includeInactive || go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();
        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
                if (t.gameObject.GetComponent<T>() is T found) return found;
            return default;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        internal override string GetName() => gameObject.name;
        internal override void SetName(string value) => gameObject.name = value;
        public string tag { get => gameObject.tag; set => gameObject.tag = value; }
        public bool CompareTag(string t) => gameObject.CompareTag(t);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        [SerializeField] internal bool m_Enabled = true;
        public bool enabled
        {
            get => m_Enabled;
            set { if (m_Enabled == value) return; m_Enabled = value; if (this is MonoBehaviour mb) Engine.Refresh(mb); }
        }
        public bool isActiveAndEnabled => m_Enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started, running;

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError($"Coroutine couldn't be started because the game object '{name}' is inactive!");
                return null;
            }
            var c = new Coroutine(this, routine);
            Engine.Coroutines.Add(c);
            c.Step();
            return c;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopCoroutine(IEnumerator routine)
        {
            foreach (var c in Engine.Coroutines.Where(c => c.routine == routine)) c.done = true;
        }
        public void StopAllCoroutines()
        {
            foreach (var c in Engine.Coroutines.Where(c => c.owner == this)) c.done = true;
        }
        public static void print(object message) => Debug.Log(message);
    }

    public class ScriptableObject : Object
    {
        /// <summary>
        /// Unity sends Awake and OnEnable to a new ScriptableObject. This stub sends no message and
        /// only fills the defaults of serialized fields.
        /// </summary>
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var so = (T)Activator.CreateInstance(typeof(T), true);
            Serializer.ApplyDefaults(so);
            return so;
        }
    }

    public class YieldInstruction { }
    public class WaitForSeconds : YieldInstruction
    {
        internal float seconds;
        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }
    public class WaitForSecondsRealtime : YieldInstruction
    {
        internal float seconds;
        public WaitForSecondsRealtime(float time) => seconds = time;
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator routine;
        internal bool done;
        int lastFrame = -1;
        Func<bool> ready = () => true;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; this.routine = routine; }

        internal void Resume()
        {
            if (!done && lastFrame != Time.frameCount && ready()) Step();
        }

        internal void Step()
        {
            lastFrame = Time.frameCount;
            try
            {
                if (!routine.MoveNext()) { done = true; return; }
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
                return;
            }
            switch (routine.Current)
            {
                case WaitForSeconds w:
                    var at = Time.time + w.seconds;
                    ready = () => Time.time >= at;
                    break;
                case WaitForSecondsRealtime w:
                    var rat = Time.unscaledTime + w.seconds;
                    ready = () => Time.unscaledTime >= rat;
                    break;
                case AsyncOperation op:
                    ready = () => op.isDone;
                    break;
                case Coroutine other:
                    ready = () => other.done;
                    break;
                case IEnumerator nested:
                    var child = owner.StartCoroutine(nested);
                    ready = () => child == null || child.done;
                    break;
                default:
                    ready = () => true;
                    break;
            }
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> handlers;
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else handlers += value; }
            remove => handlers -= value;
        }
        internal void Complete()
        {
            isDone = true;
            handlers?.Invoke(this);
        }
    }

    public static class Time
    {
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    /// <summary>The engine's internal bookkeeping: objects, life cycle messages, frames.</summary>
    internal static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Coroutine> Coroutines = new List<Coroutine>();
        internal static readonly List<Action> NextFrame = new List<Action>();
        internal static readonly List<Action> EveryFrame = new List<Action>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static List<MonoBehaviour> pendingAwake;
        internal static SceneData Building;
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static IEnumerable<GameObject> Subtree(GameObject go) =>
            new[] { go }.Concat(go.transform.children.SelectMany(c => Subtree(c.gameObject)));

        internal static IEnumerable<MonoBehaviour> Behaviours => Objects.SelectMany(go => go.components).OfType<MonoBehaviour>();

        internal static object Send(Component target, string message, params object[] args)
        {
            var type = target.GetType();
            if (!messages.TryGetValue((type, message), out var method))
            {
                for (var t = type; t != null && method == null; t = t.BaseType)
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == args.Length);
                messages[(type, message)] = method;
            }
            if (method == null) return null;
            try
            {
                var result = method.Invoke(target, args);
                if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
                return result;
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void Added(Component c)
        {
            if (c is not MonoBehaviour mb) return;
            if (pendingAwake != null) pendingAwake.Add(mb);
            else Refresh(mb);
        }

        /// <summary>Brings a behaviour's Awake/OnEnable/OnDisable state in line with its object.</summary>
        internal static void Refresh(MonoBehaviour mb)
        {
            if (mb.destroyed || pendingAwake != null && !mb.awoken) return;
            var active = mb.gameObject.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            var run = active && mb.m_Enabled && !mb.destroyed;
            if (run && !mb.running) { mb.running = true; Send(mb, "OnEnable"); }
            else if (!run && mb.running) { mb.running = false; Send(mb, "OnDisable"); }
            if (!active) mb.StopAllCoroutines();
        }

        internal static void Refresh(GameObject go)
        {
            foreach (var mb in Subtree(go).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) Refresh(mb);
        }

        internal static void Build(SceneData scene, Action build)
        {
            var outer = (Building, pendingAwake);
            Building = scene;
            pendingAwake = new List<MonoBehaviour>();
            var awake = pendingAwake;
            try { build(); }
            finally { (Building, pendingAwake) = outer; }
            foreach (var mb in awake) Refresh(mb);
        }

        internal static void Destroy(Object o)
        {
            if (o) pendingDestroy.Add(o);
        }

        internal static void DestroyNow(Object o)
        {
            if (!o) return;
            switch (o)
            {
                case GameObject go:
                    foreach (var child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                    foreach (var c in go.components.Where(c => c is not Transform).ToList()) DestroyNow(c);
                    go.transform.SetParent(null, true);
                    go.transform.destroyed = true;
                    Objects.Remove(go);
                    break;
                case Transform:
                    DestroyNow(((Component)o).gameObject);
                    return;
                case Component c:
                    if (c is MonoBehaviour mb)
                    {
                        if (mb.running) { mb.running = false; Send(mb, "OnDisable"); }
                        mb.StopAllCoroutines();
                        if (mb.awoken) Send(mb, "OnDestroy");
                    }
                    c.gameObject.components.Remove(c);
                    break;
            }
            o.destroyed = true;
        }

        internal static GameObject Clone(GameObject source, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            var pairs = new List<(Component from, Component to)>();
            GameObject Copy(GameObject src, Transform newParent)
            {
                var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeField = src.activeField };
                map[src] = go;
                go.transform.CopyFrom(src.transform);
                go.transform.SetParent(newParent, false);
                map[src.transform] = go.transform;
                // Transforms are skipped, so the clone keeps the plain Transform its constructor
                // made. A RectTransform on the source is not carried over to the clone, while
                // Unity keeps it.
                foreach (var c in src.components.Where(c => c is not Transform))
                {
                    var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                    copy.gameObject = go;
                    go.components.Add(copy);
                    map[c] = copy;
                    pairs.Add((c, copy));
                }
                foreach (var child in src.transform.children) Copy(child.gameObject, go.transform);
                return go;
            }
            var root = Copy(source, null); // parented after the copy: the parent may be the source itself
            foreach (var (from, to) in pairs) Serializer.CopyFields(from, to, map);
            root.transform.SetParent(parent, false);
            foreach (var (_, to) in pairs) Added(to);
            return root;
        }

        /// <summary>
        /// Only Start and Update are sent to behaviours here. FixedUpdate and LateUpdate, which
        /// Unity also sends every frame, never run in this stub.
        /// </summary>
        internal static void Frame(float seconds)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = seconds;
            Time.unscaledTime += seconds;
            Time.deltaTime = seconds * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();
            foreach (var action in Drain(NextFrame)) action();
            Host.MainThread.Run();
            foreach (var action in EveryFrame.ToList()) action();
            var behaviours = Behaviours.ToList();
            foreach (var mb in behaviours)
                if (mb.running && !mb.started && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
            foreach (var mb in behaviours)
                if (mb.running && mb.started && !mb.destroyed) Send(mb, "Update");
            foreach (var c in Coroutines.ToList())
                if (c.owner.destroyed) c.done = true; else c.Resume();
            Coroutines.RemoveAll(c => c.done);
            Physics.UpdateTriggers();
            Rendering.RenderPipelineManager.RenderFrame();
            foreach (var o in Drain(pendingDestroy)) DestroyNow(o);
            Input.EndFrame();
        }

        static List<T> Drain<T>(List<T> list)
        {
            var copy = list.ToList();
            list.Clear();
            return copy;
        }

        internal static void Reset()
        {
            foreach (var go in Objects.ToList()) DestroyNow(go);
            Objects.Clear();
            Coroutines.Clear();
            NextFrame.Clear();
            EveryFrame.Clear();
            pendingDestroy.Clear();
            pendingAwake = null;
            Building = null;
        }
    }

    /// <summary>
    /// What Unity (the host program) does around the game's scripts: registers scenes, runs frames,
    /// feeds input. Stand-in only.
    /// </summary>
    public static class Host
    {
        internal static readonly Dictionary<string, Action> Scenes = new Dictionary<string, Action>();
        internal static readonly List<System.Threading.Tasks.Task> InFlight = new List<System.Threading.Tasks.Task>();
        public static bool QuitRequested { get; internal set; }
        /// <summary>Exceptions thrown by scripts (Unity logs them and goes on).</summary>
        public static List<Exception> Exceptions { get; } = new List<Exception>();

        public static void AddScene(string name, Action build) => Scenes[name] = build;

        /// <summary>Background work (decoding) that frames wait for, as they do for web requests.</summary>
        internal static System.Threading.Tasks.Task<T> Track<T>(System.Threading.Tasks.Task<T> task)
        {
            lock (InFlight) InFlight.Add(task);
            task.ContinueWith(t => { lock (InFlight) InFlight.Remove(t); });
            return task;
        }

        /// <summary>Loads a scene as the first scene of the player, and runs the frame that loads it.</summary>
        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            Frame();
        }

        /// <summary>Runs one frame. While web requests are in flight it waits for them up to the frame's length.
        /// As in Unity, await continuations of the game's code run on this thread, within frames.</summary>
        public static void Frame(float seconds = 1f / 60f)
        {
            System.Threading.Tasks.Task[] pending;
            lock (InFlight) pending = InFlight.Where(t => !t.IsCompleted).ToArray();
            if (pending.Length > 0) System.Threading.Tasks.Task.WaitAny(pending, TimeSpan.FromSeconds(seconds));
            var previous = System.Threading.SynchronizationContext.Current;
            System.Threading.SynchronizationContext.SetSynchronizationContext(MainThread);
            try { Engine.Frame(seconds); }
            finally { System.Threading.SynchronizationContext.SetSynchronizationContext(previous); }
        }

        internal static readonly MainThreadContext MainThread = new MainThreadContext();

        internal sealed class MainThreadContext : System.Threading.SynchronizationContext
        {
            readonly System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)> posted =
                new System.Collections.Concurrent.ConcurrentQueue<(System.Threading.SendOrPostCallback, object)>();
            public override void Post(System.Threading.SendOrPostCallback d, object state) => posted.Enqueue((d, state));
            internal void Run()
            {
                for (int n = posted.Count; n > 0 && posted.TryDequeue(out var item); n--) item.Item1(item.Item2);
            }
            internal void Clear() => posted.Clear();
        }

        /// <summary>Runs frames for the given time, or until Application.Quit.</summary>
        public static void Run(float seconds)
        {
            for (float t = 0; t < seconds && !QuitRequested; t += 1f / 60f) Frame();
        }

        /// <summary>Runs frames until the condition holds or the time passes; returns the condition.</summary>
        public static bool RunUntil(Func<bool> condition, float seconds)
        {
            for (float t = 0; ; t += 1f / 60f)
            {
                if (condition()) return true;
                if (t >= seconds) return false;
                Frame();
            }
        }

        public static void Press(KeyCode key) => Input.Press(key);
        public static void Release(KeyCode key) => Input.Release(key);
        public static void MouseDelta(Vector2 delta) => Input.mouseDelta = delta;

        /// <summary>Destroys every object and clears scenes, time, input, prefs and the screen.</summary>
        public static void Reset()
        {
            Engine.Reset();
            SceneManager.Reset();
            Scenes.Clear();
            lock (InFlight) InFlight.Clear();
            MainThread.Clear();
            Exceptions.Clear();
            QuitRequested = false;
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            Input.Reset();
            Physics.Reset();
            PlayerPrefs.Reset();
            Screen.Reset();
            Cursor.lockState = CursorLockMode.None;
            Rendering.RenderPipelineManager.Reset();
            Application.OpenedUrls.Clear();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent<T0>
    {
        UnityAction<T0> listeners;
        public void AddListener(UnityAction<T0> call) => listeners += call;
        public void Invoke(T0 arg0) => listeners?.Invoke(arg0);
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    internal class SceneData
    {
        internal string name;
        internal bool loaded;
    }

    public struct Scene
    {
        internal readonly SceneData data;
        internal Scene(SceneData data) => this.data = data;
        public string name => data?.name;
        public bool isLoaded => data != null && data.loaded;
        public bool IsValid() => isLoaded;
    }

    public static class SceneManager
    {
        static readonly List<SceneData> loaded = new List<SceneData>();
        internal static SceneData Active;
        internal static readonly SceneData DontDestroy = new SceneData { name = "DontDestroyOnLoad", loaded = true };
        public static event Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => LoadSceneAsync(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single)
        {
            var op = new AsyncOperation();
            Engine.NextFrame.Add(() =>
            {
                if (!Host.Scenes.TryGetValue(sceneName, out var build))
                {
                    Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings");
                    op.Complete();
                    return;
                }
                if (mode == LoadSceneMode.Single)
                    foreach (var s in loaded.ToList()) Unload(s);
                var scene = new SceneData { name = sceneName, loaded = true };
                loaded.Add(scene);
                if (mode == LoadSceneMode.Single || Active == null) Active = scene;
                Engine.Build(scene, build);
                sceneLoaded?.Invoke(new Scene(scene), mode);
                op.Complete();
            });
            return op;
        }

        /// <summary>
        /// Unity refuses to unload the last loaded scene. This stub unloads it anyway and then
        /// leaves no active scene.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            var scene = GetSceneByName(sceneName);
            if (!scene.IsValid()) return null;
            var op = new AsyncOperation();
            Engine.NextFrame.Add(() => { Unload(scene.data); op.Complete(); });
            return op;
        }

        static void Unload(SceneData scene)
        {
            if (!scene.loaded) return;
            foreach (var go in Engine.Objects.Where(go => go.transform.parent == null && go.sceneData == scene).ToList())
                Engine.DestroyNow(go);
            scene.loaded = false;
            loaded.Remove(scene);
            if (Active == scene) Active = loaded.FirstOrDefault();
        }

        public static Scene GetActiveScene() => new Scene(Active);
        public static Scene GetSceneByName(string name) => new Scene(loaded.FirstOrDefault(s => s.name == name));
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            Active = scene.data;
            return true;
        }

        internal static void Reset()
        {
            loaded.Clear();
            Active = null;
            sceneLoaded = null;
        }
    }
}
