/*
 * Analyses a playing AudioSource live. Each frame it reads 512 spectrum samples, folds them into
 * eight bands, and keeps a slowly falling copy of each band. Both are then divided by the highest
 * value seen so far, so readers get values between 0 and 1.
 */
using BitStrap;
using UnityEngine;

namespace AudioVisualizer
{
    public class AudioSpectrum : FreqBandProvider 
    {
        [SerializeField] private AudioSource audioSource;

        [SerializeField] private FFTWindow sampleType;

        float[] audioSamples = new float[512];

        public float[] freqBand8 = new float[8];
        public float[] freqBandHighest8 = new float[8];
        float[] freqBandBuffer8 = new float[8];
        float[] bufferDecrease = new float[8];

        [Button]
        public void StartSampling()
        {
            audioSource.Play();
        }

        public override bool IsPlaying()
        {
            return audioSource != null && audioSource.isPlaying;
        }

        void Update()
        {
            if (!audioSource.isPlaying)
            {
                return;
            }

            audioSource.GetSpectrumData(audioSamples, 0, sampleType);
            MakeFreqBand8();
            MakeBandBuffer();
            MakeAudioBands();
        }

        void MakeFreqBand8()
        {
            int count = 0;

            for (int i = 0; i < 8; ++i)
            {
                float average = 0;
                // Band widths double: bands 0 to 6 take 2, 4, 8 and up to 128 samples, and band 7
                // takes 256 plus 2. The eight bands therefore use exactly the 512 samples.
                int sampleCount = (int)Mathf.Pow(2, i) * 2;

                if (i == 7)
                {
                    sampleCount += 2;
                }

                for (int j = 0; j < sampleCount; ++j)
                {
                    // Each sample is weighted by its position plus one, and the sum is divided by
                    // count, the total number of samples consumed so far; band 1 sums samples 2 to
                    // 5 with weights 3 to 6 and divides by 6.
                    average += audioSamples[count] * (count + 1);
                    count++;
                }

                average /= count;

                freqBand8[i] = average * 10;
            }
        }

        void MakeBandBuffer()
        {
            for (int i = 0; i < 8; ++i)
            {
                if (freqBand8[i] > freqBandBuffer8[i])
                {
                    freqBandBuffer8[i] = freqBand8[i];
                    // A new peak restarts the fall at .005, and each later frame multiplies that
                    // step by 1.2.
                    bufferDecrease[i] = .005f;
                }
                else
                {
                    freqBandBuffer8[i] = Mathf.Clamp(freqBandBuffer8[i] - bufferDecrease[i], 0, freqBandBuffer8[i]);
                    bufferDecrease[i] *= 1.2f;
                }
            }
        }

        void MakeAudioBands()
        {
            for (int i = 0; i < 8; ++i)
            {
                // The peak only ever rises and is never reset while the component lives.
                if (freqBand8[i] > freqBandHighest8[i])
                {
                    freqBandHighest8[i] = freqBand8[i];
                }

                // A band that has never been above zero stays at 0, which avoids dividing by zero.
                if (freqBandHighest8[i] == 0f)
                {
                    audioBand8[i] = 0f;
                    audioBandBuffer8[i] = 0f;
                }
                else
                {
                    audioBand8[i] = freqBand8[i] / freqBandHighest8[i];
                    audioBandBuffer8[i] = freqBandBuffer8[i] / freqBandHighest8[i];
                }
            }
        }
    }
}
