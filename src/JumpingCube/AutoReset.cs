/*
 * Registers its GameObject with a ResetCenter for its whole lifetime and unregisters it when
 * destroyed.
 */
using UnityEngine;

namespace JumpingCube
{
    public class AutoReset : MonoBehaviour
    {
        [SerializeField] ResetCenter resetCenter;

        /// <summary>
        /// Registration happens in Awake, so the object is known to the reset center before any
        /// Start runs.
        /// </summary>
        void Awake()
        {
            if (resetCenter == null)
            {
                Debug.LogWarning("AutoReset needs a reset center");
                return;
            }

            resetCenter.Register(gameObject);
        }

        void OnDestroy()
        {
            if (resetCenter != null)
            {
                resetCenter.UnRegister(gameObject);
            }
        }
    }
}
