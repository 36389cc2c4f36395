/*
 * Drives a full-screen colour overlay through global shader properties, cross-fading from the
 * current overlay to a next one over each change's duration. At most one fade runs at a time
 * (nextInfo) and at most one request waits behind it (waitingInfo); a newer request replaces the
 * waiting one. Update advances the fade each frame. When the fade completes, Update either commits
 * the next overlay as current or promotes the waiting request into a new fade. Instant changes and
 * Reset clear both slots.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ColorOverlay : MonoBehaviour
    {
        public ColorChangeInfo defaultColorInfo;

        private ColorChangeInfo nextInfo = null;
        private ColorChangeInfo waitingInfo = null;
        private float startTime;

        private void OnDisable()
        {
            Reset();
        }

        [BitStrap.Button]
        public void Reset()
        {
            if (defaultColorInfo == null)
            {
                return;
            }

            ChangeColorImmediately(defaultColorInfo);
        }

        public void ChangeColor(ColorChangeInfo targetColorInfo)
        {
            if (targetColorInfo == null)
            {
                return;
            }

            // A zero or negative duration applies at once and drops any running or queued fade.
            if (targetColorInfo.duration <= 0)
            {
                ChangeColorImmediately(targetColorInfo);
                return;
            }

            if (nextInfo == null)
            {
                SetupNextInfo(targetColorInfo);
            }
            else
            {
                waitingInfo = targetColorInfo;
            }
        }

        private void ChangeColorImmediately(ColorChangeInfo targetColorInfo)
        {
            nextInfo = null;
            waitingInfo = null;
            SetupCurrentInfo(targetColorInfo);
        }

        private void SetupCurrentInfo(ColorChangeInfo targetColorInfo)
        {
            Shader.SetGlobalFloat("_overlayTransparent", targetColorInfo.targetTransparent);
            Shader.SetGlobalTexture("_overlay", targetColorInfo.targetTexture);
            // A lerp value of 0 puts the fade back at its start, with only the newly committed
            // overlay in effect.
            Shader.SetGlobalFloat("_overlayLerpValue", 0);
        }

        private void SetupNextInfo(ColorChangeInfo targetColorInfo)
        {
            Shader.SetGlobalFloat("_nextOverlayTransparent", targetColorInfo.targetTransparent);
            Shader.SetGlobalTexture("_nextOverlay", targetColorInfo.targetTexture);
            startTime = Time.time;
            nextInfo = targetColorInfo;
            waitingInfo = null;
        }

        private void Update()
        {
            if (nextInfo == null)
            {
                return;
            }

            if (nextInfo.duration <= 0)
            {
                Debug.LogError("Should not happened");
                ChangeColorImmediately(nextInfo);
                return;
            }

            // Example: duration 2 with 1 second elapsed gives t = 0.5, which lerpCurve maps to the
            // value sent to the shader. Clamping makes the final frame send the curve's value at
            // 1.
            float t = Mathf.Clamp01((Time.time - startTime) / nextInfo.duration);
            var lerpValue = nextInfo.lerpCurve.Evaluate(t);
            Shader.SetGlobalFloat("_overlayLerpValue", lerpValue);

            if (t >= 1)
            {
                if (waitingInfo == null)
                {
                    ChangeColorImmediately(nextInfo);
                }
                else
                {
                    // Chaining: the finished target becomes current and the waiting one starts a
                    // fresh fade from now.
                    SetupCurrentInfo(nextInfo);
                    SetupNextInfo(waitingInfo);
                }
            }
        }
    }
}
