/*
 * Stores the player's movement tuning as an asset; an inspector button derives read-only jump
 * time, distance and height from speed, jumpSpeed and gravity.
 */
using BitStrap;
using UnityEngine;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "PlayerSetting", menuName = "JumpingCube/PlayerSetting")]
    public class PlayerSetting : ScriptableObject
    {
        public ContactFilter2D groundContactFilter;

        [Header("Info")]
        [ReadOnly]
        public float jumpTime;
        [ReadOnly]
        public float jumpDistance;
        [ReadOnly]
        public float jumpHeight;

        public float speed = 10;
        public float jumpSpeed = 30;
        public float maxYSpeed = 30;
        public float negativeMaxYSpeed = -30;
        public float gravity = -120;

        [Header("Checking Factors")]
        [HelpBox("You don't want to modify those values!!", HelpBoxAttribute.MessageType.Warning)]
        public float bottomOffset = 0.5f;
        public Vector3 frontOffset = new Vector3(0.5f, 0, 0);
        public float frontCheck = 0.45f;
        public float topBound = 13;
        public float bottomBound = -5;

        [Button]
        private void CalculateMovingInfo()
        {
            // t = -1 * Vj / g * 2
            // H = Vj * t + 1/2(Vj * t^2)
            // L = Vx * t
            float deltaT = 1f / 60f;
            float t = 0f;
            jumpTime = 0f;
            if (gravity != 0)
            {
                // t = t and t + dt
                t = -1 * jumpSpeed / gravity * 2;
                // Rise and fall take twice jumpSpeed over minus gravity: 30 / 120 × 2 = 0.5 s with
                // the defaults. One 60 Hz frame is added, giving jumpTime ≈ 0.517 and jumpDistance
                // ≈ 5.17.
                jumpTime = t + deltaT;
            }

            jumpDistance = speed * jumpTime;

            // h = v*t' + 1/2(-1dv/g * t'^2)
            // t' little than t
            // t = -1 * Vj / g * 2
            float tPrime = t / 2 - deltaT;
            // Height is taken one frame before the apex at t/2: tPrime = 0.25 - 1/60 ≈ 0.233, so
            // jumpHeight ≈ 30 × 0.233 - 60 × 0.233² ≈ 3.73.
            jumpHeight = jumpSpeed * tPrime + 0.5f * (gravity * tPrime) * tPrime;
        }
    }
}
