/*
 * One entry of the reward table: the bonus and the slice of the 0-100 roll that picks it.
 */
using System;

namespace JumpingCube
{
    [Serializable]
    public class ExtraBonusRate
    {
        public float rate;
        public ExtraBonus bonus;
    }
}
