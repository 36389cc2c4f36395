/*
 * Stand-in for the Unity engine: the runtime. It keeps the loaded scenes and their objects, sends
 * the engine's messages (Awake, OnEnable, Start, Update, OnDisable, OnDestroy, OnWillRenderObject,
 * OnGUI), runs coroutines, destroys objects at the end of the frame and loads scenes there. A
 * message that throws is logged as an error and the frame goes on. The host drives it through
 * Host; nothing is drawn.
 */
using System.Collections;
using System.Reflection;

namespace UnityEngine
{
    internal sealed class SceneData
    {
        internal string name;
        internal int handle;
        internal bool loaded;
        internal readonly List<GameObject> roots = new List<GameObject>();
    }

    internal static class Engine
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        static int nextHandle;
        internal static readonly List<SceneData> scenes = new List<SceneData>();
        internal static SceneData activeScene = NewScene("Untitled");
        static SceneData dontDestroyScene;
        internal static readonly SceneData prefabScene = new SceneData { name = "Prefabs" };

        /// <summary>The scene that a builder is filling: its objects get no messages until it is done.</summary>
        internal static SceneData building;

        /// <summary>While above zero (Instantiate copying a hierarchy), no messages are sent.</summary>
        internal static int suspended;

        internal static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static readonly List<(string name, AsyncOperation operation)> pendingLoads = new List<(string, AsyncOperation)>();
        static readonly List<(Object target, double time)> destroyQueue = new List<(Object, double)>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(int frame, double time, Action action)> scheduled = new List<(int, double, Action)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static SceneData NewObjectScene => building ?? activeScene;

        internal static bool IsLive(SceneData scene) => scene is not null && scene.loaded && scene != building;

        static SceneData NewScene(string name)
        {
            var scene = new SceneData { name = name, handle = ++nextHandle, loaded = true };
            scenes.Add(scene);
            return scene;
        }

