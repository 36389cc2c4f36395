/*
 * Plays the game's interface sounds through one AudioSource, exposed as a static instance.
 */
using UnityEngine;

namespace JumpingCube
{
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager _Instance;

        public static SoundManager Instance
        {
            get
            {
                return _Instance;
            }
        }

        [SerializeField]
        private AudioClip clickSound;

        [SerializeField]
        private AudioClip shineLongSound;

        [SerializeField]
        private AudioClip shineShortSound;

        [SerializeField]
        private AudioSource audioSource;

        private void Awake()
        {
            // Set on Awake, so Instance is null before that, and the last SoundManager to wake
            // replaces any earlier one.
            _Instance = this;
        }

        [BitStrap.Button]
        public void PlayClick()
        {
            // PlayOneShot lets clips overlap on the same source without stopping each other.
            audioSource.PlayOneShot(clickSound);
        }

        [BitStrap.Button]
        public void PlayShineLong()
        {
            audioSource.PlayOneShot(shineLongSound);
        }

        [BitStrap.Button]
        public void PlayShineShort()
        {
            audioSource.PlayOneShot(shineShortSound);
        }
    }
}
