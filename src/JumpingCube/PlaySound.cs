/*
 * When the object is clicked or tapped, plays one of three UI sounds through
 * SoundManager.Instance, chosen per object in the inspector.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace JumpingCube
{
    public class PlaySound : MonoBehaviour, IPointerClickHandler
    {
        private enum SoundType
        {
            Click,
            ShineLong,
            ShineShort
        }

        [SerializeField]
        private SoundType sound;

        public void OnPointerClick(PointerEventData eventData)
        {
            switch (sound)
            {
                case SoundType.ShineLong:
                    SoundManager.Instance.PlayShineLong();
                    break;

                case SoundType.ShineShort:
                    SoundManager.Instance.PlayShineShort();
                    break;

                // Click and any value not listed fall through to the click sound.
                case SoundType.Click:
                default:
                    SoundManager.Instance.PlayClick();
                    break;
            }
        }
    }
}
