/*
 * Holds the player's saved progress (tutorial flags, spendable crystals, per-level records and
 * skin lists) and exposes it through static methods. Every method goes through GetData, which
 * returns the cached instance, else parses the JSON file via DataManager, else builds defaults
 * from AppManager's default level and skin lists. Methods that change data edit the cached object
 * and then call Save, which writes the whole object back as JSON; several also send Firebase
 * events. Levels are matched by name, and a level with no record counts as unavailable.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace JumpingCube
{
    [Serializable]
    public class PlayerData
    {
        /// <summary>
        /// Per-level record found by levelName through GetLevelProgress; the Record methods update
        /// its counters.
        /// </summary>
        [Serializable]
        public class LevelProgress
        {
            public string levelName;
            public bool unlock;
            public int maxCrystal = 0;

            public int playTimes = 0;
            public int tryTimes = 0;
            public int successTimes = 0;
            public int failTimes = 0;
            public int crystalCollected = 0;
        }

        private const string fileName = "jc.data";
        private const int defaultCrystal = 0;

        /// <summary>
        /// Filled by the first GetData call; every static method then shares this one object for
        /// the rest of the session.
        /// </summary>
        private static PlayerData _data;

        /// <summary>
        /// Stored as int: only 1 reads as finished, any other value as not finished.
        /// </summary>
        public int tutorialFinished;
        public int tutorialJumpFinished;
        public int crystal; // total crystal the player can use for unlock new levels, not current crystal got in level
        public LevelProgress[] levels;

        public string currentSkin;
        public string[] unlockedSkins;
        public string[] usedSkins;

        private static bool HasSaveFile()
        {
            return DataManager.HasFile(fileName);
        }

        private static PlayerData GetData()
        {
            // 1. load data from cache
            if (_data != null)
            { return _data; }

            // 2. load data from data file
            if (DataManager.HasFile(fileName))
            {
                string json = DataManager.LoadTextFile(fileName);

                // A parse failure falls back to default data in memory; the unreadable file stays
                // on disk until the next Save overwrites it.
                try
                {
                    _data = JsonUtility.FromJson<PlayerData>(json);
                    return _data;
                }
                catch (Exception e)
                {
                    Debug.LogError("Can't parse text file to PlayerData. " + e);
                    Debug.Log(json);

                    _data = CreateDefaultData();
                    return _data;
                }
            }

            // 3.create data
            _data = CreateDefaultData();
            return _data;
        }

        /// <summary>
        /// Does nothing before any data has been loaded, since there is no cached object to write.
        /// </summary>
        public static void Save()
        {
            if (_data == null)
            { return; }

            string json = JsonUtility.ToJson(_data);
            DataManager.SaveTextFile(json, fileName);
        }

        public static int GetTotalCrystal()
        {
            PlayerData data = GetData();
            return data.crystal;
        }

        public static void UnlockLevel(LevelInfo levelInfo, bool isFree = false)
        {
            PlayerData data = GetData();

            // 1. basic checking
            if (!isFree)
            {
                // With 50 crystals and unlockRequire 30 the player is left with 20; with 20
                // crystals the method returns without logging, adding or saving. Paid unlocks log
                // an unlock and a purchase event, free ones only the unlock.
                if (data.crystal < levelInfo.unlockRequire)
                { return; }
                data.crystal -= levelInfo.unlockRequire;

                FirebaseManager.Instance.LogUnlockLevel(levelInfo.levelName);
                FirebaseManager.Instance.LogPurchaseLevel(levelInfo.levelName);
            }
            else
            {
                FirebaseManager.Instance.LogUnlockLevel(levelInfo.levelName);
            }

            // 2. update data
            LevelProgress newLevelData = new LevelProgress();
            // The new record is appended unlocked with zeroed counters. The array is not searched
            // first, and GetLevelProgress returns the first record with a matching name.
            newLevelData.levelName = levelInfo.levelName;
            newLevelData.unlock = true;
            newLevelData.maxCrystal = 0;

            List<LevelProgress> newLevelDatas = new List<LevelProgress>(data.levels);
            newLevelDatas.Add(newLevelData);
            data.levels = newLevelDatas.ToArray();

            // 3. Save it!
            Save();
        }

        public static void UnlockSkin(SkinInfo skinInfo, bool isFree = false)
        {
            PlayerData data = GetData();

            // 1. basic checking
            if (!isFree)
            {
                // Same spending rule as UnlockLevel, then the skin name is appended to
                // unlockedSkins without a duplicate check.
                if (data.crystal < skinInfo.unlockRequire)
                { return; }
                data.crystal -= skinInfo.unlockRequire;

                FirebaseManager.Instance.LogUnlockSkin(skinInfo.skinName);
                FirebaseManager.Instance.LogPurchaseSkin(skinInfo.skinName);
            }
            else
            {
                FirebaseManager.Instance.LogUnlockSkin(skinInfo.skinName);
            }

            // 2. update data
            List<string> skinList = new List<string>(data.unlockedSkins);
            skinList.Add(skinInfo.skinName);
            data.unlockedSkins = skinList.ToArray();

            // 3. Save it!
            Save();
        }

        /// <summary>
        /// Lists every record's name in stored order without looking at its unlock flag.
        /// </summary>
        public static string[] GetAllAvailableLevels()
        {
            PlayerData data = GetData();

            string[] availableLevels = new string[data.levels.Length];
            for (int i = 0; i < data.levels.Length; ++i)
            {
                availableLevels[i] = data.levels[i].levelName;
            }

            return availableLevels;
        }

        public static bool IsLevelAvailable(string levelName)
        {
            PlayerData data = GetData();
            LevelProgress levelProgress = data.GetLevelProgress(levelName);

            if (levelProgress == null)
            { return false; }

            return levelProgress.unlock;
        }

        /// <summary>
        /// New only while the level has a record and playTimes is zero or less; unknown names
        /// return false.
        /// </summary>
        public static bool IsNewLevel(string levelName)
        {
            PlayerData data = GetData();
            LevelProgress levelProgress = data.GetLevelProgress(levelName);

            if (levelProgress == null)
            { return false; }

            return levelProgress.playTimes <= 0;
        }

        public static bool IsSkinAvailable(string skinName)
        {
            PlayerData data = GetData();

            return Array.IndexOf(data.unlockedSkins, skinName) >= 0;
        }

        /// <summary>
        /// A skin is new when it is unlocked but has never been passed to SetCurrentSkin; locked
        /// skins return false.
        /// </summary>
        public static bool IsNewSkin(string skinName)
        {
            PlayerData data = GetData();

            if (Array.IndexOf(data.unlockedSkins, skinName) >= 0)
            { return Array.IndexOf(data.usedSkins, skinName) < 0; }

            return false;
        }

        /// <summary>
        /// Selecting a skin also marks it used, which ends its IsNewSkin state; the name is stored
        /// even if it is not in unlockedSkins.
        /// </summary>
        public static void SetCurrentSkin(string skinName)
        {
            PlayerData data = GetData();
            data.currentSkin = skinName;

            List<string> skinList = new List<string>(data.usedSkins);
            if (!skinList.Contains(skinName))
            {
                skinList.Add(skinName);
                data.usedSkins = skinList.ToArray();
            }

            Save();
        }

        public static int MaxCrystalCollected(string levelName)
        {
            PlayerData data = GetData();
            LevelProgress levelProgress = data.GetLevelProgress(levelName);

            if (levelProgress == null || !levelProgress.unlock)
            { return 0; }

            return levelProgress.maxCrystal;
        }

        /// <summary>
        /// A level with no record is treated as a trial: only the try event is logged, and nothing
        /// is counted or saved. A known level logs a play event and increments playTimes whatever
        /// its unlock flag.
        /// </summary>
        public static void RecordPlayLevel(string levelName)
        {
            PlayerData data = GetData();
            LevelProgress levelProgress = data.GetLevelProgress(levelName);

            if (levelProgress == null)
            {
                // try-level mode
                FirebaseManager.Instance.LogTryLevel(levelName);
                return;
            }
            else
            {
                FirebaseManager.Instance.LogPlayLevel(levelName);
            }

            ++levelProgress.playTimes;
            Save();
        }

        /// <summary>
        /// Ignored for unknown or locked levels. Otherwise crystals go to both the spendable total
        /// and the level's lifetime total, and maxCrystal keeps the best single run: runs of 12
        /// then 8 leave maxCrystal 12 and crystalCollected 20.
        /// </summary>
        public static void RecordFinishLevel(string levelName, int crystalCollected, float collectRate)
        {
            PlayerData data = GetData();
            LevelProgress levelProgress = data.GetLevelProgress(levelName);

            if (levelProgress == null || !levelProgress.unlock)
            { return; }

            FirebaseManager.Instance.LogFinishLevel(levelName, crystalCollected, collectRate);

            data.crystal += crystalCollected;
            ++levelProgress.successTimes;
            levelProgress.crystalCollected += crystalCollected;
            if (crystalCollected > levelProgress.maxCrystal)
            { levelProgress.maxCrystal = crystalCollected; }

            Save();
        }

        public static void RecordFailLevel(string levelName)
        {
            PlayerData data = GetData();
            LevelProgress levelProgress = data.GetLevelProgress(levelName);

            if (levelProgress == null || !levelProgress.unlock)
            { return; }

            FirebaseManager.Instance.LogFailLevel(levelName);

            ++levelProgress.failTimes;
            Save();
        }

        /// <summary>
        /// Zero and negative amounts are ignored, so this can only add crystals.
        /// </summary>
        public static void EarnExtraCrystal(int crystal)
        {
            if (crystal <= 0)
            { return; }

            PlayerData data = GetData();
            data.crystal += crystal;

            Save();
        }

        public static string GetCurrentSkinName()
        {
            PlayerData data = GetData();
            return data.currentSkin;
        }

        public static bool IsTutorialFinished()
        {
            PlayerData data = GetData();
            return data.tutorialFinished == 1;
        }

        public static void FinishTutorial()
        {
            PlayerData data = GetData();
            data.tutorialFinished = 1;
            Save();
        }

        public static bool IsTutorialJumpFinished()
        {
            PlayerData data = GetData();
            return data.tutorialJumpFinished == 1;
        }

        public static void FinishTutorialJump()
        {
            PlayerData data = GetData();
            data.tutorialJumpFinished = 1;
            Save();
        }

        /// <summary>
        /// First-run data: the starting crystal count, one unlocked record per name in
        /// AppManager.DefaultLevels, and every default skin unlocked, with the first selected and
        /// marked used. DefaultSkins must therefore have at least one entry.
        /// </summary>
        private static PlayerData CreateDefaultData()
        {
            Debug.Log("Create default data");

            PlayerData data = new PlayerData();

            data.crystal = defaultCrystal;

            data.levels = new PlayerData.LevelProgress[AppManager.DefaultLevels.Length];
            for (int i = 0; i < AppManager.DefaultLevels.Length; ++i)
            {
                data.levels[i] = new PlayerData.LevelProgress();
                data.levels[i].levelName = AppManager.DefaultLevels[i];
                data.levels[i].unlock = true;
                data.levels[i].maxCrystal = 0;
            }

            data.currentSkin = AppManager.DefaultSkins[0];
            data.unlockedSkins = new string[AppManager.DefaultSkins.Length];
            data.usedSkins = new string[1];
            data.usedSkins[0] = data.currentSkin;
            for (int i = 0; i < AppManager.DefaultSkins.Length; ++i)
            {
                data.unlockedSkins[i] = AppManager.DefaultSkins[i];
            }

            return data;
        }

        /// <summary>
        /// Returns the first record whose name matches, or null when none matches or levels is
        /// missing.
        /// </summary>
        public LevelProgress GetLevelProgress(string levelName)
        {
            if (this.levels == null)
            {
                Debug.LogError("levels in save file should never be null");
                return null;
            }

            return Array.Find(this.levels, delegate (LevelProgress x) {
                return x.levelName == levelName;
            });
        }
    }
}
