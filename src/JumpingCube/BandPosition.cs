/*
 * Moves the object between its saved position and that position plus relativePosition, according
 * to the band value.
 */
using UnityEngine;

namespace JumpingCube
{
    public class BandPosition : BandAnimationBase
    {
        public Vector3 relativePosition;

        Vector3 oldPosition;

        protected override void SaveInitData()
        {
            oldPosition = transform.position;
        }

        protected override void PerformWithValue(float bandValue)
        {
            // A band value of 0.5 with relativePosition (0, 2, 0) places the object 1 unit above
            // its saved position.
            transform.position = Vector3.Lerp(oldPosition, oldPosition + relativePosition, bandValue);
        }
    }
}
