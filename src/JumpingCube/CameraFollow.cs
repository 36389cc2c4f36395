/*
 * Makes the object follow a target with separate smoothing on each axis. The target is kept at a
 * fixed screen-relative offset, measured against the visible area at a depth of 10. The camera's
 * own Z is never changed.
 */
using UnityEngine;

namespace JumpingCube
{
    public class CameraFollow : MonoBehaviour
    {
        public Transform target;
        public float xSpeed = 1f;
        public float ySpeed = 1f;
        /// <summary>
        /// Fractions of the visible width and height; for example, 0.2 keeps the target to the
        /// right of center by a fifth of the screen.
        /// </summary>
        [Range(-0.5f, 0.5f)] public float offsetX;
        [Range(-0.5f, 0.5f)] public float offsetY;
        public bool initPositionOnStart = false;

        float screenWidth;
        float screenHeight;

        /// <summary>
        /// The visible size is measured once, so later changes in resolution or orthographic size
        /// are not picked up.
        /// </summary>
        void Start()
        {
            Vector3 bottomLeft = ScreenManager.GetBottomLeft(10f);
            Vector3 topRight = ScreenManager.GetTopRight(10f);

            screenWidth = topRight.x - bottomLeft.x;
            screenHeight = topRight.y - bottomLeft.y;

            if (target != null && initPositionOnStart)
            {
                float xPos = target.position.x - offsetX * screenWidth;
                float yPos = target.position.y - offsetY * screenHeight;
                transform.position = new Vector3(xPos, yPos, transform.position.z);
            }
        }

        /// <summary>
        /// Jumps straight to the offset position with no smoothing.
        /// </summary>
        public void ForceUpdate()
        {
            if (target != null)
            {
                float xPos = target.position.x - offsetX * screenWidth;
                float yPos = target.position.y - offsetY * screenHeight;
                transform.position = new Vector3(xPos, yPos, transform.position.z);
            }
        }

        void Update()
        {
            if (target == null)
            {
                return;
            }

            // A lerp by deltaTime times speed each frame closes a fixed share of the remaining
            // gap. At 60 fps with an xSpeed of 3, the step is 0.05, so each frame covers 5% of the
            // distance. A speed times deltaTime at 1 or more snaps straight to the target.
            float xPos = Mathf.Lerp(transform.position.x, target.position.x - offsetX * screenWidth, Time.deltaTime * xSpeed);
            float yPos = Mathf.Lerp(transform.position.y, target.position.y - offsetY * screenHeight, Time.deltaTime * ySpeed);

            transform.position = new Vector3(xPos, yPos, transform.position.z);
        }
    }
}
