/*
 * Contract for trail effects driven by the player's movement. Implementations report the trail
 * state through IsPlaying and react to leaving the ground, to landing with a signed velocity, and
 * to being started or reset.
 */
using UnityEngine;

namespace JumpingCube
{
    /// <summary>
    /// 要寫拖尾要繼承這個 class
    /// </summary>
    public abstract class TailEffect : MonoBehaviour
    {
        public abstract void OnAir();
        public abstract void OnHitGround(float velocity);
        public abstract void Reset();
        public abstract void StartEffect();
        public abstract bool IsPlaying();
    }
}
