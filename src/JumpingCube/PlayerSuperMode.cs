/*
 * Lets the player jump clear of obstacles it already overlaps. On each jump, if the box collider
 * touches anything that matches the filter, Player's front-collision check is turned off until the
 * next ground hit turns it back on.
 */
using UnityEngine;

namespace JumpingCube
{
    public class PlayerSuperMode : MonoBehaviour
    {
        private Player player;
        private BoxCollider2D boxCollider2d;
        public ContactFilter2D filter;
        private Collider2D[] collisionResult;

        private void Start()
        {
            // OverlapCollider fills at most these 10 slots; only whether the count is nonzero is
            // used.
            collisionResult = new Collider2D[10];
            player = GetComponent<Player>();
            boxCollider2d = GetComponent<BoxCollider2D>();

            player.OnJump += EnableSuperMode;
            player.OnHitGround += DisableSuperMode;
        }

        private void EnableSuperMode()
        {
            // Find if there are any obstacle exist
            // If found, ignore collision checking for now
            int count = boxCollider2d.OverlapCollider(filter, collisionResult);
            if (count > 0)
            { player.checkFrontCollision = false; }
        }

        private void DisableSuperMode(float velocity)
        {
            player.checkFrontCollision = true;
        }
    }
}
