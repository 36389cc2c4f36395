/*
 * Stand-in for the Unity engine: input and the immediate-mode GUI. There is no device: the host
 * queues touches, held keys and GUI button clicks for the next frame. At the start of that frame
 * they become current, for that one frame only, and at its end they are cleared. A key queued for
 * two frames in a row is held through both: it goes down only in the first.
 */
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began
    }

    /// <summary>The keys that the game reads.</summary>
    public enum KeyCode
    {
        Escape = 27
    }

    public struct Touch
    {
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        static readonly List<Touch> queuedTouches = new List<Touch>();
        static readonly List<Touch> touches = new List<Touch>();
        static readonly HashSet<KeyCode> queuedKeys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
        static readonly HashSet<KeyCode> lastKeys = new HashSet<KeyCode>();

        public static int touchCount => touches.Count;

        public static Touch GetTouch(int index)
        {
            return touches[index];
        }

        /// <summary>True in the frame that the key goes down: held in this frame and not in the one before.</summary>
        public static bool GetKeyDown(KeyCode key) => keys.Contains(key) && !lastKeys.Contains(key);

        /// <summary>Host: a touch that begins in the next frame.</summary>
        internal static void QueueTouch() => queuedTouches.Add(new Touch { phase = TouchPhase.Began });

        /// <summary>Host: a key held in the next frame.</summary>
        internal static void QueueKey(KeyCode key) => queuedKeys.Add(key);

        /// <summary>Makes the queued input current for this frame.</summary>
        internal static void BeginFrame()
        {
            touches.AddRange(queuedTouches);
            queuedTouches.Clear();
            keys.UnionWith(queuedKeys);
            queuedKeys.Clear();
            GUI.BeginFrame();
        }

        /// <summary>Clears the input of the frame that ends; what was queued meanwhile waits.</summary>
        internal static void EndFrame()
        {
            touches.Clear();
            lastKeys.Clear();
            lastKeys.UnionWith(keys);
            keys.Clear();
            GUI.EndFrame();
        }

        /// <summary>Forgets all input, current and queued, the GUI clicks and the UI requests.</summary>
        internal static void Reset()
        {
            queuedTouches.Clear();
            queuedKeys.Clear();
            EndFrame();
            lastKeys.Clear();
            GUI.Reset();
            EventSystems.EventSystem.Reset();
        }
    }

    public static class GUI
    {
        static readonly List<string> queuedClicks = new List<string>();
        static readonly List<string> clicks = new List<string>();
        internal static readonly HashSet<string> drawn = new HashSet<string>();

        /// <summary>Nothing is drawn, but the label is kept for the host; true once, on the OnGUI of the frame after the host clicked it.</summary>
        public static bool Button(Rect position, string text)
        {
            drawn.Add(text);
            return clicks.Remove(text);
        }

        /// <summary>Host: a click on the button of that label in the next frame.</summary>
        internal static void QueueClick(string label) => queuedClicks.Add(label);

        internal static void BeginFrame()
        {
            clicks.AddRange(queuedClicks);
            queuedClicks.Clear();
            drawn.Clear();
        }

        internal static void EndFrame() => clicks.Clear();

        internal static void Reset()
        {
            queuedClicks.Clear();
            clicks.Clear();
            drawn.Clear();
        }
    }
}
