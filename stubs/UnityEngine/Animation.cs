/*
 * Stand-in for the Unity engine: curves, the animator and particles. AnimationCurve evaluates cubic
 * Hermite segments between its keys and holds the end values outside them. Animator records the
 * triggers it is given and sends the animation events that the host gave a trigger by SendMessage
 * once their scaled time has come; nothing is animated. ParticleSystem keeps whether it plays and
 * counts the particles that Emit adds until a stop clears them.
 */
namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        [SerializeField] float m_Time;
        [SerializeField] float m_Value;
        [SerializeField] float m_InTangent;
        [SerializeField] float m_OutTangent;

        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

        public Keyframe(float time, float value, float inTangent, float outTangent)
        {
            m_Time = time;
            m_Value = value;
            m_InTangent = inTangent;
            m_OutTangent = outTangent;
        }

        public float time { get => m_Time; set => m_Time = value; }
        public float value { get => m_Value; set => m_Value = value; }
        public float inTangent { get => m_InTangent; set => m_InTangent = value; }
        public float outTangent { get => m_OutTangent; set => m_OutTangent = value; }
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] Keyframe[] m_Keys;

        public AnimationCurve(params Keyframe[] keys)
        {
            this.keys = keys;
        }

        /// <summary>A copy of the keys, sorted by time.</summary>
        public Keyframe[] keys
        {
            get => (Keyframe[])(m_Keys ?? Array.Empty<Keyframe>()).Clone();
            set => m_Keys = (value ?? Array.Empty<Keyframe>()).OrderBy(k => k.time).ToArray();
        }

        /// <summary>
        /// The value at a time: a cubic Hermite segment between the two keys around it, with the
        /// tangents scaled by the segment's length (an infinite tangent holds the value, a step);
        /// the first or last value outside the keys; 0 with no keys.
        /// </summary>
        public float Evaluate(float time)
        {
            Keyframe[] curve = m_Keys;
            if (curve is null || curve.Length == 0)
            {
                return 0f;
            }
            if (time <= curve[0].time)
            {
                return curve[0].value;
            }
            if (time >= curve[^1].time)
            {
                return curve[^1].value;
            }
            int i = 1;
            while (curve[i].time < time)
            {
                i++;
            }
            Keyframe from = curve[i - 1], to = curve[i];
            float span = to.time - from.time;
            float m0 = from.outTangent * span, m1 = to.inTangent * span;
            if (float.IsInfinity(m0) || float.IsInfinity(m1))
            {
                return from.value;
            }
            float t = (time - from.time) / span, t2 = t * t, t3 = t2 * t;
            return (2 * t3 - 3 * t2 + 1) * from.value + (t3 - 2 * t2 + t) * m0 + (-2 * t3 + 3 * t2) * to.value + (t3 - t2) * m1;
        }

        /// <summary>A straight line between two keys; equal times give a single key.</summary>
        public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
        {
            if (timeStart == timeEnd)
            {
                return new AnimationCurve(new Keyframe(timeStart, valueStart));
            }
            float slope = (valueEnd - valueStart) / (timeEnd - timeStart);
            return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
        }
    }

    public class Animator : Behaviour
    {
        /// <summary>The animation events of a trigger, as (seconds after SetTrigger, method); filled by Host.AnimationEvents.</summary>
        internal readonly Dictionary<string, (float seconds, string method)[]> events = new Dictionary<string, (float seconds, string method)[]>();

        /// <summary>Every trigger set, in order.</summary>
        internal readonly List<string> triggers = new List<string>();

        readonly List<(double time, string method)> pending = new List<(double time, string method)>();

        public void SetTrigger(string name)
        {
            triggers.Add(name);
            if (events.TryGetValue(name, out var list))
            {
                foreach (var (seconds, method) in list)
                {
                    pending.Add((Time.now + seconds, method));
                }
            }
        }

        /// <summary>Sends the events whose time has come, earliest first.</summary>
        internal override void EngineUpdate()
        {
            foreach (var entry in pending.Where(e => Time.now >= e.time - 1e-6).OrderBy(e => e.time).ToArray())
            {
                pending.Remove(entry);
                gameObject.SendMessage(entry.method, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    public enum ParticleSystemStopBehavior
    {
        StopEmittingAndClear,
        StopEmitting
    }

    public sealed class ParticleSystem : Component
    {
        int particles;
        bool playing;

        /// <summary>True from Play until Stop.</summary>
        public bool isPlaying => playing;

        public int particleCount => particles;

        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.playing = true;
            }
        }

        public void Stop(bool withChildren = true, ParticleSystemStopBehavior stopBehavior = ParticleSystemStopBehavior.StopEmitting)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                if (stopBehavior == ParticleSystemStopBehavior.StopEmittingAndClear)
                {
                    system.particles = 0;
                }
                system.playing = false;
            }
        }

        /// <summary>Emits that many particles at once, playing or not.</summary>
        public void Emit(int count)
        {
            particles += count;
        }

        IEnumerable<ParticleSystem> Systems(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this };
    }
}
