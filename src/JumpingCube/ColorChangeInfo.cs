/*
 * Describes a timed change to a target texture and transparency, with a curve shaping the
 * interpolation over duration.
 */
using UnityEngine;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "ChangeColorInfo", menuName = "JumpingCube/ChangeColorInfo")]
    public class ColorChangeInfo : ScriptableObject
    {
        public Texture targetTexture;

        [Range(0, 1)]
        public float targetTransparent = 1f;
        public float duration = 1f;
        public AnimationCurve lerpCurve = AnimationCurve.Linear(0, 0, 1, 1);
    }
}
