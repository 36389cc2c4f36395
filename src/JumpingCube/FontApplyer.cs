/*
 * Puts a FontSettings style on the Text beside it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace JumpingCube
{
    public class FontApplyer : MonoBehaviour
    {
        public void UpdateStyle(FontSettings settings)
        {
            Text text = GetComponent<Text>();
            text.font = settings.font;
            text.fontSize = settings.fontSize;
            text.color = settings.color;
        }
    }
}
