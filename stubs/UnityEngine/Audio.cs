/*
 * Stand-in for the Unity engine: audio. An AudioClip keeps its interleaved samples; an AudioSource
 * keeps a playhead that moves with unscaled time times the pitch while it plays and stops at the
 * clip's end. GetSpectrumData windows the samples just before the playhead and transforms them
 * with a radix-2 FFT, so a tone peaks in its bin. Nothing is heard: one-shots are only recorded.
 */
namespace UnityEngine
{
    public enum FFTWindow
    {
        Rectangular,
        Triangle,
        Hamming,
        Hanning,
        Blackman,
        BlackmanHarris
    }

    public sealed class AudioClip : Object
    {
        float[] data = Array.Empty<float>();

        AudioClip() { }

        /// <summary>Length in sample frames (one frame holds a value per channel).</summary>
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        /// <summary>Length in seconds.</summary>
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                data = new float[lengthSamples * channels]
            };
        }

        /// <summary>Writes interleaved samples from the sample frame offsetSamples on; what passes the end is dropped.</summary>
        public bool SetData(float[] data, int offsetSamples)
        {
            int start = offsetSamples * channels;
            Array.Copy(data, 0, this.data, start, Math.Min(data.Length, this.data.Length - start));
            return true;
        }

        /// <summary>The data is always in memory.</summary>
        public bool LoadAudioData() => true;

        /// <summary>The value of one channel at a sample frame; zero outside the clip.</summary>
        internal float Sample(int frame, int channel)
        {
            return frame >= 0 && frame < samples ? data[frame * channels + channel] : 0f;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_audioClip;
        [SerializeField] float m_Pitch = 1f;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Mute;

        double position;
        bool playing;
        bool paused;
        bool seeked;
        int startFrame = -1;

        /// <summary>The clips played by PlayOneShot, in order.</summary>
        internal readonly List<AudioClip> oneShots = new List<AudioClip>();

        /// <summary>Another clip stops the source and puts the playhead at its start.</summary>
        public AudioClip clip
        {
            get => m_audioClip;
            set
            {
                if (m_audioClip == value)
                {
                    return;
                }
                m_audioClip = value;
                playing = paused = seeked = false;
                position = 0;
            }
        }

        public float pitch
        {
            get => m_Pitch;
            set => m_Pitch = value;
        }

        public float volume
        {
            get => m_Volume;
            set => m_Volume = Math.Clamp(value, 0f, 1f);
        }

        public bool mute
        {
            get => m_Mute;
            set => m_Mute = value;
        }

        public bool isPlaying => playing;

        /// <summary>The playhead in seconds. Setting it moves the playhead; a later Play starts there.</summary>
        public float time
        {
            get => (float)position;
            set
            {
                position = m_audioClip is null ? 0 : Math.Clamp(value, 0f, m_audioClip.length);
                seeked = true;
            }
        }

        /// <summary>Plays from the time set before, or else from the start; from the end it starts again at 0.</summary>
        public void Play()
        {
            if (m_audioClip is null)
            {
                return;
            }
            if (!seeked || position >= m_audioClip.length)
            {
                position = 0;
            }
            playing = true;
            paused = seeked = false;
            startFrame = Time.frameCount;
        }

        public void Stop()
        {
            playing = paused = seeked = false;
            position = 0;
        }

        public void Pause()
        {
            if (playing)
            {
                playing = false;
                paused = true;
            }
        }

        public void UnPause()
        {
            if (paused)
            {
                paused = false;
                playing = true;
            }
        }

        /// <summary>Plays a clip once beside the main clip: the clip and the playhead stay as they are.</summary>
        public void PlayOneShot(AudioClip clip)
        {
            oneShots.Add(clip);
        }

        /// <summary>Moves the playhead, from the frame after Play on, so it keeps step with Time.time.</summary>
        internal override void EngineUpdate()
        {
            if (!playing || Time.frameCount == startFrame)
            {
                return;
            }
            position = Math.Max(0, position + Time.unscaledDeltaTime * m_Pitch);
            if (position >= m_audioClip.length)
            {
                position = m_audioClip.length;
                playing = false;
            }
        }

        /// <summary>
        /// Fills samples (N values, N a power of two) with the magnitudes of the first N bins of a
        /// 2N-point transform of the channel's 2N samples just before the playhead, windowed. The
        /// magnitudes are divided by the window's sum, so a tone of amplitude A in a bin gives A / 2.
        /// </summary>
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window)
        {
            int n = samples.Length;
            Array.Clear(samples);
            if (!playing)
            {
                return;
            }
            int size = 2 * n;
            var real = new double[size];
            var imaginary = new double[size];
            int end = (int)(position * m_audioClip.frequency);
            double sum = 0;
            for (int i = 0; i < size; i++)
            {
                double weight = Weight(window, i, size);
                real[i] = m_audioClip.Sample(end - size + i, channel) * weight;
                sum += weight;
            }
            FastFourierTransform(real, imaginary);
            for (int k = 0; k < n; k++)
            {
                samples[k] = (float)(Math.Sqrt(real[k] * real[k] + imaginary[k] * imaginary[k]) / sum);
            }
        }

        static double Weight(FFTWindow window, int i, int size)
        {
            double x = 2 * Math.PI * i / (size - 1);
            switch (window)
            {
                case FFTWindow.Triangle:
                    return 1 - Math.Abs((i - (size - 1) / 2.0) / (size / 2.0));
                case FFTWindow.Hamming:
                    return 0.54 - 0.46 * Math.Cos(x);
                case FFTWindow.Hanning:
                    return 0.5 - 0.5 * Math.Cos(x);
                case FFTWindow.Blackman:
                    return 0.42 - 0.5 * Math.Cos(x) + 0.08 * Math.Cos(2 * x);
                case FFTWindow.BlackmanHarris:
                    return 0.35875 - 0.48829 * Math.Cos(x) + 0.14128 * Math.Cos(2 * x) - 0.01168 * Math.Cos(3 * x);
                default:
                    return 1;
            }
        }

        /// <summary>In-place iterative radix-2 FFT; the length is a power of two.</summary>
        static void FastFourierTransform(double[] real, double[] imaginary)
        {
            int size = real.Length;
            for (int i = 1, j = 0; i < size; i++)
            {
                int bit = size >> 1;
                for (; (j & bit) != 0; bit >>= 1)
                {
                    j ^= bit;
                }
                j |= bit;
                if (i < j)
                {
                    (real[i], real[j]) = (real[j], real[i]);
                    (imaginary[i], imaginary[j]) = (imaginary[j], imaginary[i]);
                }
            }
            for (int length = 2; length <= size; length <<= 1)
            {
                double angle = -2 * Math.PI / length;
                for (int start = 0; start < size; start += length)
                {
                    for (int k = 0; k < length / 2; k++)
                    {
                        double wr = Math.Cos(angle * k), wi = Math.Sin(angle * k);
                        int a = start + k, b = a + length / 2;
                        double tr = real[b] * wr - imaginary[b] * wi;
                        double ti = real[b] * wi + imaginary[b] * wr;
                        real[b] = real[a] - tr;
                        imaginary[b] = imaginary[a] - ti;
                        real[a] += tr;
                        imaginary[a] += ti;
                    }
                }
            }
        }
    }
}
