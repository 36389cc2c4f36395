/*
 * Each frame, maps how far the player has travelled toward the goal onto two curves, and feeds the
 * results to a GrayPosition as its start and offset.
 */
using UnityEngine;

namespace JumpingCube
{
    public class ControlGrayByPlayerPosition : MonoBehaviour
    {
        public GameManager gm;
        public GrayPosition gray;
        public Transform goal;
        public AnimationCurve grayCurve;
        public AnimationCurve grayOffsetCurve;

        Transform target;

        /// <summary>
        /// Reads the player's transform once, so a player rebuilt later is not followed.
        /// </summary>
        void Start()
        {
            target = gm.GetPlayer().transform;
        }

        /// <summary>
        /// Progress is the player's X divided by the goal's X, assuming the level starts near x =
        /// 0. A player at x 30 with the goal at x 120 samples the curve at 0.25. A goal at x = 0
        /// divides by zero.
        /// </summary>
        float GetGrayStart()
        {
            if (target == null || goal == null)
            {
                return grayCurve.Evaluate(0);
            }

            return grayCurve.Evaluate(target.position.x / goal.position.x);
        }

        float GetGrayOffset()
        {
            if (target == null || goal == null)
            {
                return grayOffsetCurve.Evaluate(0);
            }

            return grayOffsetCurve.Evaluate(target.position.x / goal.position.x);
        }

        void Update()
        {
            gray.SetGrayStart(GetGrayStart());
            gray.SetGrayOffset(GetGrayOffset());
        }

    }
}
