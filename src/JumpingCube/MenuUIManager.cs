/*
 * Drives the visible parts of the menu for MenuManager: it builds the skin buttons, slides between
 * the level and skin pages, forwards dialog requests to DialogManager, plays the bonus animation
 * and fades the screen. The overlay CanvasGroup serves two roles: a fading curtain for entering
 * and leaving the scene, and an input blocker while the pages slide. Level and skin buttons are
 * refreshed by finding them among the scroll views' children, so UpdateLevelsUI and UpdateSkinsUI
 * reflect whatever PlayerData holds when they are called.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

namespace JumpingCube {
    public class MenuUIManager : MonoBehaviour {

        [SerializeField]
        private MenuManager menuManager = null;

        [SerializeField]
        private DialogManager dialog = null;
        
        [SerializeField]
        private CanvasGroup overlay = null;

        [SerializeField]
        private AudioSource audioSource = null;

        [SerializeField]
        private Text totalCrystalText = null;

        [Header("Level and Skins")]
        [SerializeField]
        private EasyScroll levelScroll = null;

        [Header("Level and Skins")]
        [SerializeField]
        private EasyScroll skinScroll = null;

        [SerializeField]
        private RectTransform scrollShowPos = null;

        [SerializeField]
        private RectTransform scrollHidePos = null;

        [SerializeField]
        private Button toLevelButton = null;

        [SerializeField]
        private Button toSkinButton = null;

        [SerializeField]
        private RectTransform buttonShowPos = null;

        [SerializeField]
        private RectTransform buttonHidePos = null;

        [SerializeField]
        private GameObject skinButtonPrefab;

        [Header("Bonus")]
        [SerializeField]
        private GameObject bonusObject = null;

        [SerializeField]
        private Image levelImage = null;

        [SerializeField]
        private Image crystalImage = null;

        [SerializeField]
        private Text bonusCrystalNum = null;

        [SerializeField]
        private Image skinImage = null;

        /// <summary>
        /// Seconds used by FadeIn and FadeOut, both for the tween and for the wait.
        /// </summary>
        [SerializeField]
        [Range(0.5f, 3)]
        private float fadeTime = 1;

        /// <summary>
        /// Seconds for each half of a page switch; a full switch takes twice this.
        /// </summary>
        [SerializeField]
        [Range(0.2f, 1)]
        private float moveTime = 0.5f;

        #region Skin, Level
        /// <summary>
        /// 初始化所有角色外型按鈕
        /// </summary>
        public void GenerateSkinLevels(MenuManager menu, AppManager appManager) {
            // One button is created per skin, and the index of the current skin stays 0 when no
            // skin name matches.
            SkinInfo[] skins = appManager.GetAllSkins();
            RectTransform contentPanel = skinScroll.contentTransform;
            string currentSkinName = PlayerData.GetCurrentSkinName();
            int currentIndex = 0;
            for (int i = 0; i < skins.Length; i++) {
                GameObject skinButtonObj = Instantiate(skinButtonPrefab, contentPanel);
                SkinButton skinButton = skinButtonObj.GetComponent<SkinButton>();
                skinButton.Init(menu, appManager, skins[i]);
                if (skins[i].skinName == currentSkinName) {
                    currentIndex = i;
                }
            }
            skinScroll.ResetChildrenPosition();

            // Select is called only for a non-zero index; index 0 is left to the scroll's own
            // initial state.
            if (currentIndex > 0) {
                skinScroll.Select(currentIndex, false);
            }

            // Leaves the menu on the level page: the skin scroll is parked at its hidden position
            // and disabled, and only the button leading to skins is active.
            toLevelButton.gameObject.SetActive(false);
            toSkinButton.gameObject.SetActive(true);
            skinScroll.transform.position = scrollHidePos.position;
            skinScroll.gameObject.SetActive(false);
        }

        /// <summary>
        /// 切換至角色外型頁面
        /// </summary>
        public IEnumerator SwitchToSkinPage() {
            // One wait object serves both halves, because each half lasts moveTime.
            var wait = new WaitForSeconds(moveTime);

            // Blocks clicks until the switch ends, so no button can start another switch midway.
            overlay.interactable = true;
            overlay.blocksRaycasts = true;

            // The first half slides the level list and its button to the hidden Y. The active
            // objects are swapped only after the tweens have had moveTime to finish.
            levelScroll.transform.DOMoveY(scrollHidePos.position.y, moveTime);
            toSkinButton.transform.DOMoveY(buttonHidePos.position.y, moveTime);
            yield return wait;

            levelScroll.gameObject.SetActive(false);
            skinScroll.gameObject.SetActive(true);
            toLevelButton.gameObject.SetActive(true);
            toSkinButton.gameObject.SetActive(false);

            // The second half slides the skin list and the button back to levels to the shown Y,
            // and the overlay then releases input.
            skinScroll.transform.DOMoveY(scrollShowPos.position.y, moveTime);
            toLevelButton.transform.DOMoveY(buttonShowPos.position.y, moveTime);
            yield return wait;

            overlay.interactable = false;
            overlay.blocksRaycasts = false;
        }

        /// <summary>
        /// 切換至關卡頁面
        /// </summary>
        public IEnumerator SwitchToLevelPage() {
            // Mirrors SwitchToSkinPage, with the roles of the two scroll views and the two buttons
            // swapped.
            var wait = new WaitForSeconds(moveTime);

            overlay.interactable = true;
            overlay.blocksRaycasts = true;

            skinScroll.transform.DOMoveY(scrollHidePos.position.y, moveTime);
            toLevelButton.transform.DOMoveY(buttonHidePos.position.y, moveTime);
            yield return wait;

            levelScroll.gameObject.SetActive(true);
            skinScroll.gameObject.SetActive(false);
            toLevelButton.gameObject.SetActive(false);
            toSkinButton.gameObject.SetActive(true);

            levelScroll.transform.DOMoveY(scrollShowPos.position.y, moveTime);
            toSkinButton.transform.DOMoveY(buttonShowPos.position.y, moveTime);
            yield return wait;

            overlay.interactable = false;
            overlay.blocksRaycasts = false;
        }
        #endregion

        #region External Call

        public void ShowTeamInfo() {
            dialog.OpenInfoDialog(menuManager.appManager.teamInfo);
        }

        public void ShowMusicAuthorInfo(LevelInfo levelInfo) {
            dialog.OpenInfoDialog(levelInfo.musicAuthorInfo);
        }

        public void UpdateLevelsUI() {
            UpdateTotalCrystal();
            UpdateAllLevelButtons();
        }

        public void UpdateSkinsUI() {
            UpdateTotalCrystal();
            UpdateAllSkinButtons();
        }

        public void MuteAudio() {
            audioSource.mute = true;
        }

        public void UnMuteAudio() {
            audioSource.mute = false;
        }

        public void OpenTryOrUnlockDialog(System.Action onClickTry, System.Action onClickUnlock) {
            dialog.OpenTryOrUnlockDialog(onClickTry, onClickUnlock);
        }

        public void OpenConfirmDialog(int require, System.Action onOK) {
            dialog.OpenConfirmDialog(require, onOK);
        }

        public void OpenRewardDialog(int crystal, int maxCrystal, int lastMax, bool hasClearReward) {
            dialog.OpenRewardDialog(crystal, maxCrystal, lastMax, hasClearReward);
        }

        public void CloseDialog() {
            dialog.Close();
        }
        #endregion

        #region Animation
        public IEnumerator ShowExtraReward(ExtraBonus bonus) {
            yield return null;

            SoundManager.Instance.PlayShineLong();

            // All three images are hidden first, so only the one matching the bonus type shows; a
            // None bonus shows the panel with no image.
            levelImage.gameObject.SetActive(false);
            skinImage.gameObject.SetActive(false);
            crystalImage.gameObject.SetActive(false);
            switch (bonus.bonusType) {
                case ExtraBonus.BonusType.Level:
                    LevelInfo levelInfo = menuManager.appManager.GetLevelInfo(bonus.levelName);
                    levelImage.sprite = levelInfo.levelSprite;
                    levelImage.gameObject.SetActive(true);
                    break;
                case ExtraBonus.BonusType.Skin:
                    SkinInfo skinInfo = menuManager.appManager.GetSkinInfo(bonus.skinName);
                    skinImage.sprite = skinInfo.previewSprite;
                    skinImage.gameObject.SetActive(true);
                    break;
                case ExtraBonus.BonusType.Crystal:
                    crystalImage.gameObject.SetActive(true);
                    // N0 formats with group separators and no decimals; for example, 1500 becomes
                    // 1,500 in an English culture.
                    bonusCrystalNum.text = bonus.crystal.ToString("N0");
                    break;
                case ExtraBonus.BonusType.None:
                default:
                    break;
            }

            // The panel runs for about three seconds in total: two after the Show trigger and one
            // after Hide, before it is disabled. Callers that yield on this coroutine wait the
            // full time.
            var bonusPanel = bonusObject.GetComponent<Animator>();
            bonusObject.SetActive(true);
            bonusPanel.SetTrigger("Show");
            yield return new WaitForSeconds(2f);

            bonusPanel.SetTrigger("Hide");
            yield return new WaitForSeconds(1f);

            bonusObject.SetActive(false);
        }

        public IEnumerator FadeIn() {
            // Starts fully opaque and blocking input, then fades to clear over fadeTime.
            // Afterwards it sets alpha to 0 and releases input directly rather than relying on
            // where the tween ends.
            overlay.alpha = 1;

            overlay.interactable = true;
            overlay.blocksRaycasts = true;

            overlay.DOFade(0,fadeTime);
            yield return new WaitForSeconds(fadeTime);

            overlay.alpha = 0;
            overlay.interactable = false;
            overlay.blocksRaycasts = false;
        }

        public IEnumerator FadeOut() {
            // Starts clear, blocks input, and over fadeTime fades the overlay in and the music
            // out. The overlay is left opaque and blocking, because MenuManager.LoadScene loads a
            // new scene right after.
            overlay.alpha = 0;

            overlay.interactable = true;
            overlay.blocksRaycasts = true;

            audioSource.DOFade(0,fadeTime);
            overlay.DOFade(1,fadeTime);
            yield return new WaitForSeconds(fadeTime);

            // Stops the source after its volume tween has had fadeTime to reach 0.
            audioSource.Stop();
        }

        public void SelectLevel(string levelName) {
            // The button's index among the active LevelButton children is passed to the scroll.
            // GetComponentsInChildren skips inactive objects by default, and an unknown name
            // selects nothing.
            LevelButton[] buttons = levelScroll.GetComponentsInChildren<LevelButton>();
            for (int i=0; i<buttons.Length; i++) {
                if (buttons[i].levelInfo.levelName == levelName) {
                    levelScroll.Select(i, false);
                    break;
                }
            }
        }
        #endregion

        #region Private
        private void UpdateTotalCrystal() {
            // Uses the same N0 format as the bonus crystal count.
            totalCrystalText.text = PlayerData.GetTotalCrystal().ToString("N0");
        }

        private void UpdateAllLevelButtons() {
            LevelButton[] buttons = levelScroll.GetComponentsInChildren<LevelButton>();
            if (buttons != null) {
                for (int i=0; i<buttons.Length; i++) {
                    buttons[i].SetupLayoutByLevelInfo();
                }
            }
        }

        private void UpdateAllSkinButtons() {
            SkinButton[] buttons = skinScroll.GetComponentsInChildren<SkinButton>();
            if (buttons != null) {
                for (int i = 0; i < buttons.Length; i++) {
                    buttons[i].Refresh();
                }
            }
        }
        #endregion
    }
}
