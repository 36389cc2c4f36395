/*
 * Runs one level scene. Awake registers the static instance, takes the Player from AppManager,
 * places it at playerStart and hooks its failure event. Start fades the overlay in. Play then
 * resets the scene, applies timeScale, raises OnGameStart and starts the player and the audio data
 * player from startSecond. Reaching the goal leads to OnPlayerFinished and failing to OnPlayerDie;
 * both record crystalCollected with AppManager, then fade the overlay and music out before loading
 * the menu scene.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

namespace JumpingCube
{
    public class GameManager : MonoBehaviour, IPlayerReference
    {
        public const string GameManagerTag = "GameManager";
        #region GameManager
        /// <summary>
        /// The first instance to run Awake becomes gm. OnDestroy clears it only when the destroyed
        /// object is that same instance, so destroying a second manager leaves the registered one
        /// in place.
        /// </summary>
        private static GameManager gm;
        #endregion

        public AppManager appManager;
        public ResetCenter resetCenter;
        public LevelInfo levelInfo;
        public AudioVisualizer.AudioDataPlayer audioBandPlayer;

        [Range(0.1f, 2)]
        public float timeScale = 1;
        public Camera gameCamera;
        public float startSecond;
        public Transform playerStart;

        [SerializeField]
        private CanvasGroup overlay;
        [SerializeField]
        [Range(0.5f, 3)]
        private float fadeTime = 1;

        [SerializeField]
        private GameObject clickToStart;
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        [Range(0,5)]
        private float musicFadeInTime;

        private Player player;
        private int crystalCollected;

        public static GameManager GetGM()
        {
            return gm;
        }

        public event System.Action OnGameStart;

        void Awake()
        {
            Application.targetFrameRate = 60;
            if (gm == null)
            {
                gm = this;
            }
            player = appManager.GetPlayer();
            player.OnFailed += OnPlayerDie;
            player.transform.position = playerStart.position;
        }
        void OnDestroy()
        {
            if (gm == this)
            {
                gm = null;
            }
        }

        /// <summary>
        /// Unity runs this Start as a coroutine. The camera target is set before the fade so the
        /// camera tracks the player from the first visible frame, and the ad request waits until
        /// the fade has finished and only happens when the level was entered from the menu.
        /// </summary>
        IEnumerator Start()
        {
            Resources.UnloadUnusedAssets();
            gameCamera.GetComponent<CameraFollow>().target = player.transform;

            yield return StartCoroutine(FadeIn());

            if(appManager.IsRunningFromMenu())
            {
                AdMobManager.Instance.RequestVideoForFinishReward();
            }
        }

        /// <summary>
        /// The overlay blocks input while it fades from opaque to clear over fadeTime. After the
        /// same wait, alpha is set to exactly 0 and input passes through again.
        /// </summary>
        private IEnumerator FadeIn()
        {
            overlay.interactable = true;
            overlay.blocksRaycasts = true;
            overlay.alpha = 1;
            overlay.DOFade(0, fadeTime);

            yield return new WaitForSeconds(fadeTime);

            overlay.interactable = false;
            overlay.blocksRaycasts = false;
            overlay.alpha = 0;
        }
        /// <summary>
        /// Starts with a clear overlay that already blocks input. When wait is true it pauses one
        /// second, then fades the music out and the overlay in together and stops the audio once
        /// both are done.
        /// </summary>
        private IEnumerator FadeOut(bool wait)
        {
            overlay.interactable = true;
            overlay.blocksRaycasts = true;
            overlay.alpha = 0;

            if(wait)
            {
                yield return new WaitForSeconds(1);
            }

            audioSource.DOFade(0, fadeTime);
            overlay.DOFade(1, fadeTime);

            yield return new WaitForSeconds(fadeTime);

            audioSource.Stop();
        }

        private IEnumerator BackToMenu(bool wait)
        {
            yield return StartCoroutine(FadeOut(wait));

            UnityEngine.SceneManagement.SceneManager.LoadScene(AppManager.MenuSceneName);
        }

        public Player GetPlayer()
        {
            return player;
        }
        public PlayerSetting GetPlayerSetting()
        {
            return player.playerSetting;
        }

        public void Pause()
        {
            audioBandPlayer.Pause();
        }
        public void Resume()
        {
            audioBandPlayer.Resume();
        }

        /// <summary>
        /// ResetScene(false) leaves the audio data player running because it is restarted from
        /// startSecond just below. OnGameStart fires before the player starts running.
        /// </summary>
        public void Play()
        {
            clickToStart.SetActive(false);
            ResetScene(false);
            Time.timeScale = timeScale;

            if(OnGameStart != null)
            {
                OnGameStart();
            }
            player.Run(audioSource);
            audioBandPlayer.Play(startSecond);

            if(musicFadeInTime > 0)
            {
                // The volume drops to 0 first so the tween fades the music up from silence to full
                // over musicFadeInTime.
                audioSource.volume = 0;
                audioSource.DOFade(1, musicFadeInTime);
            }
        }

        public void OnCollectCrystal(Bonus bonus)
        {
            crystalCollected++;
        }

        /// <summary>
        /// Resets level objects through resetCenter before resetting the player, then repositions
        /// the player and the camera and zeroes the crystal count for the new attempt.
        /// </summary>
        private void ResetScene(bool stopMusic = true)
        {
            if(stopMusic)
            {
                audioBandPlayer.Stop();
            }

            resetCenter.ResetAll();
            player.Reset();

            //Set player to start place
            var startX = player.playerSetting.speed * startSecond;
            // The start x matches the music position: speed 8 and startSecond 12.5 put the player
            // at x = 100.
            player.transform.position = new Vector3(startX, 0.5f, 0);
            // ForceUpdate moves the camera to the repositioned player at once.
            gameCamera.GetComponent<CameraFollow>().ForceUpdate();

            crystalCollected = 0;
        }

        public void OnPlayerDie()
        {
            player.Stop();
            appManager.RecordFinishLevel(crystalCollected, false);
            // Records a failure, and the true argument adds a one-second pause before the fade-out
            // starts.
            StartCoroutine(BackToMenu(true));
        }

        public void OnPlayerFinished()
        {
            appManager.RecordFinishLevel(crystalCollected, true);
            // Records a success and fades out with no pause; the player isn't stopped here.
            StartCoroutine(BackToMenu(false));
        }
    }
}
