/*
 * Applies its configured ColorChangeInfo to a ColorOverlay when ChangeColor is called, for example
 * from an inspector event.
 */
using UnityEngine;

namespace JumpingCube
{
    public class TriggerChangeColor : MonoBehaviour
    {
        public ColorOverlay colorOverlay;
        public ColorChangeInfo changeInfo;

        public void ChangeColor()
        {
            colorOverlay.ChangeColor(changeInfo);
        }
    }
}
