/*
 * Makes the Player on the same object jump once at the start of each touch, reading only the first
 * touch and ignoring held or moving fingers.
 */
using UnityEngine;

namespace JumpingCube
{
    [RequireComponent(typeof(Player))]
    public class PlayerInput : MonoBehaviour
    {
        private Player player;

        private void Start()
        {
            player = GetComponent<Player>();
        }

        private void Update()
        {

            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    player.Jump();
                }
            }
        }
    }
}
