/*
 * Pushes the inspector values grayStart and grayOffset to global shader floats on Start and on
 * disable. The setters change the globals at runtime without touching the fields, so Reset
 * restores the inspector values.
 */
using UnityEngine;

namespace JumpingCube
{
    public class GrayPosition : MonoBehaviour
    {
        [Range(-1.0f, 1.0f)]
        [SerializeField]
        private float grayStart;

        [Range(-1.0f, 1.0f)]
        [SerializeField]
        private float grayOffset;

        private void OnDisable()
        {
            Reset();
        }

        private void Start()
        {
            Reset();
        }

        [BitStrap.Button]
        public void Reset()
        {
            Shader.SetGlobalFloat("_grayStart", grayStart);
            Shader.SetGlobalFloat("_grayOffset", grayOffset);
        }

        public void SetGrayStart(float value)
        {
            Shader.SetGlobalFloat("_grayStart", value);
        }

        public void SetGrayOffset(float value)
        {
            Shader.SetGlobalFloat("_grayOffset", value);
        }
    }
}
