/*
 * Keeps the tutorial entry only until PlayerData says it is finished. Clicking records it as
 * finished first, then opens the first level.
 */
using UnityEngine;

namespace JumpingCube
{
    public class Tutorial : MonoBehaviour
    {
        public LevelButton firstLevel;

        void Awake()
        {
            if (PlayerData.IsTutorialFinished() == true)
            {
                Destroy(gameObject);
            }
        }

        public void OnClick()
        {
            PlayerData.FinishTutorial();
            firstLevel.OnClick();
        }
    }
}
