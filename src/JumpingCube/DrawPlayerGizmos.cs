/*
 * Declares a component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace JumpingCube
{
    public class DrawPlayerGizmos : MonoBehaviour
    {
    }
}
