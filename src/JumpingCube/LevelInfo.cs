/*
 * Asset describing one level: its name, crystal total and unlock cost, menu sprites, a demo clip
 * with its audio data, volume curve and play window, colour info and music credits. Availability
 * and the new flag aren't stored here. Both are looked up in PlayerData by levelName, so that name
 * is the key linking the asset to saved progress.
 */
using AudioVisualizer;
using UnityEngine;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "LevelInfo", menuName = "JumpingCube/LevelInfo")]
    public class LevelInfo : ScriptableObject
    {
        [Header("Info")]
        public string levelName;
        public int totalCrystalNum;
        public int unlockRequire;

        [Header("Sprite")]
        public Sprite levelSprite;
        public Sprite levelSpriteLocked;

        [Header("Audio")]
        public AudioClip demoAudioClip;
        public AudioData demoAudioData;
        public AnimationCurve volumeCurve;
        public float demoStartSecond;
        public float demoEndSecond = 10;

        [Header("Color")]
        public ColorChangeInfo colorInfo;

        [Header("MusicAuthor")]
        [TextArea]
        public string musicAuthorInfo;

        public bool IsAvailable()
        {
            return PlayerData.IsLevelAvailable(levelName);
        }

        public bool IsNew()
        {
            return PlayerData.IsNewLevel(levelName);
        }
    }
}
