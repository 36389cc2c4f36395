/*
 * Lays out one level entry in the menu scroll and routes its clicks. SetupLayoutByLevelInfo reads
 * LevelInfo and PlayerData to show either the unlocked art with the best crystal count over the
 * total and a new tag, or the locked art with the unlock cost. A click opens the level only when
 * this button is the entry EasyScroll currently has selected.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JumpingCube
{
    public class LevelButton : MonoBehaviour
    {
        public LevelInfo levelInfo;
        public Image levelImage;
        public Image levelImageLocked;
        public Image lockIcon;
        public Button infoButton;
        public Text bottomText;

        public FontSettings normalFontSetting;
        public FontSettings notEnoughFontSetting;

        public Animator bottomGroupAnimator;

        public GameObject newTag;

        [BitStrap.Button]
        public void SetupLayoutByLevelInfo()
        {
            if(levelInfo == null)
            {
                return;
            }

            levelImage.sprite = levelInfo.levelSprite;
            levelImageLocked.sprite = levelInfo.levelSpriteLocked;

            if (levelInfo.IsAvailable())
            {
                levelImage.gameObject.SetActive(true);
                levelImageLocked.gameObject.SetActive(false);

                lockIcon.gameObject.SetActive(false);

                newTag.SetActive(levelInfo.IsNew());

                // Shows the best crystals collected over the level total, such as "7/20".
                bottomText.text = "" + PlayerData.MaxCrystalCollected(levelInfo.levelName) + "/" + levelInfo.totalCrystalNum;
                bottomText.GetComponent<FontApplyer>().UpdateStyle(normalFontSetting);
            }
            else
            {
                levelImage.gameObject.SetActive(false);
                levelImageLocked.gameObject.SetActive(true);

                lockIcon.gameObject.SetActive(true);

                newTag.SetActive(false);
                // A locked level shows its unlock cost in place of the crystal count.
                bottomText.text = "" + levelInfo.unlockRequire;

                // The cost uses the not-enough style while the player's total crystals fall short;
                // a total of 30 against a cost of 50 gets that style.
                if(PlayerData.GetTotalCrystal() < levelInfo.unlockRequire)
                {
                    bottomText.GetComponent<FontApplyer>().UpdateStyle(notEnoughFontSetting);
                }
                else
                {
                    bottomText.GetComponent<FontApplyer>().UpdateStyle(normalFontSetting);
                }
            }

            // The info button appears only when the level has music credit text.
            infoButton.gameObject.SetActive(!string.IsNullOrEmpty(levelInfo.musicAuthorInfo));
        }

        public void OnClick()
        {
            EasyScroll easyScroll = GetComponentInParent<EasyScroll>();
            // Compares this button's position among its siblings with EasyScroll's selected index,
            // so tapping a neighbouring entry does nothing here.
            if(transform.GetSiblingIndex() == easyScroll.GetSelectedIndex())
            {
                //Clicked
                MenuManager menuManager = GameObject.FindGameObjectWithTag(MenuManager.MenuManagerTag).GetComponent<MenuManager>();
                menuManager.OnClickLevel(this, levelInfo);
            }
        }

        public void OnClickInfoButton()
        {
            // The MenuUIManager is taken from the same tagged object as MenuManager.
            MenuUIManager uiManager = GameObject.FindGameObjectWithTag(MenuManager.MenuManagerTag).GetComponent<MenuUIManager>();
            uiManager.ShowMusicAuthorInfo(levelInfo);
        }
    }
}
