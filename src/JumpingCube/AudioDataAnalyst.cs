/*
 * Turns analysed audio band data into level layout. Each Config picks a time window, one band and
 * a threshold. GenerateCube walks the AudioData frames, converts each frame's time to an x
 * position through the player's speed, and instantiates the prefab under parentTransform wherever
 * the band reaches the threshold, keeping spawns at least minDistance apart. OnDrawGizmos uses the
 * same time-to-x mapping to draw every frame's band value as a vertical line, so thresholds can be
 * tuned visually before generating. Both methods index audioData.times and audioData.bands with
 * the same frame number.
 */
using AudioVisualizer;
using System;
using UnityEngine;

namespace JumpingCube
{
    public class AudioDataAnalyst : MonoBehaviour
    {
        public PlayerSetting playerSetting;
        public AudioData audioData;
        [Serializable]
        public class Config
        {
            public float startTime = 0;
            public float endTime = 0;

            [Range(0, 7)]
            public int band = 0;
            [Range(0, 1)]
            public float bandThreshold = 0.5f;

            [Range(1, 10)]
            public float minDistance = 5;

            /// <summary>
            /// Each entry is an inclusive frame-index range from x to y; for example (120, 140)
            /// skips frames 120 through 140 during generation.
            /// </summary>
            public Vector2[] framesToIgnore;

            public bool drawDebug;
            public Color thresholdColor = Color.white;
            public Color bandValueColor = Color.white;

            /// <summary>
            /// Both ends are inclusive, so with the default 0 and 0 only a frame at exactly time 0
            /// passes.
            /// </summary>
            public bool ShouldRunByTime(float time)
            {
                return startTime <= time && time <= endTime;
            }
        }
        public Config[] configs;

        public bool drawDebug;
        [Range(1, 20)]
        public float gizmosSize = 1;


        [Header("Generate")]
        [SerializeField]
        private GameObject prefabToGenerate;
        [SerializeField]
        private Transform parentTransform;
        [SerializeField]
        private bool clearOld = false;
        [SerializeField]
        private int configIndexToGenerate = 0;

        [BitStrap.Button]
        public void GenerateCube()
        {
            // Returns without generating when there are no configs or the chosen index is past the
            // end of the array.
            if(configs == null ||  configIndexToGenerate >= configs.Length)
            {
                return;
            }
            if(clearOld)
            {
                // Walks the children from the last index down because DestroyImmediate removes
                // each child at once, which would shift the indices under a forward loop.
                for(int i = parentTransform.childCount-1; i>=0; --i)
                {
                    DestroyImmediate(parentTransform.GetChild(i).gameObject);
                }
            }

            var config = configs[configIndexToGenerate];
            // Starting at float.MinValue keeps lastX + minDistance at float.MinValue, so the first
            // qualifying frame always spawns.
            float lastX = float.MinValue;

            for (int f=0; f<audioData.frames; f++)
            {
                if (!config.ShouldRunByTime(audioData.times[f]))
                {
                    continue;
                }

                if(config.framesToIgnore != null)
                {
                    bool ignored = false;
                    for(int i=0; i < config.framesToIgnore.Length; i++)
                    {
                        if(config.framesToIgnore[i].x <= f && f <= config.framesToIgnore[i].y)
                        {
                            ignored = true;
                            break;
                        }
                    }
                    if(ignored)
                    {
                        continue;
                    }
                }

                // x is where the player stands at this frame's time; speed 10 and time 2.5 s give
                // x = 25.
                float x = playerSetting.speed * audioData.times[f];
                var bandValue = audioData.bands[config.band][f];

                // Spawns only when the band is loud enough and the spot lies at least minDistance
                // past the previous cube. With minDistance 5 and a cube at x 2, a candidate at x 6
                // is skipped and one at x 8 spawns and becomes the new lastX.
                if (bandValue >= config.bandThreshold && x >= lastX + config.minDistance)
                {
                    lastX = x;
                    var go = Instantiate(prefabToGenerate, new Vector3(x, parentTransform.position.y, parentTransform.position.z), Quaternion.identity, parentTransform);
                    // The name records the source frame index and its time, so each cube can be
                    // traced back to the audio.
                    go.name = "" + f + ":" + audioData.times[f];
                }
            }
        }

        /// <summary>
        /// For every frame and every config with drawDebug set, this draws a line from the axis up
        /// to bandValue × gizmosSize at the frame's x. Lines at or above the threshold use
        /// thresholdColor, the others bandValueColor. Only the time window is applied here, not
        /// minDistance or framesToIgnore.
        /// </summary>
        void OnDrawGizmos()
        {
            if(!drawDebug)
            {
                return;
            }

            if(configs == null || configs.Length == 0)
            {
                return;
            }

            for (int frame = 0; frame < audioData.frames; ++frame)
            {
                for (int j=0; j<configs.Length; ++j)
                {
                    Config config = configs[j];
                    if(!config.drawDebug)
                    {
                        continue;
                    }
                    if(!config.ShouldRunByTime(audioData.times[frame]))
                    {
                        continue;
                    }

                    float x = playerSetting.speed * audioData.times[frame];
                    var bandValue = audioData.bands[config.band][frame];
                    if (bandValue >= config.bandThreshold)
                    {
                        Gizmos.color = config.thresholdColor;
                    }
                    else
                    {
                        Gizmos.color = config.bandValueColor;
                    }
                    Gizmos.DrawLine(new Vector3(x, 0, 0), new Vector3(x, bandValue * gizmosSize, 0));
                }
            }
        }
    }
}
