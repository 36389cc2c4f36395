/*
 * Stand-in for the Unity engine: UnityEvent, the UI components and the event system. A UnityEvent
 * keeps the listeners that a scene stores (target and public method) in serialized
 * fields, so Instantiate copies them and points them at the copy, and the listeners added at run
 * time apart. Nothing is drawn: Text and Image only hold their values. The event system delivers
 * the clicks and drags that the host queues, on the next frame, to the handlers that the engine
 * would reach: the object must be active, a raycast target and only under CanvasGroups that block
 * raycasts; a Button also needs to be interactable under its CanvasGroups.
 */
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [Serializable]
    public class UnityEvent
    {
        /// <summary>A listener stored with the event: a public method of the target without arguments.</summary>
        [Serializable]
        sealed class PersistentCall
        {
            [SerializeField] internal Object target;
            [SerializeField] internal string method;

            internal MethodInfo Find()
            {
                return target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public).FirstOrDefault(m => m.Name == method && m.GetParameters().Length == 0);
            }

            internal void Invoke()
            {
                MethodInfo found = target == null ? null : Find();
                if (found is null)
                {
                    return;
                }
                try
                {
                    found.Invoke(target, null);
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }

        [SerializeField] List<PersistentCall> m_StoredCalls = new List<PersistentCall>();
        [NonSerialized] readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            if (call is not null)
            {
                listeners.Add(call);
            }
        }

        /// <summary>Removes the listeners added at run time; the stored ones stay, as in the engine.</summary>
        public void RemoveAllListeners() => listeners.Clear();

        /// <summary>Calls the stored listeners (skipping destroyed targets), then the run-time ones.</summary>
        public void Invoke()
        {
            foreach (PersistentCall call in m_StoredCalls.ToArray())
            {
                call.Invoke();
            }
            foreach (UnityAction listener in listeners.ToArray())
            {
                listener();
            }
        }

        /// <summary>Host: stores a listener as a scene does.</summary>
        internal void AddPersistentListener(Object target, string method)
        {
            var call = new PersistentCall { target = target, method = method };
            if (target is null || call.Find() is null)
            {
                throw new ArgumentException("No public method " + method + " taking no argument on " + target);
            }
            m_StoredCalls.Add(call);
        }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The base of the visible UI components; nothing is drawn.</summary>
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        /// <summary>Whether clicks and drags can hit this object.</summary>
        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }
    }

    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? "";
        }

        public Font font
        {
            get => m_Font;
            set => m_Font = value;
        }

        public int fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }
    }

    public class Selectable : MonoBehaviour
    {
        [SerializeField] bool m_Interactable = true;

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        /// <summary>Interactable, and no enabled CanvasGroup on the object or above it says otherwise.</summary>
        internal bool IsInteractable() => m_Interactable && CanvasGroup.AllowAbove(gameObject, group => group.interactable);
    }

    public class Button : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class ButtonClickedEvent : Events.UnityEvent { }

        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get => m_OnClick;
            set => m_OnClick = value;
        }

        /// <summary>Invokes onClick when the button is enabled and interactable.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (enabled && IsInteractable())
            {
                m_OnClick.Invoke();
            }
        }
    }
}

