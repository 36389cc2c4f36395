/*
 * Value type recording the last played level, whether it succeeded and its crystal count. HasData
 * is true only while a LevelInfo is set, and Save starts a fresh record as failed with zero
 * crystals.
 */
namespace JumpingCube
{
    public struct LastPlayedData
    {
        public LevelInfo levelInfo;
        public bool succeed;
        public int crystalCollected;

        public void Save(LevelInfo levelInfo)
        {
            this.levelInfo = levelInfo;
            succeed = false;
            crystalCollected = 0;
        }
        public bool HasData()
        {
            return levelInfo != null;
        }
        public void Clear()
        {
            levelInfo = null;
            succeed = false;
            crystalCollected = 0;
        }
    }
}
