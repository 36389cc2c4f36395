/*
 * Fires the hero's Animator triggers: Show sends the trigger named in animPlay and Reset sends
 * "Reset". The Animator is fetched in Start.
 */
using UnityEngine;

namespace JumpingCube
{
    public class HeroController : MonoBehaviour
    {
        public string animPlay;
        private Animator animator;

        void Start()
        {
            animator = GetComponent<Animator>();
        }

        public void Reset()
        {
            animator.SetTrigger("Reset");
        }

        public void Show()
        {
            animator.SetTrigger(animPlay);
        }
    }
}
