/*
 * Stand-in for the Unity engine: 2D physics. A box collider is an axis-aligned box centred on its
 * transform's position, sized by the transform's scale; rotation is ignored.
 * Physics2D.Raycast casts against the boxes, OverlapCollider lists the boxes overlapping one, and
 * each frame Simulate moves the rigidbodies (gravity, velocity, spin; no collision response) and
 * sends OnTriggerEnter2D the first frame that two boxes overlap. The 3D Rigidbody is only a name.
 */
namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic,
        Kinematic,
        Static
    }

    [Serializable]
    public struct LayerMask
    {
        [SerializeField] int m_Mask;

        public int value
        {
            get => m_Mask;
            set => m_Mask = value;
        }

        public static implicit operator LayerMask(int value) => new LayerMask { m_Mask = value };
    }

    [Serializable]
    public struct ContactFilter2D
    {
        public bool useTriggers;
        public bool useLayerMask;
        public LayerMask layerMask;

        /// <summary>Whether a collider passes: triggers only with useTriggers, and its layer in the mask when one is used.</summary>
        internal bool Accepts(Collider2D collider)
        {
            return (useTriggers || !collider.isTrigger) && (!useLayerMask || (layerMask.value & (1 << collider.gameObject.layer)) != 0);
        }
    }

    public struct RaycastHit2D
    {
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Collider2D collider { get; internal set; }
        public Transform transform => collider is null ? null : collider.transform;
    }

    public abstract class Collider2D : Behaviour
    {
        [SerializeField] bool m_IsTrigger;

        public bool isTrigger
        {
            get => m_IsTrigger;
            set => m_IsTrigger = value;
        }

        /// <summary>The unscaled size of the shape.</summary>
        internal abstract Vector2 LocalSize { get; }

        /// <summary>The world box: around the position, size times the scale's magnitude.</summary>
        internal (Vector2 min, Vector2 max) Box
        {
            get
            {
                Vector3 scale = transform.lossyScale;
                Vector2 center = (Vector2)transform.position;
                Vector2 half = new Vector2(LocalSize.x * Math.Abs(scale.x), LocalSize.y * Math.Abs(scale.y)) / 2f;
                return (center - half, center + half);
            }
        }

        /// <summary>The Rigidbody2D on this object or the nearest parent that has one.</summary>
        internal Rigidbody2D AttachedBody => GetComponentInParent<Rigidbody2D>();

        /// <summary>Strict overlap: boxes that only touch along an edge don't overlap.</summary>
        internal bool Overlaps(Collider2D other)
        {
            var (a, b) = (Box, other.Box);
            return a.min.x < b.max.x && b.min.x < a.max.x && a.min.y < b.max.y && b.min.y < a.max.y;
        }

        /// <summary>Fills the results with the other colliders that overlap this one and pass the filter; returns their count.</summary>
        public int OverlapCollider(ContactFilter2D contactFilter, Collider2D[] results)
        {
            List<Collider2D> colliders = Physics2D.Colliders();
            int count = 0;
            if (colliders.Contains(this))
            {
                foreach (Collider2D other in colliders)
                {
                    if (count < results.Length && !ReferenceEquals(other, this) && contactFilter.Accepts(other) && Overlaps(other))
                    {
                        results[count++] = other;
                    }
                }
            }
            return count;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override Vector2 LocalSize => m_Size;
    }

    public class Rigidbody2D : Component
    {
        [SerializeField] RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] float m_GravityScale = 1f;

        public RigidbodyType2D bodyType
        {
            get => m_BodyType;
            set => m_BodyType = value;
        }

        public float gravityScale
        {
            get => m_GravityScale;
            set => m_GravityScale = value;
        }

        public Vector2 velocity { get; set; }

        /// <summary>Degrees a second around z.</summary>
        public float angularVelocity { get; set; }

        /// <summary>A dynamic body gains gravity; dynamic and kinematic bodies move and turn by their velocities.</summary>
        internal void Step(float dt)
        {
            if (m_BodyType == RigidbodyType2D.Static)
            {
                return;
            }
            if (m_BodyType == RigidbodyType2D.Dynamic)
            {
                velocity += Physics2D.gravity * (m_GravityScale * dt);
            }
            transform.position += (Vector3)(velocity * dt);
            transform.Rotate(new Vector3(0f, 0f, angularVelocity * dt), Space.World);
        }
    }

    public class Rigidbody : Component { }

    public static class Physics2D
    {
        static readonly Vector2 defaultGravity = new Vector2(0f, -9.81f);

        /// <summary>The trigger pairs that overlapped in the last step.</summary>
        static HashSet<(Collider2D, Collider2D)> overlapping = new HashSet<(Collider2D, Collider2D)>();

        public static Vector2 gravity { get; set; } = defaultGravity;

        /// <summary>The enabled colliders of the active objects of the loaded scenes, in hierarchy order.</summary>
        internal static List<Collider2D> Colliders()
        {
            return Engine.LiveObjects().Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<Collider2D>()).Where(c => c.enabled && !c.destroyed).ToList();
        }

        /// <summary>
        /// Casts a ray against the colliders that pass the filter, fills the results nearest first
        /// and returns how many were filled. A ray that starts inside a box hits it at distance 0,
        /// with the reversed direction as the normal.
        /// </summary>
        public static int Raycast(Vector2 origin, Vector2 direction, ContactFilter2D contactFilter, RaycastHit2D[] results, float distance = float.PositiveInfinity)
        {
            Vector2 unit = direction.normalized;
            var hits = new List<RaycastHit2D>();
            foreach (Collider2D collider in Colliders())
            {
                if (contactFilter.Accepts(collider) && Cast(collider.Box, origin, unit, out RaycastHit2D hit) && hit.distance <= distance)
                {
                    hit.collider = collider;
                    hits.Add(hit);
                }
            }
            int count = 0;
            foreach (RaycastHit2D hit in hits.OrderBy(h => h.distance).Take(results.Length))
            {
                results[count++] = hit;
            }
            return count;
        }

        /// <summary>Slab test of a ray against a box; the normal is that of the face entered last.</summary>
        static bool Cast((Vector2 min, Vector2 max) box, Vector2 origin, Vector2 direction, out RaycastHit2D hit)
        {
            // Adding 0 turns the negative zeros of the reversed direction into plain zeros.
            hit = new RaycastHit2D { point = origin, normal = new Vector2(-direction.x + 0f, -direction.y + 0f) };
            if (origin.x > box.min.x && origin.x < box.max.x && origin.y > box.min.y && origin.y < box.max.y)
            {
                return true;
            }
            float near = float.NegativeInfinity, far = float.PositiveInfinity, plane = 0f;
            Vector2 normal = Vector2.zero;
            bool Slab(float start, float step, float min, float max, bool horizontal)
            {
                if (step == 0f)
                {
                    return start >= min && start <= max;
                }
                float face = step > 0f ? min : max;
                float enter = (face - start) / step;
                if (enter > near)
                {
                    near = enter;
                    plane = face;
                    normal = horizontal ? new Vector2(-Math.Sign(step), 0f) : new Vector2(0f, -Math.Sign(step));
                }
                far = Math.Min(far, ((step > 0f ? max : min) - start) / step);
                return true;
            }
            if (!Slab(origin.x, direction.x, box.min.x, box.max.x, true)
                || !Slab(origin.y, direction.y, box.min.y, box.max.y, false) || near < 0f || near > far)
            {
                return false;
            }
            Vector2 point = origin + direction * near;
            hit.point = normal.x != 0f ? new Vector2(plane, point.y) : new Vector2(point.x, plane);
            hit.normal = normal;
            hit.distance = near;
            return true;
        }

        /// <summary>
        /// One physics step: moves the rigidbodies, then sends OnTriggerEnter2D to every script of
        /// both objects of each pair that starts to overlap, where one is a trigger and at least
        /// one has a Rigidbody2D (colliders of the same body never meet).
        /// </summary>
        internal static void Simulate(float dt)
        {
            foreach (GameObject go in Engine.LiveObjects())
            {
                foreach (Rigidbody2D body in go.components.OfType<Rigidbody2D>().ToArray())
                {
                    if (go.activeInHierarchy && !body.destroyed)
                    {
                        body.Step(dt);
                    }
                }
            }
            List<Collider2D> colliders = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            var entered = new List<(Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i], b = colliders[j];
                    // Both without a body, or both on one body: no contact.
                    if ((a.isTrigger || b.isTrigger) && !ReferenceEquals(a.AttachedBody, b.AttachedBody) && a.Overlaps(b))
                    {
                        now.Add((a, b));
                        if (!overlapping.Contains((a, b)) && !overlapping.Contains((b, a)))
                        {
                            entered.Add((a, b));
                        }
                    }
                }
            }
            overlapping = now;
            foreach (var (a, b) in entered)
            {
                SendTriggerEnter(a, b);
                SendTriggerEnter(b, a);
            }
        }

        static void SendTriggerEnter(Collider2D receiver, Collider2D other)
        {
            if (receiver.destroyed)
            {
                return;
            }
            foreach (MonoBehaviour mb in receiver.gameObject.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!mb.destroyed)
                {
                    Engine.Send(mb, "OnTriggerEnter2D", other, true);
                }
            }
        }

        internal static void Reset()
        {
            overlapping.Clear();
            gravity = defaultGravity;
        }
    }
}
