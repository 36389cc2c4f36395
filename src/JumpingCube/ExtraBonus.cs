/*
 * A reward handed to the player: crystals, a level or a skin, named by the field that matches its
 * type. None gives nothing.
 */
using System;

namespace JumpingCube
{
    [Serializable]
    public class ExtraBonus
    {
        public enum BonusType
        {
            None,
            Crystal,
            Level,
            Skin
        }

        public BonusType bonusType;
        public int crystal;
        public string levelName;
        public string skinName;
    }
}
