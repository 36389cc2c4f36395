/*
 * Stops the game at a trigger to teach jumping, then resumes with a jump on click. Entering the
 * trigger pauses the game, halts the player, disables its input, snaps it to height 0.5 and shows
 * the tutorial. After one second the text accepts clicks. OnClick undoes all of that, makes the
 * player jump, saves completion and removes this component.
 */
using UnityEngine;
using System.Collections;

namespace JumpingCube
{
    public class TutorialJump : MonoBehaviour
    {
        [SerializeField]
        GameObject tutorial;
        Player player;
        void Start()
        {
            if (PlayerData.IsTutorialJumpFinished() == true)
            {
                // Destroy takes effect after the current frame, so the next line still runs.
                Destroy(this);
            }
            player = GameManager.GetGM().GetPlayer();
        }
        void OnTriggerEnter2D(Collider2D collision)
        {
            if (tutorial.activeSelf)
            {
                return;
            }
            StartCoroutine(WaitForClick());
        }

        IEnumerator WaitForClick()
        {
            GameManager gm = GameManager.GetGM();
            gm.Pause();
            player.Stop();
            player.GetComponent<PlayerInput>().enabled = false;

            player.transform.position = new Vector3(player.transform.position.x, 0.5f, player.transform.position.z);
            tutorial.SetActive(true);
            yield return new WaitForSeconds(1f);
            // Clicks are accepted only after this one-second delay.
            tutorial.GetComponent<UnityEngine.UI.Text>().raycastTarget = true;

        }
        public void OnClick()
        {
            
            GameManager gm = GameManager.GetGM();
            tutorial.SetActive(false);
            gm.Resume();
            player.GetComponent<PlayerInput>().enabled = true;
            player.RunWithoutWait();
            player.Jump();
            PlayerData.FinishTutorialJump();
            Destroy(this);
        }
    }
}
