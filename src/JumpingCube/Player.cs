/*
 * Moves a character by its own velocity each frame instead of using a physics body. It advances
 * along x at a set speed, applies gravity whose sign can flip, and uses 2D raycasts against
 * playerSetting.groundContactFilter to land on surfaces, detect walls and bounds, and pull back
 * moves that pass through colliders. Run starts the motion, while Jump and surfaces on the far
 * side change it; Die, Stop and Reset end or clear it. Landings, take-offs, jumps and failures are
 * announced through events, and InitEffects hooks the optional tail and impact effects into them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BitStrap;

namespace JumpingCube {
    public class Player : MonoBehaviour {

        public event System.Action<float> OnHitGround;
        public event System.Action OnFailed;
        public event System.Action OnJump;
        public event System.Action OnAir;

        public PlayerSetting playerSetting;

        public bool checkCollision = true;

        public bool checkFrontCollision = true;

        private TailEffect tailEffect;

        private HitGroundEffect hitGroundEffect;

        /// <summary>
        /// Set to +1 for normal gravity and -1 when flipped; it scales gravity, jump speed, the
        /// ground ray direction and the ground snap offset.
        /// </summary>
        [SerializeField]
        [ReadOnly]
        private float currentGravityState;

        private Vector3 currentVelocity;

        private bool isRunning;

        /// <summary>
        /// Set to 1 after a jump until the next landing and 0 otherwise; it is compared with
        /// previousJumpState to spot the frame in which a jump began.
        /// </summary>
        private int jumpState;

        private int previousJumpState;

        /// <summary>
        /// Set to 1 after landing while moving downward, -1 after any other landing, and 0 in the
        /// air; the first airborne frame after a non-zero value fires OnAir once.
        /// </summary>
        private int groundState;

        private Vector3[] fallCheckPoint;

        private Vector3 fallCheckDirection;

        /// <summary>
        /// Shared buffer for every raycast; only element 0 is read, and it has to be read before
        /// the next raycast overwrites it.
        /// </summary>
        private RaycastHit2D[] hitResult;

        private Vector3[] frontCheckPoint;

        #region Initiate
        void Awake() {
            currentGravityState = 1;

            // Ground rays start half a unit left and right of the position, so the player stays
            // grounded while either edge is over a surface.
            fallCheckPoint = new Vector3[] {
                new Vector3(0.5f,0),
                new Vector3(-0.5f,0)
            };

            // Wall rays run above and below the position by playerSetting.frontCheck, so
            // playerSetting must be assigned before Awake.
            frontCheckPoint = new Vector3[] {
                new Vector3(0,-1*playerSetting.frontCheck),
                new Vector3(0,1*playerSetting.frontCheck)
            };

            hitResult = new RaycastHit2D[2];
            
            fallCheckDirection = new Vector3(0,-1);
            
            // Starts as grounded, so the first move off the ground fires OnAir.
            groundState = 1;
        }
        #endregion

        #region Get Methods
        public Vector2 GetCurrentVelocity() {
            return new Vector2(currentVelocity.x, currentVelocity.y);
        }

        public float GetCurrentGravityState() {
            return currentGravityState;
        }

        public bool IsRunning() {
            return isRunning;
        }
        #endregion

        #region Public Methods
        public void InitEffects(GameObject tailPrefab, GameObject hitGroundPrefab) {
            if (tailPrefab != null) {
                GameObject tailEffectObj = Instantiate(tailPrefab, transform);
                tailEffectObj.transform.localPosition = Vector3.zero;
                tailEffect = tailEffectObj.GetComponent<TailEffect>();
                OnAir += tailEffect.OnAir;
                OnHitGround += tailEffect.OnHitGround;
            }
            
            if (hitGroundPrefab != null) {
                GameObject hitGroundEffectObj = Instantiate(hitGroundPrefab, transform);
                hitGroundEffectObj.transform.localPosition = Vector3.zero;
                hitGroundEffect = hitGroundEffectObj.GetComponent<HitGroundEffect>();
                OnHitGround += hitGroundEffect.OnHitGround;
            }
        }

        public void Run(AudioSource audioSource = null) {
            if (tailEffect != null) {
                tailEffect.StartEffect();
            }
            // Without an audio source the run starts after one frame; with one, it waits until the
            // source is playing, so the motion starts with the music.
            StartCoroutine(WaitForAudioToRun(audioSource));
        }

        /// <summary>
        /// Starts moving at once, skipping both the wait and the tail effect start.
        /// </summary>
        public void RunWithoutWait() {
            isRunning = true;
            currentVelocity = new Vector3(playerSetting.speed, 0);
        }

        private IEnumerator WaitForAudioToRun(AudioSource audioSource) {
            // Wait until audio begin
            if (audioSource != null) {
                while (!audioSource.isPlaying) {
                    yield return null;
                }
            } else {
                yield return null;
            }

            isRunning = true;
            currentVelocity = new Vector3(playerSetting.speed, 0);
        }

        /// <summary>
        /// 停止遊戲並播放失敗動畫
        /// </summary>
        public void Die() {
            // Stop runs before OnFailed, so the handlers see a player that has already stopped.
            Stop();
            if (OnFailed != null){
                OnFailed();
            }
        }

        /// <summary>
        /// 停止遊戲
        /// </summary>
        public void Stop() {
            // Velocity and gravity are kept here; Reset is what clears them.
            isRunning = false;
            jumpState = 0;
            previousJumpState = 0;
        }

        /// <summary>
        /// 重製回初始狀態
        /// </summary>
        public void Reset() {
            isRunning = false;
            currentVelocity = Vector3.zero;
            currentGravityState = 1;
            jumpState = 0;
            previousJumpState = 0;
            groundState = 1;
            if (tailEffect != null) {
                tailEffect.Reset();
            }
        }

        public void Jump() {
            // jumpState returns to 0 only on landing, Stop or Reset, so each landing allows one
            // jump. The jump speed takes the gravity sign, giving -jumpSpeed when gravity is
            // flipped.
            if (jumpState == 0) {
                jumpState++;
                currentVelocity.y = playerSetting.jumpSpeed * currentGravityState;
                if (OnJump != null)
                    OnJump();
            }
        }
        #endregion

        #region Private Methods
        /// <summary>
        /// 反轉重力方向
        /// </summary>
        private void InverseGravity() {
            currentGravityState *= -1;
        }
        #endregion

        #region Update
        void Update() {
            if (!isRunning) {
                return;
            }
            
            /*---Handle Front/Top/Bottom collision.---*/
            Vector3 oldPosition = transform.position;
            // With a speed of 10 and a 1/60 s frame, x advances by about 0.167 per frame.
            Vector3 newPosition = oldPosition + (currentVelocity * Time.deltaTime);
            newPosition = FixCrossOver(newPosition, oldPosition);
            if (checkCollision) {
                // Check front collion
                if (HasFrontCollision(oldPosition, newPosition)) {
                    Die();
                    return;
                }
                // Check out of bound
                if (oldPosition.y < playerSetting.bottomBound || oldPosition.y > playerSetting.topBound) {
                    Die();
                    return;
                }
            }

            /*---Heading falling check.---*/
            bool willHitGround = false;
            // For each ground ray, a hit within bottomOffset plus 0.001 in the gravity direction
            // means a landing. A hit that close in the opposite direction also counts as a landing
            // but flips gravity, so the player sticks to that surface.
            for (int i = 0; i < 2; i++) {
                Vector3 fallCheckPosition = newPosition + fallCheckPoint[i];
                // Falling direction
                if (Physics2D.Raycast(fallCheckPosition, fallCheckDirection * currentGravityState, playerSetting.groundContactFilter, hitResult, 1000f) > 0 && hitResult[0].distance <= playerSetting.bottomOffset + 0.001f) {
                    willHitGround = true;
                    break;
                }
                // Inverse Falling direction (Anti-gravity case)
                if (Physics2D.Raycast(fallCheckPosition, fallCheckDirection * -1 * currentGravityState, playerSetting.groundContactFilter, hitResult, 1000f) > 0 && hitResult[0].distance <= playerSetting.bottomOffset + 0.001f) {
                    willHitGround = true;
                    InverseGravity();
                    break;
                }
            }

            if (willHitGround) {
                // Do not inverse gravity while floor and character are overlapped. This situation may occur after jump.
                if (jumpState > previousJumpState) {
                    // Do nothing
                } else {
                    // Luanch hit ground events.
                    if (jumpState > 0 || currentVelocity.y != 0) {
                        jumpState = 0;
                        groundState = currentVelocity.y < 0 ? 1 : -1;
                        if (OnHitGround != null) {
                            OnHitGround(currentVelocity.y);
                        }
                    }
                    currentVelocity.y = 0;

                    // Align with ground.
                    newPosition.y = hitResult[0].point.y + playerSetting.bottomOffset * currentGravityState;
                }
            } else {
                // Luanch in air events.
                if (groundState != 0) {
                    groundState = 0;
                    if (OnAir != null){
                        OnAir();
                    }
                }
                // The y speed changes by gravity times the sign per second and is then clamped
                // between playerSetting.negativeMaxYSpeed and maxYSpeed.
                float newYSpeed = currentVelocity.y + playerSetting.gravity * currentGravityState * Time.deltaTime;
                newYSpeed = Mathf.Clamp(newYSpeed, playerSetting.negativeMaxYSpeed, playerSetting.maxYSpeed);
                currentVelocity.y = newYSpeed;
            }

            // Update position.
            transform.position = newPosition;
            // Recorded last, so the next frame can tell whether a jump started in between.
            previousJumpState = jumpState;
        }
        #endregion

        #region Check Collision
        private bool HasFrontCollision(Vector3 oldPosition, Vector3 newPosition) {
            if (!checkFrontCollision) {
                return false;
            }
            for (int i=0; i<frontCheckPoint.Length; i++) {
                Vector3 rayStart = oldPosition + frontCheckPoint[i] + playerSetting.frontOffset;
                Vector3 rayEnd = newPosition + frontCheckPoint[i] + playerSetting.frontOffset;
                Vector3 rayDirection = (rayEnd - rayStart);
                if (Physics2D.Raycast(rayStart, rayDirection, playerSetting.groundContactFilter, hitResult, rayDirection.magnitude) > 0) {
                    RaycastHit2D hit = hitResult[0];
                    // Only a mostly sideways normal counts as a wall: (-1, 0) kills the player,
                    // while a floor's (0, 1) is ignored.
                    if (Mathf.Abs(hit.normal.x) > Mathf.Abs(hit.normal.y)) {
                        Debug.Log("("+i+") Hit: " + hit.transform + " Normal: " + hit.normal + " Start: " + rayStart + " End: " + rayEnd);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// If the straight move from the old to the new position crosses a collider, x is kept and
        /// y is set 0.1 short of the hit on the side the player came from. Moving down onto y 2
        /// gives 2.1, and moving up into y 5 gives 4.9. Mathf.Sign(0) is 1, so a level move puts y
        /// 0.1 below the hit.
        /// </summary>
        private Vector3 FixCrossOver(Vector3 newPosition, Vector3 oldPosition) {
            Vector3 dif = newPosition - oldPosition;
            float length = dif.magnitude;
            if (Physics2D.Raycast(oldPosition, dif, playerSetting.groundContactFilter, hitResult, length) > 0) {
                Vector3 fixPosition = new Vector3(newPosition.x, hitResult[0].point.y - 0.1f * Mathf.Sign(dif.y), newPosition.z);
                Debug.Log("Fix crossover from " + newPosition + " hit:" + hitResult[0].point + " result:" + fixPosition);
                return fixPosition;
            }
            return newPosition;
        }
        #endregion
    }
}
