/*
 * A pooled fireball that flies in a straight line at constant velocity for liveTime seconds and,
 * when dieOnHit is set, kills the player on coming within colliderRadious of it. Start caches the
 * player and the squared radius, clears the particles and deactivates the object. Fire places it,
 * resets its age, activates it and restarts the particles. Update deactivates it again once
 * liveTime passes, which is how DragonFireController's pool finds it free.
 */
using UnityEngine;

namespace JumpingCube
{
    public class Projectile : MonoBehaviour
    {
        private ParticleSystem particle;
        public float liveTime;
        public bool dieOnHit;
        public float colliderRadious = 1;

        private float live;
        private Vector3 currentVelocity;

        private Transform playerTransform;
        private float sqrRadious;

        void Start()
        {
            var gm = GameObject.FindGameObjectWithTag(GameManager.GameManagerTag).GetComponent<GameManager>();
            playerTransform = gm.GetPlayer().transform;
            // Squaring once lets the hit test compare sqrMagnitude without a square root. A radius
            // of 1.5 gives 2.25, so a player 1.4 away (1.96) counts as hit.
            sqrRadious = colliderRadious * colliderRadious;

            particle = GetComponentInChildren<ParticleSystem>();
            particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
            gameObject.SetActive(false);
        }

        public void Fire(Vector3 from, Vector3 velocity)
        {
            transform.position = from;
            live = 0;
            currentVelocity = velocity;
            gameObject.SetActive(true);
            particle.Play();
        }

        void Update()
        {
            float deltaTime = Time.deltaTime;
            live += deltaTime;
            // The age is checked before moving, so the frame that reaches liveTime retires the
            // projectile without advancing it.
            if (live >= liveTime)
            {
                particle.Stop(true, ParticleSystemStopBehavior.StopEmittingAndClear);
                gameObject.SetActive(false);
            }
            else
            {
                transform.position += currentVelocity * deltaTime;
                if(dieOnHit)
                {
                    if((playerTransform.position - transform.position).sqrMagnitude <= sqrRadious)
                    {
                        playerTransform.GetComponent<Player>().Die();
                    }
                }
            }
        }

        private void OnDrawGizmos()
        {
            Gizmos.DrawWireSphere(transform.position, colliderRadious);
        }
    }
}
