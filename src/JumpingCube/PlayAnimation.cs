/*
 * Fires Animator triggers from code or inspector buttons: Trigger sends triggerName and Reset
 * sends "Reset". RequireComponent keeps an Animator on the object.
 */
using UnityEngine;

namespace JumpingCube
{
    [RequireComponent(typeof(Animator))]
    public class PlayAnimation : MonoBehaviour
    {
        private Animator animator;
        [SerializeField]
        private string triggerName = "Play";

        private void Awake()
        {
            animator = GetComponent<Animator>();
        }

        [BitStrap.Button]
        public void Trigger()
        {
            // The null check makes the buttons do nothing, rather than throw, when Awake hasn't
            // run yet, as in edit mode.
            if(animator == null)
            {
                return;
            }

            animator.SetTrigger(triggerName);
        }

        [BitStrap.Button]
        public void Reset()
        {
            if (animator == null)
            {
                return;
            }

            animator.SetTrigger("Reset");
        }

    }
}
