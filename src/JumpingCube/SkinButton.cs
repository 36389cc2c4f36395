/*
 * Shows one skin entry in a scrolling skin list and forwards clicks to the menu. Refresh reads the
 * skin and PlayerData to set the preview, lock icon, price label, new tag and selected check. It
 * has to run again whenever crystals, unlocks or the current skin change.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JumpingCube
{
    public class SkinButton : MonoBehaviour
    {
        public SkinInfo skinInfo;

        [SerializeField]
        public Image skinImage;
        [SerializeField]
        public GameObject lockIcon;
        [SerializeField]
        public GameObject checkedIcon;
        [SerializeField]
        public GameObject newTag;
        [SerializeField]
        public GameObject bottomGroup;
        [SerializeField]
        private Text bottomText;
        [SerializeField]
        private FontSettings normalFontSetting;
        [SerializeField]
        private FontSettings notEnoughFontSetting;

        /// <summary>
        /// Only skinInfo is stored; Refresh then draws everything from it.
        /// </summary>
        public void Init(MenuManager menu, AppManager appManager, SkinInfo skinInfo)
        {
            this.skinInfo = skinInfo;
            Refresh();
        }

        public void Refresh()
        {
            skinImage.sprite = skinInfo.previewSprite;

            var isAvailable = skinInfo.IsAvailable();
            lockIcon.SetActive(!isAvailable);
            bottomGroup.SetActive(!isAvailable);
            if (!isAvailable)
            {
                // The price is shown with digit grouping and no decimals, for example 12000 as
                // 12,000 in English locales. The label style shows whether the player's total
                // crystals already cover it.
                bottomText.text = skinInfo.unlockRequire.ToString("N0");
                if (PlayerData.GetTotalCrystal() >= skinInfo.unlockRequire)
                {
                    bottomText.GetComponent<FontApplyer>().UpdateStyle(normalFontSetting);
                }
                else
                {
                    bottomText.GetComponent<FontApplyer>().UpdateStyle(notEnoughFontSetting);
                }
            }
            newTag.SetActive(skinInfo.IsNew());
            checkedIcon.SetActive(PlayerData.GetCurrentSkinName() == skinInfo.skinName);
        }

        public void OnClick()
        {
            var easyScroll = GetComponentInParent<EasyScroll>();
            // Acts only when this button is the list's selected item, so tapping another entry
            // does nothing here. It needs an EasyScroll among its parents and a tagged MenuManager
            // in the scene.
            if (transform.GetSiblingIndex() == easyScroll.GetSelectedIndex())
            {
                var menuManager = GameObject.FindGameObjectWithTag(MenuManager.MenuManagerTag).GetComponent<MenuManager>();
                menuManager.OnClickSkin(this, skinInfo);
            }
        }
    }
}
