/*
 * Deactivates its own game object on its first frame in play.
 */
using UnityEngine;

public class InactivateOnStart : MonoBehaviour
{
    void Start()
    {
        gameObject.SetActive(false);
    }
}
