/*
 * While rendered, orbits this object around center about the z axis at speed degrees per second,
 * resetting rotation so only its position changes.
 */
using UnityEngine;

namespace JumpingCube
{
    public class RotateAround : MonoBehaviour
    {
        [SerializeField]
        private Transform center;

        [SerializeField]
        private float speed = 10;

        private Vector3 axis = new Vector3(0, 0, 1);

        private void OnWillRenderObject()
        {
            if (center == null)
            { return; }

            transform.RotateAround(center.position, axis, Time.deltaTime * speed);
            transform.rotation = Quaternion.identity;
        }
    }
}
