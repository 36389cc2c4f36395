/*
 * Spins the object about its local z axis at rotationSpeed degrees per second.
 */
using UnityEngine;

namespace JumpingCube
{
    public class AutoRotate : MonoBehaviour
    {
        public float rotationSpeed = 1;

        void Update()
        {
            transform.Rotate(0, 0, rotationSpeed * Time.deltaTime);
        }
    }
}
