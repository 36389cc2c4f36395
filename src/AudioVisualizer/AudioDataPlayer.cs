/*
 * Replays an AudioData asset alongside an AudioSource and publishes the recorded values through
 * the FreqBandProvider arrays. Play starts a clock on Time.time. Each Update moves frameIndex
 * forward to the first frame whose timestamp is not behind the elapsed time, copies that frame's
 * bands into audioBand8, and rebuilds the decaying buffer from the raw frequencies. Playback stops
 * by itself after the last frame.
 */
using BitStrap;
using UnityEngine;

namespace AudioVisualizer
{
    public class AudioDataPlayer : FreqBandProvider
    {
        [SerializeField] private AudioSource source;
        [SerializeField] private AudioData audioData;

        private bool isPlaying = false;
        private float startTime = 0f;
        [SerializeField] private int frameIndex = 0;

        [SerializeField] private float bufferDecreaseStart = .005f;
        [SerializeField] private float bufferDecraseSpeed = 1.2f;

        float[] freqBand8 = new float[8];
        float[] freqBandBuffer8 = new float[8];
        float[] bufferDecrease = new float[8];

        void Start()
        {
            source.clip.LoadAudioData();
        }

        /// <summary>
        /// The index is clamped into the new data's frame range and is not rewound.
        /// </summary>
        public void ChangeData(AudioData data)
        {
            audioData = data;
            if (frameIndex >= data.frames)
            {
                frameIndex = data.frames - 1;
            }
        }

        [Button]
        public void Play()
        {
            source.Play();
            isPlaying = true;
            startTime = Time.time;
            frameIndex = 0;
        }

        public void Play(float startSecond)
        {
            source.time = startSecond;
            source.pitch = Time.timeScale;
            source.Play();
            isPlaying = true;
            // Backdating startTime makes the elapsed time in Update begin at startSecond. The scan
            // then finds the first frame at or after startSecond, clamped to the last frame; for
            // example, times 0, 0.1 and 0.2 with startSecond 0.15 give frameIndex 2.
            startTime = Time.time - startSecond;
            frameIndex = 0;
            while (audioData.times[frameIndex] < startSecond)
            {
                frameIndex++;
                if (frameIndex >= audioData.times.Length)
                {
                    frameIndex = audioData.times.Length - 1;
                    break;
                }
            }
        }

        public void Stop()
        {
            source.Stop();
            isPlaying = false;
        }

        /// <summary>
        /// While paused, startTime holds the elapsed time, so Resume continues from the paused frame.
        /// </summary>
        public void Pause()
        {
            source.Pause();
            isPlaying = false;
            startTime = Time.time - startTime;
        }

        public void Resume()
        {
            source.UnPause();
            isPlaying = true;
            startTime = Time.time - startTime;
        }

        public override bool IsPlaying()
        {
            return isPlaying;
        }

        void Update()
        {
            if (!isPlaying)
            {
                return;
            }

            float time = Time.time - startTime;

            // Several recorded frames can be skipped in one call when a game frame is longer than
            // the recorded step.
            while (time > audioData.times[frameIndex])
            {
                frameIndex++;
                if (frameIndex >= audioData.frames)
                {
                    isPlaying = false;
                    return;
                }
            }

            for (int i = 0; i < 8; ++i)
            {
                audioBand8[i] = audioData.bands[i][frameIndex];
                freqBand8[i] = audioData.freqs[i][frameIndex];

                if (freqBand8[i] > freqBandBuffer8[i])
                {
                    freqBandBuffer8[i] = freqBand8[i];
                    bufferDecrease[i] = bufferDecreaseStart;
                }
                else
                {
                    // The buffer drops by bufferDecrease, which grows by bufferDecraseSpeed every
                    // frame, so with the defaults the drops are .005, .006, .0072 and so on. The
                    // clamp keeps the buffer from going below zero.
                    freqBandBuffer8[i] = Mathf.Clamp(freqBandBuffer8[i] - bufferDecrease[i], 0, freqBandBuffer8[i]);
                    bufferDecrease[i] *= bufferDecraseSpeed;
                }

                // A zero recorded peak yields 0 instead of dividing by zero.
                if (audioData.highest[i] == 0f)
                {
                    audioBandBuffer8[i] = 0f;
                }
                else
                {
                    audioBandBuffer8[i] = freqBandBuffer8[i] / audioData.highest[i];
                }
            }
        }
    }
}
