/*
 * Returns the main camera's bottom-left and top-right viewport corners in world space, z units in
 * front of the camera.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ScreenManager : MonoBehaviour
    {
        public static Vector3 GetBottomLeft(float z = 10)
        {
            return Camera.main.ViewportToWorldPoint(new Vector3(0, 0, z));
        }

        public static Vector3 GetTopRight(float z = 10)
        {
            return Camera.main.ViewportToWorldPoint(new Vector3(1, 1, z));
        }
    }
}
