/*
 * When the player fails, the cube is turned into a solid physics body that falls with its current
 * velocity scaled, spins at a set rate, and gets a forced jump if it was moving flat.
 */
using UnityEngine;

namespace JumpingCube
{
    [RequireComponent(typeof(Player))]
    public class DieEffect : MonoBehaviour
    {
        Player player;
        BoxCollider2D box;
        Rigidbody2D rig;

        [SerializeField]
        [Range(0, 2f)] float velocityModifier = 1f;
        [SerializeField] float angularVelocity = -360f;

        void Awake()
        {
            player = GetComponent<Player>();
            box = GetComponent<BoxCollider2D>();
            rig = GetComponent<Rigidbody2D>();
        }

        void Start()
        {
            // Subscribing in Start, not Awake, lets Player finish its own Awake before the event
            // is used.
            player.OnFailed += OnDie;
        }

        /// <summary>
        /// The collider stops being a trigger and the body becomes dynamic, so the dead cube falls
        /// under physics and collides.
        /// </summary>
        void OnDie()
        {
            box.isTrigger = false;
            rig.bodyType = RigidbodyType2D.Dynamic;
            rig.gravityScale = 4.9f;

            Vector2 velocity = player.GetCurrentVelocity() * velocityModifier;

            // When the cube dies with no vertical speed, it gets a jump-speed kick, multiplied by
            // the gravity state so the kick follows the current gravity direction.
            if (velocity.y == 0f)
            {
                velocity.y = player.playerSetting.jumpSpeed * player.GetCurrentGravityState();
            }

            rig.velocity = velocity;
            rig.angularVelocity = angularVelocity;
        }
    }
}
