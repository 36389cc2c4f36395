/*
 * Swings an object into its scene rotation. Start saves that rotation as the target, and Reset
 * tilts the object 120 degrees about world x away from it. After Show, each rendered frame slerps
 * toward the target until it is within one degree, then snaps to it and sets IsShowed.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ShowByXRotation : MonoBehaviour, IShowObject
    {
        Quaternion targetRotation;

        [Range(0.1f, 1)]
        public float showDuration = 1;

        private bool showing = false;
        private bool isShowed = false;

        void Start()
        {
            targetRotation = transform.rotation;
            Reset();
        }

        public void Reset()
        {
            showing = false;
            isShowed = false;
            transform.rotation = targetRotation;
            transform.Rotate(new Vector3(120,0,0), Space.World);
        }

        public void Show()
        {
            showing = true;
        }

        public bool IsShowed()
        {
            return isShowed;
        }

        void OnWillRenderObject()
        {
            if(!showing)
            {
                return;
            }
            // Slerping from the current rotation by deltaTime / showDuration covers a fixed share
            // of the remaining angle each call, so the motion slows as it nears the target.
            // Because this runs in OnWillRenderObject, it advances only while a camera renders the
            // object.
            transform.rotation = Quaternion.Slerp(transform.rotation, targetRotation, 
                Time.deltaTime * (1.0f / showDuration));
            // The one-degree cutoff ends the ever-shrinking approach and snaps to the exact
            // target.
            if(Quaternion.Angle(transform.rotation, targetRotation) < 1)
            {
                transform.rotation = targetRotation;
                showing = false;
                isShowed = true;
            }
        }
    }
}
