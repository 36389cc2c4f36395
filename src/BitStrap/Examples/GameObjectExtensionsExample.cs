/*
 * Same demo as the component version, except that the search starts from this GameObject.
 */
using UnityEngine;

namespace BitStrap.Examples
{
    public class GameObjectExtensionsExample : MonoBehaviour
    {
        [Button]
        public void GetComponentInParentIncludingInactive()
        {
            transform.parent.gameObject.SetActive(false);
            Debug.LogFormat("Found component '{0}'", GameObjectExtensions.GetComponentInParent<Rigidbody>(this.gameObject, true));
        }
    }
}
