/*
 * Fires OnEnterDistance once when the horizontal on-screen gap between this object and the player,
 * measured through Camera.main, is distance pixels or less. With onlyCheckWhenVisible set, the
 * check runs only from OnWillRenderObject, that is while this object's Renderer is being drawn.
 * Otherwise it runs every Update.
 */
using UnityEngine;

namespace JumpingCube
{
    public class TriggerByScreenDistance : MonoBehaviour
    {
        public float distance;
        public UnityEngine.Events.UnityEvent OnEnterDistance;
        public bool onlyCheckWhenVisible = true;

        Renderer theRenderer;
        Transform target;
        public void Reset()
        {
            enabled = true;
        }

        // Use this for initialization
        void Start()
        {
            var gm = GameObject.FindGameObjectWithTag(GameManager.GameManagerTag).GetComponent<GameManager>();
            target = gm.GetPlayer().transform;

            theRenderer = GetComponent<Renderer>();

            // Enabling here arms the trigger.
            Reset();
        }

        // Update is called once per frame
        void Update()
        {
            if (onlyCheckWhenVisible)
            {
                return;
            }

            if (target == null)
            {
                return;
            }
            float screenDist = GetScreenDistance();
            if (screenDist <= distance)
            {
                // Disabling before invoking means a listener that calls Reset re-arms the trigger
                // instead of being overridden.
                enabled = false;
                if (OnEnterDistance != null)
                {
                    OnEnterDistance.Invoke();
                }
            }
        }

        private void OnWillRenderObject()
        {
            if (!onlyCheckWhenVisible)
            {
                return;
            }

            if (target == null)
            {
                return;
            }

            // Without a Renderer on this object, the visible mode never fires.
            if (theRenderer == null)
            {
                return;
            }

            if (GetScreenDistance() <= distance)
            {
                enabled = false;
                if (OnEnterDistance != null)
                {
                    OnEnterDistance.Invoke();
                }
            }
        }

        private float GetScreenDistance()
        {
            Vector3 a = Camera.main.WorldToScreenPoint(transform.position);
            Vector3 b = Camera.main.WorldToScreenPoint(target.position);
            // Only x is compared; for example the object at screen x 900 and the player at 300
            // give 600.
            return Mathf.Abs(a.x - b.x);
        }
    }
}
