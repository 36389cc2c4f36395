/*
 * Base class for band sources; subclasses fill both eight-slot arrays, one value per band.
 */
using UnityEngine;

namespace AudioVisualizer
{
    public abstract class FreqBandProvider : MonoBehaviour
    {
        public float[] audioBand8;
        public float[] audioBandBuffer8;

        protected void Awake()
        {
            audioBand8 = new float[8];
            audioBandBuffer8 = new float[8];
        }

        public abstract bool IsPlaying();
    }
}
