/*
 * Stand-in for the Unity engine: cameras and rendering; nothing is drawn. Camera.main is the first
 * enabled camera tagged MainCamera; a camera looks along +z (its rotation is ignored) and maps
 * viewport and world points through its view, orthographic of size 5. A Renderer is visible when
 * its box meets that view, which decides who gets OnWillRenderObject. Sprite, Texture and Font are
 * blank assets, Shader keeps the global properties and Gizmos draws nothing.
 */
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        /// <summary>Half the height of the view: the engine's default orthographic size.</summary>
        internal const float HalfHeight = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in Engine.LiveObjects())
                {
                    if (go.tag == "MainCamera" && go.activeInHierarchy)
                    {
                        Camera camera = go.components.OfType<Camera>().FirstOrDefault(c => c.enabled && !c.destroyed);
                        if (camera is not null)
                        {
                            return camera;
                        }
                    }
                }
                return null;
            }
        }

        public float aspect => Screen.width / (float)Screen.height;

        /// <summary>Viewport x and y run from 0 at the left and bottom edges to 1 at the right and top; z is the distance in front.</summary>
        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float half = HalfHeight;
            return new Vector3(eye.x + (position.x * 2f - 1f) * half * aspect, eye.y + (position.y * 2f - 1f) * half, eye.z + position.z);
        }

        /// <summary>Pixels from the bottom left of the screen; z is the distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 eye = transform.position;
            float depth = position.z - eye.z;
            float half = HalfHeight;
            float x = (1f + (position.x - eye.x) / (half * aspect)) / 2f * Screen.width;
            float y = (1f + (position.y - eye.y) / half) / 2f * Screen.height;
            return new Vector3(x, y, depth);
        }
    }

    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        /// <summary>The unscaled size of the drawn box around the position.</summary>
        internal virtual Vector2 LocalSize => new Vector2(1f, 1f);

        /// <summary>Whether the drawn box, scaled by the transform, overlaps the camera's view.</summary>
        internal bool IsVisibleFrom(Camera camera)
        {
            Vector3 position = transform.position, scale = transform.lossyScale, eye = camera.transform.position;
            float viewHalf = Camera.HalfHeight;
            return Math.Abs(position.x - eye.x) < (LocalSize.x * Math.Abs(scale.x)) / 2f + viewHalf * camera.aspect
                && Math.Abs(position.y - eye.y) < (LocalSize.y * Math.Abs(scale.y)) / 2f + viewHalf;
        }
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] Vector2 m_Size = new Vector2(1f, 1f);

        public Vector2 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        internal override Vector2 LocalSize => m_Size;
    }

    public sealed class Sprite : Object { }

    public class Texture : Object { }

    public sealed class Font : Object { }

    /// <summary>The global shader properties, kept so they can be read back; nothing draws with them.</summary>
    public static class Shader
    {
        static readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        static readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();

        public static void SetGlobalFloat(string name, float value) => floats[name] = value;

        public static float GetGlobalFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0f;

        public static void SetGlobalTexture(string name, Texture value) => textures[name] = value;

        public static Texture GetGlobalTexture(string name) => textures.TryGetValue(name, out Texture value) ? value : null;

        internal static void Reset()
        {
            floats.Clear();
            textures.Clear();
        }
    }

    /// <summary>Editor drawing: nothing is drawn.</summary>
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }

        public static void DrawWireSphere(Vector3 center, float radius) { }
    }
}
