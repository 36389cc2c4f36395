/*
 * Runs the menu scene: Awake places the shared player, and Start hooks the ad events, sets the
 * player looping across the screen with collisions off, builds the level and skin lists, fades in
 * and then settles the result of the last played level. Clicks on level and skin buttons either
 * start a level, apply a skin, or open try and unlock dialogs whose callbacks run the ad or unlock
 * flows. Ad results travel through the rewardType field: OnVideoOpen clears it, the reward events
 * set it, and OnVideoClose acts on it, so a reward counts only if its event arrives before the
 * video closes.
 */
using GoogleMobileAds.Api;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JumpingCube {
    public class MenuManager : MonoBehaviour {
        public const string MenuManagerTag = "MenuManager";

        private enum RewardType {
            None,
            Try,
            Finish
        }

        public AppManager appManager = null;

        public Transform playerStart = null;

        [SerializeField]
        private MenuUIManager uiManager = null;

        private Player player;

        /// <summary>
        /// Level chosen through the try dialog; OnVideoClose loads it when a try reward was
        /// received.
        /// </summary>
        private LevelInfo tryLevel = null;

        /// <summary>
        /// Set to None when a video opens and to Try or Finish by the reward events; read once the
        /// video closes.
        /// </summary>
        private RewardType rewardType;

        /// <summary>
        /// Applies the bonus from appManager.GetExtraBonus to the player data by its type and logs
        /// it. It then waits for the reward animation to finish and only afterwards refreshes the
        /// level and skin lists. It is started from OnVideoClose after a Finish reward.
        /// </summary>
        private IEnumerator GetFinishReward() {
            ExtraBonus bonus = appManager.GetExtraBonus();

            Debug.LogFormat("Get finish reward:{0} {1} {2} {3}", bonus.bonusType, bonus.crystal, bonus.levelName, bonus.skinName);

            FirebaseManager.Instance.LogFinishReward();

            // 更新玩家資料
            switch (bonus.bonusType) {
                case ExtraBonus.BonusType.Crystal:
                    PlayerData.EarnExtraCrystal(bonus.crystal);
                    FirebaseManager.Instance.LogEarnExtraCrystalFromFinishReward(bonus.crystal);
                    break;
                case ExtraBonus.BonusType.Level:
                    PlayerData.UnlockLevel(appManager.GetLevelInfo(bonus.levelName), true);
                    break;
                case ExtraBonus.BonusType.Skin:
                    PlayerData.UnlockSkin(appManager.GetSkinInfo(bonus.skinName), true);
                    break;
                case ExtraBonus.BonusType.None:
                default:
                    break;
            }

            // 播獎勵動畫
            yield return StartCoroutine(uiManager.ShowExtraReward(bonus));

            // 更新UI
            uiManager.UpdateLevelsUI();
            uiManager.UpdateSkinsUI();
        }

        /// <summary>
        /// Plays the clear-bonus animation first and credits its crystals afterwards, so the
        /// crystal total shown by UpdateLevelsUI changes only once the animation has ended.
        /// </summary>
        public IEnumerator GetClearReward() {
            ExtraBonus bonus = appManager.GetClearBonus();

            // 播獎勵動畫
            yield return StartCoroutine(uiManager.ShowExtraReward(bonus));

            PlayerData.EarnExtraCrystal(bonus.crystal);
            uiManager.UpdateLevelsUI();
        }
        #region External Call

        public void OnClickLevel(LevelButton button, LevelInfo levelInfo) {
            // Available levels load directly. Others open a dialog whose try button shows a
            // rewarded video and whose unlock button asks the player to confirm
            // levelInfo.unlockRequire before the unlock runs.
            if (levelInfo.IsAvailable()) {
                FirebaseManager.Instance.LogUseSkin(PlayerData.GetCurrentSkinName());
                StartCoroutine(LoadScene(levelInfo));
            } else {
                uiManager.OpenTryOrUnlockDialog(
                    delegate () {
                        AdMobManager.Instance.ShowVideo();
                        tryLevel = levelInfo;
                    },
                    delegate () {
                        uiManager.OpenConfirmDialog(levelInfo.unlockRequire, delegate () {
                            StartCoroutine(UnlockLevelFlow(levelInfo));
                        });
                    }
                );
            }
        }

        public void OnClickSkin(SkinButton button, SkinInfo skinInfo) {
            // Available skins are applied at once; locked ones ask the player to confirm the
            // unlock requirement and then run UnlockSkinFlow.
            if (skinInfo.IsAvailable()) {
                ApplySkin(skinInfo);
            } else {
                uiManager.OpenConfirmDialog(skinInfo.unlockRequire, delegate () {
                    StartCoroutine(UnlockSkinFlow(skinInfo));
                });
            }
        }

        public void OnClickCloseRewardDialog() {
            uiManager.CloseDialog();
            // After a successful level this is where the try video gets requested; see Start.
            AdMobManager.Instance.RequestVideoForTry();
        }

        public void SwitchToSkinSelection() {
            StartCoroutine(uiManager.SwitchToSkinPage());
        }

        public void SwitchToLevelSelection() {
            StartCoroutine(uiManager.SwitchToLevelPage());
        }
        #endregion

        #region Skin, Level
        /// <summary>
        /// 解鎖關卡流程
        /// </summary>
        /// <param name="levelInfo">Level info.</param>
        private IEnumerator UnlockLevelFlow(LevelInfo levelInfo) {
            // 更新資料、關閉Dialog
            PlayerData.UnlockLevel(levelInfo, false);
            uiManager.UpdateLevelsUI();
            uiManager.CloseDialog();

            // 播解鎖動畫
            ExtraBonus bonus = new ExtraBonus {
                bonusType = ExtraBonus.BonusType.Level,
                levelName = levelInfo.levelName
            };

            // ChangeLevelManager must be on this same GameObject; otherwise GetComponent returns
            // null and the call throws.
            GetComponent<ChangeLevelManager>().UpdateColor(levelInfo);
            yield return StartCoroutine(uiManager.ShowExtraReward(bonus));
        }

        /// <summary>
        /// 解鎖外型流程
        /// </summary>
        /// <param name="skinInfo">Skin info.</param>
        private IEnumerator UnlockSkinFlow(SkinInfo skinInfo) {
            // 更新資料、關閉Dialog
            PlayerData.UnlockSkin(skinInfo, false);
            uiManager.CloseDialog();

            // 播解鎖動畫
            ExtraBonus bonus = new ExtraBonus {
                bonusType = ExtraBonus.BonusType.Skin,
                skinName = skinInfo.skinName
            };
            // The skin is applied only after the animation, and ApplySkin rebuilds the player only
            // when this skin differs from the current one.
            yield return StartCoroutine(uiManager.ShowExtraReward(bonus));

            // 解鎖後自動套用
            ApplySkin(skinInfo);
        }

        /// <summary>
        /// 套用角色外型
        /// </summary>
        /// <param name="skinInfo">Skin info.</param>
        private void ApplySkin(SkinInfo skinInfo) {
            // Picking the skin that is already current does nothing, not even a UI refresh.
            if (skinInfo.skinName != PlayerData.GetCurrentSkinName()) {
                // 更新資料
                PlayerData.SetCurrentSkin(skinInfo.skinName);

                // 重建角色
                player = appManager.RebuildPlayer();
                // The rebuilt player is set up as in Start: placed at the start point, wrapped
                // across the screen by LoopRunning, and kept alive with collisions off. With no
                // audio source passed, Run starts it after one frame.
                player.transform.position = playerStart.position;
                player.gameObject.AddComponent<LoopRunning>();
                player.checkCollision = false;
                player.Run();

                uiManager.UpdateSkinsUI();
            }
        }

        #endregion

        #region Scene Loading / Fade In / Fade Out
        private IEnumerator FadeIn() {
            // The banner is shown as the menu fades in and hidden before fading out to a level
            // scene.
            AdMobManager.Instance.ShowBanner();
            yield return StartCoroutine(uiManager.FadeIn());
        }

        private IEnumerator FadeOut() {
            AdMobManager.Instance.HideBanner();
            yield return StartCoroutine(uiManager.FadeOut());
        }
        #endregion

        #region Broadcast Message
        private void Awake() {
            Application.targetFrameRate = 60;

            // Done in Awake, so the player is already positioned before any Start method runs.
            player = appManager.GetPlayer();
            player.transform.position = playerStart.position;
        }
        
        private IEnumerator Start() {
            // 監聽廣告參數
            AdMobManager.Instance.OnVideoOpen += OnVideoOpen;
            AdMobManager.Instance.OnVideoClose += OnVideoClose;
            AdMobManager.Instance.OnFinishReward += OnFinishReward;
            AdMobManager.Instance.OnTryReward += OnTryReward;

            Resources.UnloadUnusedAssets();

            // 設定角色隨機移動
            player.gameObject.AddComponent<LoopRunning>();
            player.checkCollision = false;
            player.Run();

            // 載入UI
            uiManager.GenerateSkinLevels(this, appManager);
            uiManager.UpdateLevelsUI();

            // 確認最後一次遊戲結果
            LastPlayedData data = appManager.GetLastPlayedData();
            if (data.HasData()) {
                string levelName = data.levelInfo.levelName;
                uiManager.SelectLevel(levelName);
                // When the last level was won and is available, ProcessLastPlayData opens the
                // reward dialog, and that dialog's close handler requests the try video, so none
                // is requested here.
                if (data.succeed && PlayerData.IsLevelAvailable(levelName)) {
                    // Do Not Request Video
                } else {
                    AdMobManager.Instance.RequestVideoForTry();
                }
            } else {
                AdMobManager.Instance.RequestVideoForTry();
            }
            
            // 畫面淡入
            yield return StartCoroutine(FadeIn());

            // 處理上局遊玩記錄
            ProcessLastPlayData();
        }

        private void OnDestroy() {
            if (AdMobManager.Instance != null) {
                AdMobManager.Instance.OnVideoOpen -= OnVideoOpen;
                AdMobManager.Instance.OnVideoClose -= OnVideoClose;
                AdMobManager.Instance.OnFinishReward -= OnFinishReward;
                AdMobManager.Instance.OnTryReward -= OnTryReward;
            }
        }
        #endregion

        /// <summary>
        /// 讀取遊戲場景
        /// </summary>
        /// <param name="levelInfo">Level info.</param>
        private IEnumerator LoadScene(LevelInfo levelInfo) {
            yield return null;
            

            // 紀錄遊玩關卡
            appManager.RecordPlayLevel(levelInfo);

            // 畫面淡出、讀取場景
            yield return StartCoroutine(FadeOut());
            // The scene is loaded by levelName, so each level's scene must carry that name.
            SceneManager.LoadScene(levelInfo.levelName);
        }

        /// <summary>
        /// 確認遊戲結果，顯示結算畫面
        /// </summary>
        private void ProcessLastPlayData() {
            // Taken by ref, so the Clear at the end empties the record held by appManager rather
            // than a copy, and each result is handled only once.
            ref LastPlayedData data = ref appManager.GetLastPlayedData();
            if (data.HasData()) {
                string levelName = data.levelInfo.levelName;
                if (data.succeed) {
                    if (PlayerData.IsLevelAvailable(levelName)) {
                        int crystal = data.crystalCollected;
                        int lastMax = PlayerData.MaxCrystalCollected(levelName);
                        // A clear reward is due only the first time all crystals are collected.
                        // With 20 crystals in the level, collecting 20 when the best was 15 gives
                        // true, while a best of 20 gives false. lastMax is read before
                        // RecordFinishLevel stores this run.
                        bool hasClearReward = crystal == data.levelInfo.totalCrystalNum && lastMax < data.levelInfo.totalCrystalNum;

                        uiManager.OpenRewardDialog(crystal, data.levelInfo.totalCrystalNum, lastMax, hasClearReward);

                        if (hasClearReward) {
                            FirebaseManager.Instance.LogClearReward(levelName);
                        }

                        // Stores the count and the collected fraction; for example, 15 of 20 gives
                        // 0.75.
                        PlayerData.RecordFinishLevel(levelName, crystal, (float)crystal / data.levelInfo.totalCrystalNum);
                        uiManager.UpdateLevelsUI();
                    } else {
                        // 關卡還不可遊玩，不需額外處理
                    }
                } else {
                    PlayerData.RecordFailLevel(levelName);
                }

                data.Clear();
            }
        }

        #region Ad Event

        /// <summary>
        /// 廣告開啟時
        /// 靜音、關閉Dilaog
        /// </summary>
        private void OnVideoOpen() {
            // Clearing the type here means that a video closing without a reward event falls to
            // the default case in OnVideoClose.
            rewardType = RewardType.None;
            uiManager.MuteAudio();
            uiManager.CloseDialog();
        }

        /// <summary>
        /// 廣告關閉時
        /// 提供獎勵
        /// </summary>
        private void OnVideoClose() {
            uiManager.UnMuteAudio();

            // Try loads the chosen level, Finish requests a new video and grants the finish
            // reward, and every other case only requests a new try video.
            switch (rewardType) {
                case RewardType.Try:
                    if (tryLevel != null) {
                        StartCoroutine(LoadScene(tryLevel));
                    } else {
                        AdMobManager.Instance.RequestVideoForTry();
                    }
                    break;
                case RewardType.Finish:
                    AdMobManager.Instance.RequestVideoForTry();
                    StartCoroutine(GetFinishReward());
                    break;
                default:
                    AdMobManager.Instance.RequestVideoForTry();
                    break;
            }
        }

        /// <summary>
        /// 紀錄廣告獎勵類型(結算畫面3次)
        /// </summary>
        /// <param name="reward">Reward.</param>
        private void OnFinishReward(Reward reward) {
            Debug.Log("Reward: Finish");
            rewardType = RewardType.Finish;
        }

        /// <summary>
        /// 紀錄廣告獎勵類型(挑戰關卡)
        /// </summary>
        /// <param name="reward">Reward.</param>
        private void OnTryReward(Reward reward) {
            Debug.Log("Reward: Try " + (tryLevel == null ? "No LevelInfo" : tryLevel.levelName));
            rewardType = RewardType.Try;
        }
        #endregion
    }
}
