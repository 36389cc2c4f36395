/*
 * Particle trail that switches on and off in response to the player's landings and jumps. Every
 * change goes through Toggle, which keeps the particle system and the isPlaying flag in step. The
 * stopWhenJump and stopWhenInverse options choose whether the trail is cut when the player leaves
 * the ground or lands inverted.
 */
using UnityEngine;

namespace JumpingCube
{
    public class DefaultParticleTailEffect : TailEffect
    {
        public bool stopWhenJump = false;
        public bool stopWhenInverse = false;

        ParticleSystem particle;

        /// <summary>
        /// Kept by hand so checks do not depend on the particle system's own state.
        /// </summary>
        bool isPlaying = false;

        void Awake()
        {
            particle = GetComponentInChildren<ParticleSystem>();
        }

        public override bool IsPlaying()
        {
            return isPlaying;
        }

        public override void Reset()
        {
            Toggle(false);
        }

        public override void StartEffect()
        {
            Toggle(true);
        }

        public override void OnAir()
        {
            if (stopWhenJump && isPlaying)
            {
                Toggle(false);
            }
        }

        /// <summary>
        /// A negative velocity is a normal landing and restarts the trail if it was off. Otherwise
        /// the landing is inverse: the trail stops if stopWhenInverse is set, and starts if not.
        /// </summary>
        public override void OnHitGround(float velocity)
        {
            if (velocity < 0)
            {
                if (!isPlaying)
                {
                    Toggle(true);
                }
                else
                {
                    Debug.LogWarning("hit ground but not play");
                }
            }
            else
            {
                if (stopWhenInverse && isPlaying)
                {
                    Toggle(false);
                }
                else if (!stopWhenInverse && !isPlaying)
                {
                    Toggle(true);
                }
            }
        }

        /// <summary>
        /// Play(true) and Stop(true) include child particle systems.
        /// </summary>
        void Toggle(bool play)
        {
            if (play)
            {
                particle.Play(true);
                isPlaying = true;
            }
            else
            {
                particle.Stop(true);
                isPlaying = false;
            }
        }
    }
}
