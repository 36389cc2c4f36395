/*
 * Fires OnEnter once a delay has passed after the game starts, then disables itself. The delay is
 * computed from a trigger position's x and the player's speed. The position is fixed in Start from
 * the chosen Method. Start also subscribes to GameManager's OnGameStart, so every game start
 * begins a new countdown. Reset re-enables the component and cancels pending countdowns, and the
 * editor gizmo draws the same position.
 */
using UnityEngine;

namespace JumpingCube
{
    public class TriggerByPlayerPosition : MonoBehaviour
    {
        public enum Method
        {
            UseSelfPosition,
            UseTargetPosition,
            UseTargetTransform,
        }

        public UnityEngine.Events.UnityEvent OnEnter;
        public Method method;
        public Transform targetTransform;
        public Vector3 targetPosition;

        private Transform target;
        private Vector3 pos;

        /// <summary>
        /// Inspector button that stores this object's current world position as the fixed trigger
        /// point.
        /// </summary>
        [BitStrap.Button]
        void CopyPosition()
        {
            method = Method.UseTargetPosition;
            targetPosition = this.transform.position;
        }

        // Start is called before the first frame update
        void Start()
        {
            var gm = GameManager.GetGM();
            target = gm.GetPlayer().transform;

            // The position is resolved only once, so moving targetTransform after Start has no
            // effect. A missing targetTransform falls back to this object's position.
            switch (method)
            {
                case Method.UseTargetTransform:
                    if (targetTransform != null)
                    {
                        pos = targetTransform.position;
                    }
                    else
                    {
                        pos = transform.position;
                    }
                    break;

                case Method.UseTargetPosition:
                    pos = targetPosition;
                    break;

                case Method.UseSelfPosition:
                default:
                    pos = transform.position;
                    break;
            }

            gm.OnGameStart += StartCountDown;
        }

        void StartCountDown()
        {
            StartCoroutine(CountDown());
        }

        System.Collections.IEnumerator CountDown()
        {
            var speed = GameManager.GetGM().GetPlayerSetting().speed;
            // The delay is pos.x divided by the player speed; for example pos.x 12 at speed 4
            // waits 3 seconds.
            var time = pos.x / speed;
            yield return new WaitForSeconds(time);

            if (OnEnter != null)
            {
                OnEnter.Invoke();
            }

            enabled = false;
        }

        public void Reset()
        {
            enabled = true;
            StopAllCoroutines();
        }

        private void OnDrawGizmosSelected()
        {
            Vector3 vec;
            switch (method)
            {
                case Method.UseTargetTransform:
                    if (targetTransform != null)
                    {
                        vec = targetTransform.position;
                    }
                    else
                    {
                        vec = transform.position;
                    }
                    break;

                case Method.UseTargetPosition:
                    vec = targetPosition;
                    break;

                case Method.UseSelfPosition:
                default:
                    vec = transform.position;
                    break;
            }
            // Wire sphere of radius 0.5 at the point the countdown would use.
            Gizmos.DrawWireSphere(vec, 0.5f);
        }
    }
}
