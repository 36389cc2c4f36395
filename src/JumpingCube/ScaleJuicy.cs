/*
 * Plays a squash-and-stretch effect on the player's sprite after each ground hit. OnHitGround
 * restarts the animation and sets its strength and direction. Each frame Update computes new
 * scales, moves the sprite so one edge stays fixed, recomputes the edge and corner anchors, then
 * calls UpdateComponent on each UpdateByScaleJuicy child, which reads those anchors. The x scale
 * is the reciprocal of the y scale, so the sprite's area stays constant.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ScaleJuicy : MonoBehaviour
    {
        public ScaleJuicySetting setting;
        public Player player;
        /// <summary>
        /// Replaced in Start by the UpdateByScaleJuicy components found on this object and its
        /// children.
        /// </summary>
        public UpdateByScaleJuicy[] updates;

        [SerializeField]
        private SpriteRenderer spriteRender;

        private Transform spriteTransform;

        private float currentAnimationTime;
        private bool isInverse;

        private float hitSpeed;

        private float xScale = 1;
        private float yScale = 1;

        // x, y is local position
        private Vector3 center;
        private Vector3 top;
        private Vector3 bottom;
        private Vector3 left;
        private Vector3 right;
        private Vector3 topRight;
        private Vector3 topLeft;
        private Vector3 bottomRight;
        private Vector3 bottomLeft;

        public float GetXScale()
        { return xScale; }

        public float GetYScale()
        { return yScale; }

        public Vector3 GetCenter()
        { return center; }

        public Vector3 GetTop()
        { return top; }

        public Vector3 GetBottom()
        { return bottom; }

        public Vector3 GetLeft()
        { return left; }

        public Vector3 GetRight()
        { return right; }

        public Vector3 GetTopLeft()
        { return topLeft; }

        public Vector3 GetBottomLeft()
        { return bottomLeft; }

        public Vector3 GetTopRight()
        { return topRight; }

        public Vector3 GetBottomRight()
        { return bottomRight; }

        public bool IsInverse()
        { return isInverse; }

        private void Start()
        {
            if (player == null)
            {
                Debug.LogError("ScaleJuicy should be assigned a player");
                return;
            }

            spriteTransform = spriteRender.transform;

            player.OnHitGround += OnHitGround;

            UpdateAnchor();

            updates = GetComponentsInChildren<UpdateByScaleJuicy>();
            if (updates != null)
            {
                for (var i = 0; i < updates.Length; ++i)
                {
                    updates[i].Init(this);
                }
            }
        }

        private void OnDestroy()
        {
            player.OnHitGround -= OnHitGround;
        }

        /// <summary>
        /// Hit speeds below maxYSpeed × minSpeedRate are raised to it, 30 × 0.97 = 29.1 with
        /// defaults. A positive speedY flips the anchoring to the top edge.
        /// </summary>
        private void OnHitGround(float speedY)
        {
            currentAnimationTime = 0;
            hitSpeed = Mathf.Abs(speedY);

            // if the hit speed to small, ignore it
            float minHitSpeed = player.playerSetting.maxYSpeed * setting.minSpeedRate;
            if (hitSpeed < minHitSpeed)
            { hitSpeed = minHitSpeed; }

            isInverse = speedY > 0;
        }

        private void Update()
        {
            CalculateScale(Time.deltaTime);
            UpdateScaleAndPosition();
            // Anchors are refreshed after the sprite moves and before children are notified, so
            // children read this frame's shape.
            UpdateAnchor();

            NotifyUpdates();
        }

        private void CalculateScale(float deltaTime)
        {
            // use sin to change scaling size
            if (currentAnimationTime >= setting.animationTime || hitSpeed <= 0)
            {
                // A finished animation, or one with no strength left, snaps back to unit scale and
                // stays there.
                hitSpeed = 0;
                currentAnimationTime = setting.animationTime;
                xScale = yScale = 1;
                return;
            }

            float ratio = currentAnimationTime / setting.animationTime;
            // The phase starts at π, so the sine goes negative first and the sprite squashes
            // before it stretches. The divisor comes from a lerp between minScaleFactor and
            // maxScaleFactor by hitSpeed / maxYSpeed. At hitSpeed 30 it is 2, so at ratio 0.25
            // with period 2 yScale = -1/2 + 1 = 0.5 and xScale = 2.
            yScale = Mathf.Sin(ratio * setting.period * Mathf.PI + Mathf.PI) / Mathf.Lerp(setting.minScaleFactor, setting.maxScaleFactor, hitSpeed / player.playerSetting.maxYSpeed) + 1;
            xScale = 1 / yScale;

            currentAnimationTime += deltaTime;
            // hitSpeed falls by 1 / animationTime per second, which is 2 with defaults, so the
            // wobble weakens as it plays.
            hitSpeed -= deltaTime * (1 / setting.animationTime);
        }

        private void UpdateScaleAndPosition()
        {
            spriteTransform.localScale = new Vector3(xScale, yScale, 1);

            // For a unit-height sprite the bottom edge stays at -0.5: yScale 0.5 puts the centre
            // at -0.25. Inverse mode pins the top edge at 0.5 instead.
            if (!isInverse)
            { spriteTransform.localPosition = new Vector3(0, -0.5f + (yScale * 0.5f), 0); }
            else
            { spriteTransform.localPosition = new Vector3(0, 0.5f - yScale + (yScale * 0.5f), 0); }
        }

        private void UpdateAnchor()
        {
            // Use local position based on the script
            center = spriteTransform.localPosition;

            // Treats the sprite as a 1×1 square, so half of each scale is the edge's offset from
            // the sprite's position in its parent's space.
            Vector3 sideOffset = new Vector3(xScale * 0.5f, 0);
            Vector3 topOffset = new Vector3(0, yScale * 0.5f);

            right = center + sideOffset;
            left = center - sideOffset;
            top = center + topOffset;
            bottom = center - topOffset;

            topRight = right + topOffset;
            bottomRight = right - topOffset;

            topLeft = left + topOffset;
            bottomLeft = left - topOffset;
        }

        private void NotifyUpdates()
        {
            // notify those object who need to update scale
            if (updates == null)
            { return; }

            float deltaTime = Time.deltaTime;
            for (var i = 0; i < updates.Length; ++i)
            {
                updates[i].UpdateComponent(deltaTime);
            }
        }
    }
}
