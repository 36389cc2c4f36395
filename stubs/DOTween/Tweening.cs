/*
 * Replacement of DOTween: the three shortcuts that the game uses. DOFade on a CanvasGroup (alpha)
 * and on an AudioSource (volume), DOMoveY on a Transform (world y). Each tween takes the value it
 * finds at creation and goes linearly to the end over the duration in scaled time, starting on the
 * next frame and ending exactly at the end value. A hidden object, kept across scene loads and made
 * again when it was destroyed, runs them; a tween whose target is destroyed is dropped.
 */
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTweenShortcuts
    {
        public static Tweener DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return TweenRunner.Add(new Tweener(target, target.alpha, endValue, duration, value => target.alpha = value));
        }

        public static Tweener DOFade(this AudioSource target, float endValue, float duration)
        {
            return TweenRunner.Add(new Tweener(target, target.volume, endValue, duration, value => target.volume = value));
        }

        public static Tweener DOMoveY(this Transform target, float endValue, float duration)
        {
            return TweenRunner.Add(new Tweener(target, target.position.y, endValue, duration, value =>
            {
                Vector3 position = target.position;
                position.y = value;
                target.position = position;
            }));
        }
    }

    /// <summary>One running tween: a value of a target going from start to end.</summary>
    public class Tweener
    {
        readonly UnityEngine.Object target;
        readonly float startValue;
        readonly float endValue;
        readonly float duration;
        readonly Action<float> apply;
        readonly int createdFrame = Time.frameCount;
        float elapsed;

        internal Tweener(UnityEngine.Object target, float startValue, float endValue, float duration, Action<float> apply)
        {
            this.target = target;
            this.startValue = startValue;
            this.endValue = endValue;
            this.duration = duration;
            this.apply = apply;
        }

        /// <summary>Moves the tween by this frame's scaled time; true once it is over or its target is gone.</summary>
        internal bool Advance()
        {
            if (target == null)
            {
                return true;
            }
            if (Time.frameCount <= createdFrame)
            {
                return false;
            }
            elapsed += Time.deltaTime;
            bool done = duration <= 0f || elapsed >= duration;
            apply(done ? endValue : startValue + (endValue - startValue) * (elapsed / duration));
            return done;
        }
    }

    /// <summary>The hidden behaviour that advances every tween each frame.</summary>
    internal sealed class TweenRunner : MonoBehaviour
    {
        static TweenRunner instance;
        readonly List<Tweener> tweens = new List<Tweener>();

        internal static Tweener Add(Tweener tween)
        {
            if (instance == null)
            {
                var host = new GameObject("[DOTween]");
                DontDestroyOnLoad(host);
                instance = host.AddComponent<TweenRunner>();
            }
            instance.tweens.Add(tween);
            return tween;
        }

        void Update()
        {
            foreach (Tweener tween in tweens.ToArray())
            {
                if (tween.Advance())
                {
                    tweens.Remove(tween);
                }
            }
        }
    }
}
