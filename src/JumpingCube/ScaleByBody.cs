/*
 * Makes its transform follow the ScaleJuicy body's x and y scale only partly.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ScaleByBody : UpdateByScaleJuicy
    {
        [SerializeField]
        [Range(0, 1)]
        private float xScaleFactor = 0.5f;
        [Range(0, 1)]
        [SerializeField]
        private float yScaleFactor = 0.5f;

        public override void UpdateComponent(float deltaTime)
        {
            float oldXScale = scaleJuicy.GetXScale();
            float oldYScale = scaleJuicy.GetYScale();
            // Blends between 1 and the body's scale: factor 0.5 with body scale 1.4 gives 1.2,
            // factor 0 always gives 1, and factor 1 copies the body.
            float newXScale = 1.0f - xScaleFactor + oldXScale * xScaleFactor;
            float newYScale = 1.0f - yScaleFactor + oldYScale * yScaleFactor;
            targetTransform.localScale = new Vector3(newXScale, newYScale, 1.0f);
        }
    }
}
