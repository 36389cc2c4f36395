/*
 * Scales an object on each axis from one band of a FreqBandProvider, and each axis moves between
 * its own min and max. useBuffer chooses the slowly falling values over the instant ones.
 */
using UnityEngine;

namespace AudioVisualizer
{
    public class FreqBandScale : MonoBehaviour
    {
        public FreqBandProvider freqBandProvider;
        [Range(0, 7)] public int band = 0;
        public bool useBuffer = false;

        /// <summary>
        /// Min may be set above max, which makes that axis shrink as the band rises.
        /// </summary>
        [Range(.1f, 10f)]
        public float xMinScale = 1f;
        [Range(.1f, 10f)]
        public float xMaxScale = 1f;
        [Range(.1f, 10f)]
        public float yMinScale = 1f;
        [Range(.1f, 10f)]
        public float yMaxScale = 1f;
        [Range(.1f, 10f)]
        public float zMinScale = 1f;
        [Range(.1f, 10f)]
        public float zMaxScale = 1f;

        void Update()
        {
            // With no provider, or nothing playing, the last scale stays in place.
            if (freqBandProvider == null || !freqBandProvider.IsPlaying())
            {
                return;
            }

            float x, y, z;
            if (useBuffer)
            {
                // For example, xMinScale 1, xMaxScale 2 and a band value of 0.25 give x = 1.25.
                x = xMinScale + (xMaxScale - xMinScale) * freqBandProvider.audioBandBuffer8[band];
                y = yMinScale + (yMaxScale - yMinScale) * freqBandProvider.audioBandBuffer8[band];
                z = zMinScale + (zMaxScale - zMinScale) * freqBandProvider.audioBandBuffer8[band];
            }
            else
            {
                x = xMinScale + (xMaxScale - xMinScale) * freqBandProvider.audioBand8[band];
                y = yMinScale + (yMaxScale - yMinScale) * freqBandProvider.audioBand8[band];
                z = zMinScale + (zMaxScale - zMinScale) * freqBandProvider.audioBand8[band];
            }

            transform.localScale = new Vector3(x, y, z);
        }
    }
}
