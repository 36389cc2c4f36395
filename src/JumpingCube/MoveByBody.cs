/*
 * Keeps its transform pinned to a chosen anchor point of a ScaleJuicy body, preserving the offset
 * it had from that anchor when Init ran, and optionally eases toward that target instead of
 * snapping.
 */
using UnityEngine;

namespace JumpingCube
{
    public class MoveByBody : UpdateByScaleJuicy
    {
        private enum Anchor
        {
            Center = 0,
            Top,
            Bottom,
            Left,
            Right,
            TopLeft,
            BottomLeft,
            TopRight,
            BottomRight,
        }

        [Range(0, 20)]
        [SerializeField]
        private float lerpSpeed;
        [SerializeField]
        private Anchor anchor;

        /// <summary>
        /// Offset from the anchor, captured once in InitComponent; only its x and y are used.
        /// </summary>
        private Vector3 relativePos;

        protected override void InitComponent()
        {
            relativePos = targetTransform.localPosition - GetAnchorPos();
        }

        public override void UpdateComponent(float deltaTime)
        {
            var anchorPos = GetAnchorPos();
            // Depth is taken from the current position, so only x and y follow the anchor.
            var newPos = new Vector3(
                anchorPos.x + relativePos.x,
                anchorPos.y + relativePos.y,
                targetTransform.localPosition.z);
            if (lerpSpeed > 0)
            {
                // Moves a fraction deltaTime * lerpSpeed of the remaining gap per call; for
                // example lerpSpeed 10 at deltaTime 0.016 closes 16% of it. Vector3.Lerp clamps
                // the fraction to 1, and lerpSpeed 0 snaps instead.
                targetTransform.localPosition = Vector3.Lerp(
                    targetTransform.localPosition, newPos, deltaTime * lerpSpeed);
            }
            else
            {
                targetTransform.localPosition = newPos;
            }
        }

        private Vector3 GetAnchorPos()
        {
            switch (anchor)
            {
                case Anchor.Top:
                    return scaleJuicy.GetTop();
                case Anchor.Bottom:
                    return scaleJuicy.GetBottom();
                case Anchor.Left:
                    return scaleJuicy.GetLeft();
                case Anchor.Right:
                    return scaleJuicy.GetRight();
                case Anchor.TopLeft:
                    return scaleJuicy.GetTopLeft();
                case Anchor.BottomLeft:
                    return scaleJuicy.GetBottomLeft();
                case Anchor.TopRight:
                    return scaleJuicy.GetTopRight();
                case Anchor.BottomRight:
                    return scaleJuicy.GetBottomRight();
                case Anchor.Center:
                // Center and any unlisted value fall back to the body's centre.
                default:
                    return scaleJuicy.GetCenter();
            }
        }
    }
}
