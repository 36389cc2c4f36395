/*
 * Tunes the squash animation; the scale factors divide the sine wave, so the larger minScaleFactor
 * gives the weaker deformation.
 */
using UnityEngine;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "ScaleJuicySetting", menuName = "JumpingCube/ScaleJuicySetting")]
    public class ScaleJuicySetting : ScriptableObject
    {
        public float animationTime = 0.5f;
        public int period = 2;
        public float maxScaleFactor = 2;
        public float minScaleFactor = 100;

        [Range(0, 1f)]
        public float minSpeedRate = 0.97f;
    }
}
