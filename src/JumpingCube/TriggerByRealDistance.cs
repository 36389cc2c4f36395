/*
 * Fires OnEnterDistance once when the player's x comes within distance of this object's x, then
 * stays disabled until Reset.
 */
using UnityEngine;

namespace JumpingCube
{
    public class TriggerByRealDistance : MonoBehaviour
    {
        public float distance;
        public UnityEngine.Events.UnityEvent OnEnterDistance;

        Transform target;

        // Use this for initialization
        void Start()
        {
            var gm = GameObject.FindGameObjectWithTag(GameManager.GameManagerTag).GetComponent<GameManager>();
            target = gm.GetPlayer().transform;
        }

        /// <summary>
        /// Unity also calls a method named Reset in the editor when the component is added or
        /// reset.
        /// </summary>
        public void Reset()
        {
            enabled = true;
        }

        // Update is called once per frame
        void Update()
        {
            if (target == null)
            {
                return;
            }

            // The x gap is signed, so a player already past the object also fires. Example:
            // distance 5, object at 20 and player at 15.5 give 4.5, which fires.
            float delta = transform.position.x - target.position.x;
            if (delta <= distance)
            {
                if (OnEnterDistance != null)
                {
                    OnEnterDistance.Invoke();
                }
                enabled = false;
            }
        }

        private void OnDrawGizmosSelected()
        {
            Gizmos.DrawWireSphere(transform.position, distance);
        }
    }
}
