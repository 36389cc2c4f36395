/*
 * Scales the object uniformly in X and Y by adding a band-driven amount to its saved X scale.
 */
using UnityEngine;

namespace JumpingCube
{
    public class BandScale : BandAnimationBase
    {
        public float minRelativeScale;
        public float maxRelativeScale;

        Vector3 oldScale;

        protected override void SaveInitData()
        {
            oldScale = transform.localScale;
        }

        protected override void PerformWithValue(float bandValue)
        {
            // Only the saved X scale is used as the base. For example, with a saved X of 1, a
            // range from 0 to 0.5 and a band value of 0.4, both X and Y become 1.2 and Z is set to
            // 1.
            float value = oldScale.x + Mathf.Lerp(minRelativeScale, maxRelativeScale, bandValue);
            transform.localScale = new Vector3(value, value, 1f);
        }
    }
}
