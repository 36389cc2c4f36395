/*
 * Collectible crystal: when another collider enters its trigger, it reports itself to the scene's
 * GameManager and switches from its idle look to its pickup effects. The idle and disappear
 * routines are exact opposites over the same three arrays of sprites and particle systems. Both
 * can also be run by hand from an inspector button.
 */
using UnityEngine;

namespace JumpingCube
{
    public class Bonus : MonoBehaviour
    {
        [SerializeField] SpriteRenderer[] sprites;
        [SerializeField] ParticleSystem[] effects;
        [SerializeField] ParticleSystem[] collisionEffects;

        /// <summary>
        /// Unity calls Reset when the component is added or reset in the editor, which puts the
        /// crystal into its idle look there.
        /// </summary>
        private void Reset()
        {
            ShowIdleEffect();
        }

        /// <summary>
        /// The GameManager is looked up by tag on every pickup, so the scene needs an object tagged
        /// "GameManager". Nothing here disables the collider, so each later trigger entry reports
        /// again.
        /// </summary>
        private void OnTriggerEnter2D(Collider2D collision)
        {
            GameManager gameManager = GameObject.FindGameObjectWithTag(GameManager.GameManagerTag).GetComponent<GameManager>();
            gameManager.OnCollectCrystal(this);

            ShowDisappearEffect();
        }

        /// <summary>
        /// Shows the sprites, plays the idle particles and stops any collision particles left over
        /// from an earlier pickup.
        /// </summary>
        [BitStrap.Button]
        void ShowIdleEffect()
        {
            if (sprites != null)
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].enabled = true;
                }
            }
            if (effects != null)
            {
                for (int i = 0; i < effects.Length; i++)
                {
                    effects[i].Play();
                }
            }

            if (collisionEffects != null)
            {
                for (int i = 0; i < collisionEffects.Length; i++)
                {
                    collisionEffects[i].Stop();
                }
            }
        }

        /// <summary>
        /// Stop(true) also stops child particle systems.
        /// </summary>
        [BitStrap.Button]
        void ShowDisappearEffect()
        {
            if (sprites != null)
            {
                for (int i = 0; i < sprites.Length; i++)
                {
                    sprites[i].enabled = false;
                }
            }
            if (effects != null)
            {
                for (int i = 0; i < effects.Length; i++)
                {
                    effects[i].Stop(true);
                }
            }

            if (collisionEffects != null)
            {
                for (int i = 0; i < collisionEffects.Length; i++)
                {
                    collisionEffects[i].Play();
                }
            }

        }
    }
}
