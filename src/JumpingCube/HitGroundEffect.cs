/*
 * Contract for landing effects: Reset clears the effect, and OnHitGround receives the landing
 * velocity, whose sign tells normal landings from inverse ones.
 */
using UnityEngine;

namespace JumpingCube
{
    public abstract class HitGroundEffect : MonoBehaviour
    {
        public abstract void Reset();
        public abstract void OnHitGround(float velocity);
    }
}
