/*
 * A text style (font, size and color) shared by the texts that a FontApplyer styles.
 */
using UnityEngine;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "FontSettings", menuName = "JumpingCube/FontSettings")]
    public class FontSettings : ScriptableObject
    {
        public Font font;
        public int fontSize;
        public Color color;
    }
}
