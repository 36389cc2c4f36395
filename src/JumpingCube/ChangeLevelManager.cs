/*
 * Drives the level-select menu. When the selection changes, the background color is tinted right
 * away. After the scroll's delayed-selection event, the level's preview music is played and the
 * audio visualizer data is switched to match. Each frame the preview loops between its start and
 * end seconds, and its volume is shaped by the level's curve.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ChangeLevelManager : MonoBehaviour
    {
        [SerializeField] EasyScroll levelScroll = default;

        [Header("Audio")]
        [SerializeField] AudioSource audioSource = default;
        [SerializeField] AudioVisualizer.AudioDataPlayer audioDataPlayer = default;

        [Header("Color")]
        [SerializeField] ColorOverlay colorOverlay = default;
        [SerializeField] ColorChangeInfo disabledColorInfo = default;

        float musicStartSecond;
        float musicEndSecond;

        AnimationCurve volumeCurve;

        public void UpdateColor(LevelInfo levelInfo)
        {
            colorOverlay.ChangeColor(levelInfo.colorInfo);
        }

        /// <summary>
        /// Color follows every selection change, while music only follows the delayed selection, so
        /// scrolling quickly past levels does not restart the audio for each one.
        /// </summary>
        void Awake()
        {
            levelScroll.OnSelectionChanged += ChangeColor;
            levelScroll.OnDelaySelection += ChangeMusic;
        }

        void ChangeMusic(int index, GameObject selectedObject)
        {
            LevelButton button = selectedObject.GetComponent<LevelButton>();
            PlayMusic(button.levelInfo);
        }

        /// <summary>
        /// Levels that are not available get the shared disabled color instead of their own.
        /// </summary>
        void ChangeColor(int index, GameObject selectedObject)
        {
            LevelButton button = selectedObject.GetComponent<LevelButton>();
            if (button.levelInfo.IsAvailable())
            {
                colorOverlay.ChangeColor(button.levelInfo.colorInfo);
            }
            else
            {
                colorOverlay.ChangeColor(disabledColorInfo);
            }
        }

        /// <summary>
        /// Choosing the level that is already playing does not restart its preview.
        /// </summary>
        void PlayMusic(LevelInfo levelInfo)
        {
            if (audioSource.clip == levelInfo.demoAudioClip)
            {
                return;
            }

            musicStartSecond = levelInfo.demoStartSecond;
            musicEndSecond = levelInfo.demoEndSecond;
            // A non-positive end time means the preview runs to the end of the clip.
            if (musicEndSecond <= 0f)
            {
                musicEndSecond = levelInfo.demoAudioClip.length;
            }
            volumeCurve = levelInfo.volumeCurve;

            audioSource.clip = levelInfo.demoAudioClip;
            audioDataPlayer.ChangeData(levelInfo.demoAudioData);
            // Playback goes through the data player, which is also handed the new clip's data;
            // assigning audioSource.clip alone does not start it.
            audioDataPlayer.Play(musicStartSecond);
        }

        /// <summary>
        /// The loop check runs before the isPlaying check, so a clip that has reached its end and
        /// stopped is restarted from the start second.
        /// </summary>
        void Update()
        {
            if (audioSource.time >= musicEndSecond)
            {
                audioDataPlayer.Play(musicStartSecond);
            }

            if (!audioSource.isPlaying)
            {
                return;
            }

            // The curve is sampled with playback progress from 0 to 1. With start 10, end 40 and a
            // time of 25, it is evaluated at 0.5.
            audioSource.volume = volumeCurve.Evaluate((audioSource.time - musicStartSecond) /
                (musicEndSecond - musicStartSecond));
        }
    }
}