        #region Frame
        internal static void Frame()
        {
            Time.Advance();
            Input.BeginFrame();

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.live && !mb.started)
                {
                    mb.started = true;
                    Send(mb, "Start");
                }
            }

            Physics2D.Simulate(Time.deltaTime);
            EventSystems.EventSystem.Dispatch();

            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.live && mb.started)
                {
                    Send(mb, "Update");
                }
            }

            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.owner.gameObject.activeInHierarchy && Ready(co))
                {
                    Advance(co);
                }
            }

            foreach (GameObject go in LiveObjects())
            {
                foreach (Component c in go.components.ToArray())
                {
                    if (c is not MonoBehaviour && go.activeInHierarchy && !c.destroyed && (c is not Behaviour b || b.enabled))
                    {
                        c.EngineUpdate();
                    }
                }
            }

            foreach (var entry in scheduled.ToArray())
            {
                if (Time.frameCount >= entry.frame && Time.unscaledNow >= entry.time)
                {
                    scheduled.Remove(entry);
                    Invoke(entry.action);
                }
            }

            Render();
            EndFrame();
        }

        static void Render()
        {
            // Only Camera.main is checked here, so OnWillRenderObject goes at most once a frame,
            // and not at all without a main camera; Unity sends it for each camera that renders
            // the object.
            Camera camera = Camera.main;
            foreach (GameObject go in LiveObjects())
            {
                Renderer renderer = go.GetComponent<Renderer>();
                if (camera is not null && renderer is not null && renderer.enabled && go.activeInHierarchy && renderer.IsVisibleFrom(camera))
                {
                    foreach (Component c in go.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.live)
                        {
                            Send(mb, "OnWillRenderObject");
                        }
                    }
                }
            }
            // OnGUI is sent once a frame here; Unity calls it several times a frame, once for each
            // GUI event, such as layout and repaint.
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb.live)
                {
                    Send(mb, "OnGUI");
                }
            }
        }

        static void EndFrame()
        {
            foreach (var entry in destroyQueue.ToArray())
            {
                if (Time.now >= entry.time)
                {
                    destroyQueue.Remove(entry);
                    DestroyNow(entry.target);
                }
            }
            while (pendingLoads.Count > 0)
            {
                var load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadNow(load.name);
                load.operation.isDone = true;
            }
            Input.EndFrame();
        }

        /// <summary>Runs an action on a later frame once the unscaled seconds have passed.</summary>
        internal static void Later(float seconds, Action action)
        {
            scheduled.Add((Time.frameCount + 1, Time.unscaledNow + seconds, action));
        }

        static void Invoke(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
        #endregion

        #region Objects
        internal static List<GameObject> LiveObjects()
        {
            var list = new List<GameObject>();
            foreach (SceneData scene in scenes.ToArray())
            {
                if (IsLive(scene))
                {
                    foreach (GameObject root in scene.roots.ToArray())
                    {
                        Collect(root.transform, list);
                    }
                }
            }
            return list;
        }

        static void Collect(Transform t, List<GameObject> list)
        {
            list.Add(t.gameObject);
            foreach (Transform child in t.m_Children.ToArray())
            {
                Collect(child, list);
            }
        }

        static List<GameObject> Subtree(GameObject go)
        {
            var list = new List<GameObject>();
            Collect(go.transform, list);
            return list;
        }

        static List<MonoBehaviour> LiveBehaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject go in LiveObjects())
            {
                list.AddRange(go.components.OfType<MonoBehaviour>());
            }
            return list;
        }

        /// <summary>
        /// Brings the messages of an object and its children (or of one component) in line with
        /// their state: Awake once the object is first active, then OnEnable or OnDisable as the
        /// object is activated or the behaviour enabled. An inactive object's coroutines stop.
        /// </summary>
        internal static void Refresh(GameObject go, Component only = null)
        {
            if (suspended > 0 || !go.IsLive)
            {
                return;
            }
            foreach (GameObject member in only is null ? Subtree(go) : new List<GameObject> { go })
            {
                foreach (Component c in only is null ? member.components.ToArray() : new[] { only })
                {
                    if (c is not MonoBehaviour mb || mb.destroyed)
                    {
                        continue;
                    }
                    if (member.activeInHierarchy && !mb.awoken)
                    {
                        mb.awoken = true;
                        Send(mb, "Awake");
                    }
                    bool shouldLive = member.activeInHierarchy && mb.enabled && mb.awoken && !mb.destroyed && member.IsLive;
                    if (shouldLive != mb.live)
                    {
                        mb.live = shouldLive;
                        Send(mb, shouldLive ? "OnEnable" : "OnDisable");
                    }
                    if (!member.activeInHierarchy)
                    {
                        StopCoroutines(mb);
                    }
                }
            }
        }

        internal static void Build(SceneData scene, Action build)
        {
            SceneData previous = building;
            building = scene;
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                building = previous;
            }
            foreach (GameObject root in scene.roots.ToArray())
            {
                Refresh(root);
            }
        }

        internal static void Destroy(Object obj, float delay)
        {
            if (obj is GameObject || obj is Component)
            {
                destroyQueue.Add((obj, Time.now + delay));
            }
            else if (obj is not null)
            {
                obj.destroyed = true;
            }
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case null:
                    break;
                case GameObject go:
                    DestroyTree(go);
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed)
            {
                return;
            }
            List<GameObject> tree = Subtree(go);
            foreach (GameObject member in tree)
            {
                foreach (MonoBehaviour mb in member.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.live)
                    {
                        mb.live = false;
                        Send(mb, "OnDisable");
                    }
                }
            }
            foreach (GameObject member in tree)
            {
                foreach (MonoBehaviour mb in member.components.OfType<MonoBehaviour>().ToArray())
                {
                    if (mb.awoken && !mb.destroyed)
                    {
                        Send(mb, "OnDestroy");
                    }
                    StopCoroutines(mb);
                }
                foreach (Component c in member.components)
                {
                    c.destroyed = true;
                }
                member.destroyed = true;
            }
            Transform parent = go.transform.m_Parent;
            if (parent is null)
            {
                go.sceneData.roots.Remove(go);
            }
            else
            {
                parent.m_Children.Remove(go.transform);
            }
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed)
            {
                return;
            }
            if (c is MonoBehaviour mb)
            {
                if (mb.live)
                {
                    mb.live = false;
                    Send(mb, "OnDisable");
                }
                if (mb.awoken)
                {
                    Send(mb, "OnDestroy");
                }
                StopCoroutines(mb);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (dontDestroyScene is null)
            {
                dontDestroyScene = NewScene("DontDestroyOnLoad");
            }
            // No root check here: a child is listed as a root of the kept scene while it still has
            // its parent. Unity accepts only root objects, or components on them, and logs a
            // warning otherwise.
            go.sceneData.roots.Remove(go);
            go.sceneData = dontDestroyScene;
            dontDestroyScene.roots.Add(go);
        }
        #endregion

        #region Scenes
        internal static AsyncOperation RequestLoad(string name)
        {
            var operation = new AsyncOperation();
            pendingLoads.Add((name, operation));
            return operation;
        }

        /// <summary>Destroys every scene but the one kept for DontDestroyOnLoad and builds the named one.</summary>
        internal static void LoadNow(string name)
        {
            if (!builders.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            foreach (SceneData old in scenes.ToArray())
            {
                if (old != dontDestroyScene)
                {
                    Unload(old);
                }
            }
            activeScene = NewScene(name);
            Build(activeScene, build);
        }

        internal static void Unload(SceneData scene)
        {
            foreach (GameObject root in scene.roots.ToArray())
            {
                DestroyTree(root);
            }
            scene.loaded = false;
            scenes.Remove(scene);
            if (activeScene == scene)
            {
                activeScene = scenes.FirstOrDefault(s => s != dontDestroyScene) ?? NewScene("Untitled");
            }
        }

        internal static SceneData FindScene(string name) => scenes.FirstOrDefault(s => s.name == name && s != dontDestroyScene);
        #endregion

        #region Messages
        /// <summary>
        /// Calls the named method, public or not, found on the class or a base class. An exception
        /// is logged. An IEnumerator returned by Start runs as a coroutine.
        /// </summary>
        internal static bool Send(Object target, string name, object argument = null, bool withArgument = false)
        {
            MethodInfo method = FindMethod(target.GetType(), name, withArgument ? 1 : 0);
            if (method is null)
            {
                return false;
            }
            try
            {
                object result = method.Invoke(target, withArgument ? new[] { argument } : null);
                if (result is IEnumerator routine && target is MonoBehaviour mb)
                {
                    StartCoroutine(mb, routine);
                }
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        static MethodInfo FindMethod(Type type, string name, int parameterCount)
        {
            if (!methods.TryGetValue((type, name, parameterCount), out MethodInfo found))
            {
                for (Type t = type; found is null && t is not null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject); t = t.BaseType)
                {
                    found = t.GetMethods(Members).FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameterCount && !m.IsGenericMethodDefinition);
                }
                methods[(type, name, parameterCount)] = found;
            }
            return found;
        }

        internal static void SendMessage(GameObject go, string name)
        {
            if (go.activeInHierarchy)
            {
                // Nothing is logged when no component has the method; Unity's SendMessage, with
                // its default options, logs an error when there is no receiver.
                foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().ToArray())
                {
                    Send(mb, name);
                }
            }
        }
        #endregion

        #region Coroutines
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (!owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        static void Advance(Coroutine co)
        {
            bool more;
            try
            {
                more = co.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                more = false;
            }
            if (co.done)
            {
                return;
            }
            if (!more)
            {
                co.done = true;
                coroutines.Remove(co);
                foreach (Coroutine waiter in coroutines.ToArray())
                {
                    if (ReferenceEquals(waiter.waiting, co) && !waiter.done)
                    {
                        Advance(waiter);
                    }
                }
                return;
            }
            co.waiting = co.routine.Current;
            co.resumeFrame = Time.frameCount + 1;
            if (co.waiting is WaitForSeconds wait)
            {
                co.resumeTime = Time.now + wait.seconds;
            }
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case WaitForSeconds:
                    return Time.now >= co.resumeTime - 1e-6;
                case Coroutine other:
                    return other.done;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return Time.frameCount >= co.resumeFrame;
            }
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (ReferenceEquals(co.owner, owner))
                {
                    StopCoroutine(co);
                }
            }
        }

        internal static void StopCoroutine(Coroutine co)
        {
            co.done = true;
            coroutines.Remove(co);
        }
        #endregion

        /// <summary>Destroys every object and scene and forgets all that the runtime holds.</summary>
        internal static void Reset()
        {
            foreach (SceneData scene in scenes.ToArray())
            {
                Unload(scene);
            }
            foreach (GameObject prefab in prefabScene.roots)
            {
                prefab.destroyed = true;
            }
            prefabScene.roots.Clear();
            scenes.Clear();
            dontDestroyScene = null;
            building = null;
            suspended = 0;
            builders.Clear();
            pendingLoads.Clear();
            destroyQueue.Clear();
            coroutines.Clear();
            scheduled.Clear();
            activeScene = NewScene("Untitled");
        }
    }
}
