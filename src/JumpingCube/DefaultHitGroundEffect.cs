/*
 * Emits a burst of particles when the player lands. A soft landing gets half the burst. With
 * showWhenInverse, landings in the inverse direction emit too.
 */
using UnityEngine;

namespace JumpingCube
{
    public class DefaultHitGroundEffect : HitGroundEffect
    {
        public int emissionCount = 1;
        [Range(0, 30)] public float velocityThreshold = 1f;
        public bool showWhenInverse;

        ParticleSystem particle;

        void Start()
        {
            particle = GetComponentInChildren<ParticleSystem>();
        }

        public override void Reset()
        {
            particle.Stop(true);
        }

        /// <summary>
        /// Integer division halves the burst: with emissionCount 5 and a speed at or below the
        /// threshold, 2 particles are emitted, and with 1 none are. A negative velocity counts as a
        /// normal landing; any other value counts as inverse.
        /// </summary>
        public override void OnHitGround(float velocity)
        {
            int emission = emissionCount;
            if (Mathf.Abs(velocity) <= velocityThreshold)
            {
                emission /= 2;
            }

            if (velocity < 0)
            {
                particle.Emit(emission);
            }
            else
            {
                if (showWhenInverse)
                {
                    particle.Emit(emission);
                }
            }

        }
    }
}
