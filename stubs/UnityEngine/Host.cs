/*
 * Stand-in for the Unity engine: the host API, for the example and the tests only. It does the part
 * that the player and the editor do around the game's scripts: registers scene builders, steps
 * frames, makes prefabs, sets serialized fields as the scene loader does, wires persistent event
 * listeners, queues input for the next frame, gives animator triggers their events, reads the log
 * and resets the whole world between tests.
 */
namespace UnityEngine
{
    public static class Host
    {
        public static void RegisterScene(string name, Action build) => Engine.builders[name] = build;

        /// <summary>Loads a scene at once, as the player loads its first scene.</summary>
        public static void LoadScene(string name) => Engine.LoadNow(name);

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Engine.Frame();
            }
        }

        public static void Wait(float seconds) => Step(Math.Max(1, (int)Math.Round(seconds * 60f)));

        /// <summary>Builds a prefab: it lies outside every scene, gets no messages and survives loads.</summary>
        public static GameObject MakePrefab(string name, Action<GameObject> build)
        {
            SceneData previous = Engine.building;
            Engine.building = Engine.prefabScene;
            try
            {
                var root = new GameObject(name);
                build(root);
                return root;
            }
            finally
            {
                Engine.building = previous;
            }
        }

        /// <summary>Sets a field of any visibility by name, as the scene loader sets serialized fields; an enum may be given by name.</summary>
        public static void Set(Object target, string field, object value)
        {
            System.Reflection.FieldInfo info = SerializedFields.Find(target.GetType(), field);
            info.SetValue(target, info.FieldType.IsEnum && value is string name ? Enum.Parse(info.FieldType, name) : value);
        }

        /// <summary>Adds a listener that the scene stores with the event: it is copied with its object.</summary>
        public static void Listen(Events.UnityEvent unityEvent, Object target, string method)
        {
            unityEvent.AddPersistentListener(target, method);
        }

        public static void Tap() => Input.QueueTouch();

        public static void Key(KeyCode key) => Input.QueueKey(key);

        public static void Click(GameObject target) => EventSystems.EventSystem.QueueClick(target);

        public static void Drag(GameObject target, float dx) => EventSystems.EventSystem.QueueDrag(target, dx);

        public static void Gui(string label) => GUI.QueueClick(label);

        /// <summary>The labels of the OnGUI buttons of the last frame.</summary>
        public static IReadOnlyCollection<string> GuiButtons => GUI.drawn;

        /// <summary>Gives a trigger its animation events: each method is sent by SendMessage that many seconds after SetTrigger.</summary>
        public static void AnimationEvents(Animator animator, string trigger, params (float seconds, string method)[] events)
        {
            animator.events[trigger] = events;
        }

        /// <summary>The first active object of that name in the loaded scenes.</summary>
        public static GameObject Find(string name) => Engine.LiveObjects().FirstOrDefault(go => go.name == name && go.activeInHierarchy);

        public static T[] FindAll<T>() => Engine.LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<T>()).ToArray();

        public static int Errors => Debug.errors;

        public static string[] Log => Debug.Lines();

        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Debug.Reset();
            Input.Reset();
            Shader.Reset();
            Physics2D.Reset();
            GoogleMobileAds.Api.RewardBasedVideoAd.Reset();
        }
    }
}
