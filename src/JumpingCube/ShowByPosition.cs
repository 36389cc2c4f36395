/*
 * Slides an object into its scene position. Start records that position as the target and moves
 * the object to target plus relativeFromPosition. Show then animates toward the target over
 * showDuration seconds, shaped by positionCurve, and IsShowed turns true when it finishes. Reset
 * returns the object to the offset start.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ShowByPosition : MonoBehaviour, IShowObject
    {
        public Vector3 relativeFromPosition;
        private Vector3 targetPosition;

        [Range(0.1f, 2)]
        public float showDuration = 1;

        public AnimationCurve positionCurve;

        private Vector3 fromPosition;
        private bool showing = false;
        private bool isShowed = false;
        private float showTime;

        void Start()
        {
            targetPosition = transform.position;
            fromPosition = targetPosition + relativeFromPosition;
            Reset();
        }

        public void Reset()
        {
            transform.position = fromPosition;
            showing = false;
            isShowed = false;
        }

        public void Show()
        {
            showTime = Time.time;
            showing = true;
        }

        public bool IsShowed()
        {
            return isShowed;
        }

        void Update()
        {
            if(!showing)
            {
                return;
            }

            float currentShowTime = Time.time - showTime;
            // Clamping to showDuration makes the last frame evaluate the curve at exactly 1 before
            // showing stops.
            if (currentShowTime >= showDuration)
            {
                currentShowTime = showDuration;
                showing = false;
                isShowed = true;
            }

            // The curve input is elapsed time over duration: 0.25 s into a 0.5 s show evaluates
            // the curve at 0.5.
            float positionRate = positionCurve.Evaluate(currentShowTime / showDuration);
            // The unclamped lerp lets curve values beyond 0–1 overshoot; a curve value of 1.1
            // places the object 10% past the target.
            transform.position = Vector3.LerpUnclamped(fromPosition, targetPosition, positionRate);
        }
    }
}
