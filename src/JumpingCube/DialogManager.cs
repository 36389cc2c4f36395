/*
 * Shows one of four modal dialogs inside a single CanvasGroup that fades in and out. Each Open
 * call first activates only its own dialog, then rewires that dialog's button listeners to the
 * given callbacks, and finally runs the fade-in. Close only fades and blocks input; the last
 * dialog stays active underneath. The reward dialog runs a longer sequence: it keeps its buttons
 * locked during the fade and the optional clear-reward step, and unlocks them afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace JumpingCube
{
    public class DialogManager : MonoBehaviour
    {
        [SerializeField] CanvasGroup canvasGroup = default;
        [SerializeField] FontSettings normalFontSetting = default;
        [SerializeField] FontSettings warnFontSetting = default;

        [Header("Try or Unlock")]
        [SerializeField] GameObject tryOrUnlockDialog = default;
        [SerializeField] Button tryButton = default;
        [SerializeField] Button gotoUnlockButton = default;

        [Header("Confirm")]
        [SerializeField] GameObject confirmUnlockDialog = default;
        [SerializeField] Text costText = default;
        [SerializeField] Button yesButton = default;
        [SerializeField] Button noButton = default;

        [Header("Reward")]
        [SerializeField] GameObject rewardDialog = default;
        [SerializeField] Text crystalNum = default;
        [SerializeField] Button videoButton = default;
        [SerializeField] Button leaveButton = default;

        [Header("Info")]
        [SerializeField] GameObject infoDialog = default;
        [SerializeField] RectTransform infoContent = default;
        [SerializeField] Text infoText = default;

        [Range(0.1f, 1f)]
        [SerializeField] float animationTime = 0.5f;

        /// <summary>
        /// Fixed order filled in Awake; SwitchDialog relies on all four being assigned.
        /// </summary>
        GameObject[] dialogs;

        /// <summary>
        /// The close that is still fading out, stopped by the next open.
        /// </summary>
        Coroutine closing;

        /// <summary>
        /// Starts fully hidden and not catching input, so the menu below stays usable until a
        /// dialog opens.
        /// </summary>
        private void Awake()
        {
            dialogs = new GameObject[4];
            dialogs[0] = tryOrUnlockDialog;
            dialogs[1] = confirmUnlockDialog;
            dialogs[2] = rewardDialog;
            dialogs[3] = infoDialog;

            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
            canvasGroup.alpha = 0f;

            SwitchDialog(null);
        }

        /// <summary>
        /// The try button only appears when an ad is loaded. Listeners are cleared first so that
        /// reopening the dialog does not stack callbacks from earlier calls.
        /// </summary>
        public void OpenTryOrUnlockDialog(System.Action onClickTry, System.Action onClickUnlock)
        {
            SwitchDialog(tryOrUnlockDialog);

            tryButton.gameObject.SetActive(AdMobManager.Instance.IsLoaded());
            tryButton.onClick.RemoveAllListeners();
            tryButton.onClick.AddListener(() => onClickTry());

            gotoUnlockButton.onClick.RemoveAllListeners();
            gotoUnlockButton.onClick.AddListener(() => onClickUnlock());

            StartCoroutine(OpenAnimation());
        }

        /// <summary>
        /// The cost is formatted with thousands separators.
        /// </summary>
        public void OpenConfirmDialog(int require, System.Action onOK)
        {
            SwitchDialog(confirmUnlockDialog);

            yesButton.onClick.RemoveAllListeners();

            costText.text = require.ToString("N0");

            // With enough crystals, Yes runs onOK. Otherwise the cost is shown in the warning
            // style, and Yes only plays the cost text's "Click" animation.
            if (PlayerData.GetTotalCrystal() >= require)
            {
                costText.GetComponent<FontApplyer>().UpdateStyle(normalFontSetting);
                yesButton.onClick.AddListener(() => onOK());
            }
            else
            {
                costText.GetComponent<FontApplyer>().UpdateStyle(warnFontSetting);
                yesButton.onClick.AddListener(() => costText.GetComponent<Animator>().SetTrigger("Click"));
            }

            StartCoroutine(OpenAnimation());
        }

        /// <summary>
        /// The crystal text shows "crystal/maxCrystal" unless lastMax equals maxCrystal, in which
        /// case it shows just the count.
        /// </summary>
        public void OpenRewardDialog(int crystal, int maxCrystal, int lastMax, bool hasClearReward)
        {
            SwitchDialog(rewardDialog);

            StartCoroutine(OpenRewardAnimation(crystal, maxCrystal, lastMax, hasClearReward));
        }

        public void OpenInfoDialog(string message)
        {
            SwitchDialog(infoDialog);

            infoText.text = message;
            infoContent.anchoredPosition = Vector2.zero;

            StartCoroutine(OpenAnimation());
        }

        public void Close()
        {
            closing = StartCoroutine(CloseAnimation());
        }

        /// <summary>
        /// Leave and video are locked until the fade-in and any clear-reward sequence finish, so
        /// the player cannot leave partway through.
        /// </summary>
        IEnumerator OpenRewardAnimation(int crystal, int maxCrystal, int lastMax, bool hasClearReward)
        {
            SoundManager.Instance.PlayShineShort();

            videoButton.interactable = false;
            leaveButton.interactable = false;

            if (lastMax == maxCrystal)
            {
                crystalNum.text = crystal.ToString("N0");
            }
            else
            {
                crystalNum.text = crystal.ToString("N0") + "/" + maxCrystal.ToString("N0");
            }

            videoButton.gameObject.SetActive(AdMobManager.Instance.IsLoaded());

            // Waits for the full fade-in before the clear reward begins.
            yield return StartCoroutine(OpenAnimation());

            // The reward itself comes from the MenuManager, found by tag, and this routine waits
            // for its coroutine to finish.
            if (hasClearReward)
            {
                crystalNum.GetComponent<Animator>().SetTrigger("Click");
                yield return new WaitForSeconds(1.5f);
                MenuManager manager = GameObject.FindGameObjectWithTag(MenuManager.MenuManagerTag).GetComponent<MenuManager>();
                yield return StartCoroutine(manager.GetClearReward());
            }

            videoButton.interactable = true;
            leaveButton.interactable = true;

            videoButton.onClick.RemoveAllListeners();
            // The video button is wired only after it becomes interactable.
            videoButton.onClick.AddListener(AdMobManager.Instance.ShowVideo);
        }

        /// <summary>
        /// Input is blocked only after the fade time has passed, so the dialog stays clickable
        /// while it fades out.
        /// </summary>
        IEnumerator CloseAnimation()
        {
            canvasGroup.DOFade(0f, animationTime);
            yield return new WaitForSeconds(animationTime);
            canvasGroup.interactable = false;
            canvasGroup.blocksRaycasts = false;
        }

        /// <summary>
        /// Returns at once when already fully shown, so switching between dialogs while open does
        /// not replay the fade. Input is enabled before the fade starts, and a close still fading
        /// out is stopped so that it does not turn input off afterwards.
        /// </summary>
        IEnumerator OpenAnimation()
        {
            if (closing != null)
            {
                StopCoroutine(closing);
            }

            if (canvasGroup.alpha == 1f && canvasGroup.blocksRaycasts && canvasGroup.interactable)
            {
                yield break;
            }

            canvasGroup.blocksRaycasts = true;
            canvasGroup.interactable = true;
            canvasGroup.DOFade(1f, animationTime);
            yield return new WaitForSeconds(animationTime);
        }

        /// <summary>
        /// Activates the matching dialog and deactivates the others; passing null hides all four.
        /// </summary>
        void SwitchDialog(GameObject target)
        {
            for (int i = 0; i < dialogs.Length; i++)
            {
                dialogs[i].SetActive(dialogs[i] == target);
            }
        }
    }
}
