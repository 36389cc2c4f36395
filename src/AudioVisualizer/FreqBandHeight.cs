/*
 * Sets a sprite's drawn height from one band of a FreqBandProvider by mapping the band's value
 * onto the range minHeight to maxHeight. For example, minHeight 1, maxHeight 3 and a value of 0.5
 * give a height of 2.
 */
using BitStrap;
using UnityEngine;

namespace AudioVisualizer
{
    [RequireComponent(typeof(SpriteRenderer))]
    public class FreqBandHeight : MonoBehaviour 
    {
        public FreqBandProvider freqBandProvider;
        [Range(0, 7)] public int band = 0;
        public float minHeight = 1f;
        public float maxHeight = 1f;
        public bool useBuffer = false;

        private SpriteRenderer spriteRenderer;

        /// <summary>
        /// Editor button that records the sprite's current height as a limit. It calls GetComponent
        /// because Awake may not have run in edit mode.
        /// </summary>
        [Button]
        void SetCurrentSizeToMinHeight()
        {
            minHeight = GetComponent<SpriteRenderer>().size.y;
        }

        [Button]
        void SetCurrentSizeToMaxHeight()
        {
            maxHeight = GetComponent<SpriteRenderer>().size.y;
        }

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
        }

        void Update()
        {
            // With no provider, or nothing playing, the last height is kept.
            if (freqBandProvider == null || !freqBandProvider.IsPlaying())
            {
                return;
            }

            float height;
            if (useBuffer)
            {
                height = minHeight + (maxHeight - minHeight) * freqBandProvider.audioBandBuffer8[band];
            }
            else
            {
                height = minHeight + (maxHeight - minHeight) * freqBandProvider.audioBand8[band];
            }

            spriteRenderer.size = new Vector2(spriteRenderer.size.x, height);
        }
    }
}
