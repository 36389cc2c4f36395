/*
 * Drives the dragon's Animator through triggers. Show fires the next name from showNames in order,
 * Fire sends the attack trigger, and Reset sends a "Reset" trigger and rewinds the sequence so
 * Show starts again from the first name.
 */
using UnityEngine;


namespace JumpingCube
{
    public class DragonController : MonoBehaviour
    {
        [SerializeField]
        private string[] showNames;
        private int showIndex = 0;
        private Animator animator;
        [SerializeField]
        private string attackTriggerName = "Attack";
        [SerializeField]
        private string hurtTriggerName = "Hurt";

        void Awake()
        {
            animator = GetComponent<Animator>();
        }

        public void Show()
        {
            if(showNames == null)
            {
                return;
            }
            // Once every name has been used, further calls only log a warning and change nothing
            // until Reset sets showIndex back to 0.
            if (showIndex < showNames.Length)
            {
                animator.SetTrigger(showNames[showIndex]);
                showIndex++;
            }
            else
            {
                Debug.LogWarning("Index out of range: " + showIndex);
            }
        }

        public void Fire()
        {
            animator.SetTrigger(attackTriggerName);
        }

        public void Reset()
        {
            animator.SetTrigger("Reset");
            showIndex = 0;
        }
    }
}
