/*
 * Times the dragon's fireballs against the player's run. Each FireData names a target point and a
 * flight time. Update watches the player's x and tells DragonController to attack once the player
 * is close enough that the animation lead plus the flight will end at the target just as the
 * player arrives. Anim_Attack, when invoked, takes the next FireData, picks an inactive pooled
 * Projectile and launches it at a constant velocity toward that target. checkIndex counts attacks
 * started and fireIndex counts fireballs launched; both walk targetBeats in the same order, and
 * Reset rewinds both.
 */
using System;
using UnityEngine;

namespace JumpingCube
{
    public class DragonFireController : MonoBehaviour
    {
        [SerializeField]
        private FireData[] targetBeats;

        [SerializeField]
        private PlayerSetting playerSetting;
        [SerializeField]
        private Transform beatTransform;

        [SerializeField]
        private GameObject fireballPrefab;
        [Range(1, 10)]
        [SerializeField]
        private int prefabNum = 3;
        [SerializeField]
        private Transform firePosition;

        [SerializeField]
        private ParticleSystem chargeEffect;
        [SerializeField]
        private ParticleSystem attackEffect;

        private int checkIndex = 0;
        private int fireIndex = 0;
        private Transform playerTransform;
        /// <summary>
        /// Seconds of animation lead added to each flight time when deciding how early to start the
        /// attack.
        /// </summary>
        [SerializeField]
        private float animTime = 0.5833f;

        

        private DragonController dragonController;
        private Projectile[] projectiles;

        [Serializable]
        public class FireData
        {
            public Transform targetTransform;
            [Range(0.2f, 3)]
            public float arriveSeconds = 1;
        }

        void Start()
        {
            dragonController = GetComponent<DragonController>();
            // The player is found through the object tagged GameManager.GameManagerTag, so that
            // object must exist when Start runs.
            var gm = GameObject.FindGameObjectWithTag(GameManager.GameManagerTag).GetComponent<GameManager>();
            playerTransform = gm.GetPlayer().transform;

            CreatePrefabs();
        }

        public void Reset()
        {
            checkIndex = 0;
            fireIndex = 0;
        }
        void Update()
        {
            if(playerTransform == null || targetBeats == null)
            {
                return;
            }

            // Targets are checked strictly in array order, at most one per frame, so an entry
            // placed after one with a larger x waits until the earlier one has fired.
            if (checkIndex < targetBeats.Length)
            {
                var data = targetBeats[checkIndex];
                if (Arrive(data, playerSetting.speed))
                {
                    dragonController.Fire();
                    checkIndex++;
                }
            }
        }

        private bool Arrive(FireData data, float playerSpeed)
        {
            Vector3 targetPos = data.targetTransform.position;
            // The player must reach target.x + 2 − (animTime + arriveSeconds) × speed. With target
            // x 100, animTime 0.5833, arriveSeconds 1 and speed 10, the check point is 102 −
            // 15.833 = 86.167. The +2 matches the aim offset used in Anim_Attack.
            Vector3 playerCheckPos = targetPos + new Vector3(2,0) 
                - new Vector3((animTime + data.arriveSeconds) * playerSpeed, 0, 0);

            return playerTransform.position.x >= playerCheckPos.x;
        }

        private void Anim_Attack()
        {
            if (fireIndex < targetBeats.Length)
            {
                FireData data = targetBeats[fireIndex];
                // fireIndex advances before the pool lookup, so when every projectile is still in
                // flight this beat's fireball is dropped, not retried.
                fireIndex++;

                var projectile = GetProjectile();
                if (projectile == null)
                {
                    return;
                }

                Vector3 from = firePosition.position;
                Vector3 targetPos = data.targetTransform.position + new Vector3(2, 0);
                Vector3 arriveOffset = targetPos - from;
                // Dividing the offset by arriveSeconds makes the projectile cover it in exactly
                // that time. For example, from (80, 5, 0) to (102, 0, 0) in 1 s gives a velocity
                // of (22, −5, 0).
                Vector3 velocity = arriveOffset / data.arriveSeconds;

                projectile.Fire(from, velocity);
            }
        }

        private void Anim_ChargeEffect()
        {
            chargeEffect.Play(true);
        }
        private void Anim_AttackEffect()
        {
            attackEffect.Play(true);
        }

        #region Fire Prefabs
        /// <summary>
        /// Builds a fixed pool of prefabNum unparented fireballs; each Projectile deactivates
        /// itself in its own Start and waits to be fired.
        /// </summary>
        private void CreatePrefabs()
        {
            if(fireballPrefab == null)
            {
                return;
            }
            projectiles = new Projectile[prefabNum];
            for (int i=0; i<prefabNum; i++)
            {
                GameObject go = Instantiate(fireballPrefab);
                projectiles[i] = go.GetComponent<Projectile>();
            }
        }

        /// <summary>
        /// Returns the first projectile whose object is inactive, or null when all are in flight,
        /// so prefabNum caps how many fireballs can be airborne at once.
        /// </summary>
        private Projectile GetProjectile()
        {
            for (int i=0; i<projectiles.Length; ++i)
            {
                if(!projectiles[i].gameObject.activeSelf)
                {
                    return projectiles[i];
                }
            }
            return null;
        }
        #endregion

        #region Edit
        [BitStrap.Button]
        private void AddTargetBeat()
        {
            if(beatTransform == null)
            {
                return;
            }
            Array.Resize(ref targetBeats, targetBeats.Length + 1);
            targetBeats[targetBeats.Length - 1] = new FireData { targetTransform = beatTransform };
        }
        #endregion
    }
}