namespace UnityEngine
{
    /// <summary>Fades and locks a UI subtree: alpha, interactable and blocksRaycasts reach the children.</summary>
    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = value;
        }

        public bool interactable
        {
            get => m_Interactable;
            set => m_Interactable = value;
        }

        public bool blocksRaycasts
        {
            get => m_BlocksRaycasts;
            set => m_BlocksRaycasts = value;
        }

        /// <summary>False when an enabled group on the object or one of its parents fails the test.</summary>
        internal static bool AllowAbove(GameObject go, Func<CanvasGroup, bool> allows)
        {
            for (Transform t = go.transform; t is not null; t = t.parent)
            {
                foreach (Component c in t.gameObject.components)
                {
                    if (c is CanvasGroup group && !group.destroyed && group.enabled && !allows(group))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
    }
}

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }

    public interface IPointerClickHandler : IEventSystemHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }

    public interface IBeginDragHandler : IEventSystemHandler
    {
        void OnBeginDrag(PointerEventData eventData);
    }

    public interface IDragHandler : IEventSystemHandler
    {
        void OnDrag(PointerEventData eventData);
    }

    public interface IEndDragHandler : IEventSystemHandler
    {
        void OnEndDrag(PointerEventData eventData);
    }

    /// <summary>A pointer event: where it is (the target's position) and how far it moved this step.</summary>
    public class PointerEventData
    {
        internal PointerEventData(Vector2 position)
        {
            this.position = position;
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    /// <summary>Delivers the clicks and drags that the host queued, one frame later.</summary>
    public static class EventSystem
    {
        static readonly List<(GameObject target, float? dx, int frame)> requests = new List<(GameObject, float?, int)>();

        /// <summary>Host: a pointer click on the object in the next frame.</summary>
        internal static void QueueClick(GameObject target) => requests.Add((target, null, Time.frameCount));

        /// <summary>Host: a horizontal swipe of dx pixels on the object in the next frame.</summary>
        internal static void QueueDrag(GameObject target, float dx) => requests.Add((target, dx, Time.frameCount));

        internal static void Reset() => requests.Clear();

        /// <summary>Called once a frame: handles the requests queued before this frame, in order.</summary>
        internal static void Dispatch()
        {
            foreach (var request in requests.Where(r => r.frame < Time.frameCount).ToArray())
            {
                requests.Remove(request);
                string what = (request.dx is null ? "click on '" : "drag on '") + (request.target is null ? "null" : request.target.name) + "'";
                string blocked = Blocked(request.target);
                GameObject receiver = blocked is not null ? null
                    : request.dx is null ? Nearest<IPointerClickHandler>(request.target) : Nearest<IDragHandler>(request.target);
                if (receiver is null)
                {
                    Debug.Log("EventSystem: the " + what + " reached nothing: " + (blocked ?? "no " + (request.dx is null ? "IPointerClickHandler" : "IDragHandler") + " on it or above it") + ".");
                }
                else if (request.dx is null)
                {
                    var data = new PointerEventData(request.target.transform.position);
                    Execute<IPointerClickHandler>(receiver, handler => handler.OnPointerClick(data));
                }
                else
                {
                    Vector2 start = request.target.transform.position;
                    var data = new PointerEventData(start);
                    Execute<IBeginDragHandler>(receiver, handler => handler.OnBeginDrag(data));
                    data.position = start + new Vector2(request.dx.Value, 0f);
                    data.delta = new Vector2(request.dx.Value, 0f);
                    Execute<IDragHandler>(receiver, handler => handler.OnDrag(data));
                    data.delta = Vector2.zero;
                    Execute<IEndDragHandler>(receiver, handler => handler.OnEndDrag(data));
                }
            }
        }

        /// <summary>Why a pointer can't hit the object, or null when it can.</summary>
        static string Blocked(GameObject target)
        {
            if (target == null || !target.IsLive || !target.activeInHierarchy)
            {
                return "it is not active in a loaded scene";
            }
            Graphic graphic = target.GetComponent<Graphic>();
            if (graphic is not null && !(graphic.enabled && graphic.raycastTarget))
            {
                return "its graphic is not a raycast target";
            }
            return CanvasGroup.AllowAbove(target, group => group.blocksRaycasts) ? null : "a CanvasGroup on it or above it does not block raycasts";
        }

        static List<T> Receivers<T>(GameObject go)
        {
            return go.components.Where(c => c is T && !c.destroyed && (c is not Behaviour b || b.enabled)).Cast<T>().ToList();
        }

        /// <summary>The target or its nearest parent that has an enabled handler of that kind.</summary>
        static GameObject Nearest<T>(GameObject target)
        {
            for (Transform t = target.transform; t is not null; t = t.parent)
            {
                if (Receivers<T>(t.gameObject).Count > 0)
                {
                    return t.gameObject;
                }
            }
            return null;
        }

        /// <summary>Calls every enabled handler of that kind on the object; an exception is logged.</summary>
        static void Execute<T>(GameObject receiver, Action<T> call)
        {
            if (!receiver.activeInHierarchy)
            {
                return;
            }
            foreach (T handler in Receivers<T>(receiver))
            {
                try
                {
                    call(handler);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
