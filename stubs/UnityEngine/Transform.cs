/*
 * Stand-in for the Unity engine: Transform and RectTransform. Local position, rotation and scale
 * are stored; world values are composed through the parents. Children keep their sibling order.
 * A RectTransform's anchored position is its local x and y.
 */
namespace UnityEngine
{
    /// <summary>
    /// World setters convert through the parent's inverse, and SetParent reads the world values
    /// before the move and writes them back after it when they are to stay. Objects without a
    /// parent are ordered in their scene's root list instead of in a parent's children.
    /// </summary>
    public enum Space
    {
        World,
        Self
    }

    public class Transform : Component
    {
        internal Vector3 m_LocalPosition;
        internal Quaternion m_LocalRotation = Quaternion.identity;
        internal Vector3 m_LocalScale = Vector3.one;
        internal Transform m_Parent;
        internal List<Transform> m_Children = new List<Transform>();

        internal Transform() { }

        public Vector3 localPosition
        {
            get => m_LocalPosition;
            set => m_LocalPosition = value;
        }

        public Vector3 localScale
        {
            get => m_LocalScale;
            set => m_LocalScale = value;
        }

        public Vector3 position
        {
            get => m_Parent is null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition);
            set => m_LocalPosition = m_Parent is null ? value : m_Parent.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => m_Parent is null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation;
            set => m_LocalRotation = m_Parent is null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 lossyScale => m_Parent is null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale);

        public Transform parent
        {
            get => m_Parent;
            set => SetParent(value, true);
        }

        public Transform root => m_Parent is null ? this : m_Parent.root;

        public int childCount => m_Children.Count;

        /// <summary>
        /// An index out of range throws ArgumentOutOfRangeException from the list here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => m_Children[index];

        public int GetSiblingIndex() => m_Parent is null ? gameObject.Root.sceneData.roots.IndexOf(gameObject) : m_Parent.m_Children.IndexOf(this);

        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);

        /// <summary>
        /// This is private in this stub, while Unity's Transform.SetSiblingIndex is public.
        /// </summary>
        void SetSiblingIndex(int index)
        {
            if (m_Parent is null)
            {
                List<GameObject> roots = gameObject.sceneData.roots;
                roots.Remove(gameObject);
                roots.Insert(Math.Clamp(index, 0, roots.Count), gameObject);
            }
            else
            {
                m_Parent.m_Children.Remove(this);
                m_Parent.m_Children.Insert(Math.Clamp(index, 0, m_Parent.m_Children.Count), this);
            }
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            if (ReferenceEquals(newParent, m_Parent))
            {
                return;
            }
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            Vector3 worldScale = lossyScale;
            SceneData scene = gameObject.Root.sceneData;
            if (m_Parent is null)
            {
                scene.roots.Remove(gameObject);
            }
            else
            {
                m_Parent.m_Children.Remove(this);
            }
            m_Parent = newParent;
            if (newParent is null)
            {
                gameObject.sceneData = scene;
                scene.roots.Add(gameObject);
            }
            else
            {
                newParent.m_Children.Add(this);
            }
            if (worldPositionStays)
            {
                position = worldPosition;
                rotation = worldRotation;
                Vector3 parentScale = newParent is null ? Vector3.one : newParent.lossyScale;
                localScale = new Vector3(worldScale.x / parentScale.x, worldScale.y / parentScale.y, worldScale.z / parentScale.z);
            }
            Engine.Refresh(gameObject);
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 p = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, point);
            return m_Parent is null ? p : m_Parent.TransformPoint(p);
        }

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 p = (m_Parent is null ? point : m_Parent.InverseTransformPoint(point)) - m_LocalPosition;
            p = Quaternion.Inverse(m_LocalRotation) * p;
            return new Vector3(p.x / m_LocalScale.x, p.y / m_LocalScale.y, p.z / m_LocalScale.z);
        }

        public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self);

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            Quaternion turn = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self)
            {
                m_LocalRotation = m_LocalRotation * turn;
            }
            else
            {
                rotation = turn * rotation;
            }
        }

        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            Quaternion turn = Quaternion.AngleAxis(angle, axis);
            position = point + turn * (position - point);
            rotation = turn * rotation;
        }

        internal T FindInChildren<T>(bool includeInactive)
        {
            foreach (T found in ComponentsBelow<T>(includeInactive))
            {
                return found;
            }
            return default;
        }

        internal T[] FindAllInChildren<T>(bool includeInactive) => ComponentsBelow<T>(includeInactive).ToArray();

        internal T FindInParent<T>()
        {
            for (Transform t = this; t is not null; t = t.m_Parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent(typeof(T)) is T found)
                {
                    return found;
                }
            }
            return default;
        }

        IEnumerable<T> ComponentsBelow<T>(bool includeInactive)
        {
            if (!includeInactive && !gameObject.activeInHierarchy)
            {
                yield break;
            }
            foreach (Component c in gameObject.components.ToArray())
            {
                if (c is T found && !c.destroyed)
                {
                    yield return found;
                }
            }
            foreach (Transform child in m_Children.ToArray())
            {
                foreach (T found in child.ComponentsBelow<T>(includeInactive))
                {
                    yield return found;
                }
            }
        }

        internal RectTransform BecomeRect()
        {
            var rect = new RectTransform
            {
                owner = owner,
                m_LocalPosition = m_LocalPosition,
                m_LocalRotation = m_LocalRotation,
                m_LocalScale = m_LocalScale,
                m_Parent = m_Parent,
                m_Children = m_Children
            };
            owner.components[0] = rect;
            if (m_Parent is not null)
            {
                m_Parent.m_Children[m_Parent.m_Children.IndexOf(this)] = rect;
            }
            foreach (Transform child in m_Children)
            {
                child.m_Parent = rect;
            }
            destroyed = true;
            return rect;
        }
    }

    public class RectTransform : Transform
    {
        internal RectTransform() { }

        /// <summary>
        /// In Unity, anchoredPosition is the pivot's offset from the anchor reference point, which
        /// depends on anchors and pivot; this stub ignores both and always reads and writes local x
        /// and y.
        /// </summary>
        public Vector2 anchoredPosition
        {
            get => new Vector2(m_LocalPosition.x, m_LocalPosition.y);
            set => m_LocalPosition = new Vector3(value.x, value.y, m_LocalPosition.z);
        }
    }
}
