/*
 * Stores one song's analysed band data as an asset: per-frame timestamps, eight normalised band
 * arrays, eight raw frequency arrays, and a per-band peak. Unity does not serialize the jagged
 * bands and freqs arrays, so the sixteen flat arrays are what gets saved, and CreateBands rebuilds
 * the two views over them on every load.
 */
using BitStrap;
using UnityEngine;

namespace AudioVisualizer
{
    [CreateAssetMenu(fileName = "AudioData", menuName = "AudioVisualizer/AudioData")]
    public class AudioData : ScriptableObject 
    {
        [ReadOnly] public float totalSeconds = 0f;
        [ReadOnly] public int frames = 0;
        [HideInInspector] public float[] times;
        [HideInInspector] public float[] band0;
        [HideInInspector] public float[] band1;
        [HideInInspector] public float[] band2;
        [HideInInspector] public float[] band3;
        [HideInInspector] public float[] band4;
        [HideInInspector] public float[] band5;
        [HideInInspector] public float[] band6;
        [HideInInspector] public float[] band7;
        public float[][] bands;
        [HideInInspector] public float[] freq0;
        [HideInInspector] public float[] freq1;
        [HideInInspector] public float[] freq2;
        [HideInInspector] public float[] freq3;
        [HideInInspector] public float[] freq4;
        [HideInInspector] public float[] freq5;
        [HideInInspector] public float[] freq6;
        [HideInInspector] public float[] freq7;
        public float[][] freqs;
        [ReadOnly] public float[] highest;

        /// <summary>
        /// Allocates all sixteen per-band arrays with count slots each and discards their earlier
        /// contents. bands and freqs still point at the old arrays until CreateBands runs again.
        /// </summary>
        public void SetBandSize(int count)
        {
            band0 = new float[count];
            band1 = new float[count];
            band2 = new float[count];
            band3 = new float[count];
            band4 = new float[count];
            band5 = new float[count];
            band6 = new float[count];
            band7 = new float[count];

            freq0 = new float[count];
            freq1 = new float[count];
            freq2 = new float[count];
            freq3 = new float[count];
            freq4 = new float[count];
            freq5 = new float[count];
            freq6 = new float[count];
            freq7 = new float[count];
        }

        void OnEnable()
        {
            CreateBands();
        }

        /// <summary>
        /// Both views hold references to the same arrays, so writing bands[2][10] changes
        /// band2[10]. The rebuild is skipped while band0 is null or empty, which leaves bands and
        /// freqs null.
        /// </summary>
        public void CreateBands()
        {
            if (band0 != null && band0.Length > 0)
            {
                Debug.Log("Create bands");
                bands = new float[][] { band0, band1, band2, band3, band4, band5, band6, band7 };
                freqs = new float[][] { freq0, freq1, freq2, freq3, freq4, freq5, freq6, freq7 };
            }
        }
    }
}
