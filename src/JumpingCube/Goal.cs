/*
 * Ends the level when the running player's x reaches this object's x as captured at Start. It
 * reports OnPlayerFinished to the GameManager once and then disables itself so the report isn't
 * repeated.
 */
using UnityEngine;

namespace JumpingCube
{
    public class Goal : MonoBehaviour
    {
        private GameManager gm;

        private Transform playerTransform;
        private Player player;
        private Vector3 pos;

        void Start()
        {
            gm = GameObject.FindGameObjectWithTag(GameManager.GameManagerTag).GetComponent<GameManager>();
            player = gm.GetPlayer();
            playerTransform = player.transform;
            pos = transform.position;
        }

        void Update()
        {
            if (playerTransform == null)
            {
                return;
            }
            // While the player isn't running, for example before Play, crossing the line does
            // nothing.
            if (!player.IsRunning())
            {
                return;
            }

            if (playerTransform.position.x >= pos.x)
            {
                gm.OnPlayerFinished();
                this.enabled = false;
            }
        }
    }
}
