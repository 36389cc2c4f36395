/*
 * Button demo that deactivates the parent, then searches upward for a Rigidbody, including
 * inactive objects, and logs the result.
 */
using UnityEngine;

namespace BitStrap.Examples
{
    public class ComponentExtensionsExample : MonoBehaviour
    {
        [Button]
        public void GetComponentInParentIncludingInactive()
        {
            transform.parent.gameObject.SetActive(false);
            Debug.LogFormat("Found component '{0}'", ComponentExtensions.GetComponentInParent<Rigidbody>(this, true));
        }
    }
}
