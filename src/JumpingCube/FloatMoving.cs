/*
 * Bobs an object around the position it had at Awake, using independent sine waves on x and y. For
 * UI elements with a RectTransform it moves anchoredPosition in Update; otherwise it moves the
 * world position in OnWillRenderObject, which Unity calls only while a camera is about to render
 * the object.
 */
using UnityEngine;

namespace JumpingCube
{
    public class FloatMoving : MonoBehaviour
    {
        [Range(0, 10)]
        public float xDistance = 0;
        [Range(0,10)]
        public float yDistance = 0;

        [Range(0.1f, 10)]
        public float xSpeed = 0.1f;
        [Range(0.1f, 10)]
        public float ySpeed = 0.1f;

        [Range(0, 2 * Mathf.PI)]
        public float timeOffset = 0;

        private Vector3 origin;

        private RectTransform rectTransform;

        void Awake()
        {
            rectTransform = GetComponent<RectTransform>();
            if(rectTransform == null)
            {
                origin = transform.position;
            }
            else
            {
                // For UI objects the origin holds the anchored position, with z left at 0.
                origin = rectTransform.anchoredPosition;
            }
        }

        void Update()
        {
            if(rectTransform != null)
            {
                rectTransform.anchoredPosition = GetXY();
            }
        }
        void OnWillRenderObject()
        {
            if(rectTransform == null)
            {
                transform.position = GetXY();
            }
        }

        /// <summary>
        /// Each axis offset is sin(timeOffset + Time.time × speed) × distance, and an axis with
        /// zero distance stays at its origin. With xDistance 2, xSpeed 1 and timeOffset 0, at time
        /// π/2 the object sits 2 units right of the origin, and the cycle repeats every 2π / speed
        /// seconds. z keeps the current value.
        /// </summary>
        private Vector3 GetXY()
        {
            float positionX = origin.x;
            if (xDistance > 0 && xSpeed > 0)
            {
                positionX += Mathf.Sin(timeOffset + Time.time * xSpeed) * xDistance;
            }

            float positionY = origin.y;
            if (yDistance > 0 && ySpeed > 0)
            {
                positionY += Mathf.Sin(timeOffset + Time.time * ySpeed) * yDistance;
            }

            return new Vector3(positionX, positionY, transform.position.z);
        }
    }
}
