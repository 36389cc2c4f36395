/*
 * Scales the object to cover the visible area at its own depth, with a 10% margin, when it starts
 * or when triggered from the inspector button.
 */
using UnityEngine;

namespace JumpingCube
{
    public class FitBackgroundSize : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
            AdjustSize();
        }

        [BitStrap.Button]
        public void AdjustSize()
        {
            Vector3 bottomLeft = ScreenManager.GetBottomLeft(transform.localPosition.z);
            Vector3 topRight = ScreenManager.GetTopRight(transform.localPosition.z);

            float screenWidth = topRight.x - bottomLeft.x;
            float screenHeight = topRight.y - bottomLeft.y;

            // The 1.1 factor makes the background slightly larger than the screen, so no edges
            // show. It assumes a mesh of 1×1 units.
            transform.localScale = new Vector3(screenWidth * 1.1f, screenHeight * 1.1f, 1f);
        }
    }
}
