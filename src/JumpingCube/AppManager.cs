/*
 * Holds the game-wide configuration and session state as a single ScriptableObject asset. It
 * lazily spawns the player from the currently selected skin. It looks up level and skin
 * definitions by name and remembers the level last started from the menu. It also rolls random
 * rewards. RecordPlayLevel must run before RecordFinishLevel, because results are only stored once
 * a level has been recorded. Reward rolls compare the configured rate table against PlayerData, so
 * a level or skin the player already owns is never handed out again.
 */
using System.Collections.Generic;
using UnityEngine;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "AppManager", menuName = "JumpingCube/AppManager")]
    public class AppManager: ScriptableObject, IPlayerReference
    {
        public const string MenuSceneName = "Main";

        /// <summary>
        /// Names the player owns without buying anything; other code can read these because they
        /// are public and static.
        /// </summary>
        public static readonly string[] DefaultLevels = new string[] { "Desert", "BarnDance" };
        public static readonly string[] DefaultSkins = new string[] { "DefaultSkin" };


        /// <summary>
        /// Crystal amount handed out by GetClearBonus.
        /// </summary>
        [SerializeField] int clearReward = 50;

        /// <summary>
        /// Weighted reward table: each rate is a slice of a 0–100 roll, and extraBonusFall is
        /// returned when no slice is hit or the chosen kind has nothing left to give.
        /// </summary>
        [SerializeField] ExtraBonusRate[] extraBonusRates;
        [SerializeField] ExtraBonus extraBonusFall;
        [SerializeField] LevelInfo[] allLevels;
        [SerializeField] SkinInfo[] allSkins;

        [TextArea]
        public string teamInfo;

        /// <summary>
        /// Created on first GetPlayer call and reused until RebuildPlayer destroys it.
        /// </summary>
        Player player;
        /// <summary>
        /// Set by RecordPlayLevel and emptied in OnEnable; having data means the current level was
        /// started from the menu.
        /// </summary>
        LastPlayedData lastPlayedData;

        /// <summary>
        /// Builds the player from the current skin's prefab (the default skin's when the current one
        /// is missing) and hands the skin's tail and hit-ground effects to it, so a skin change only
        /// shows after RebuildPlayer.
        /// </summary>
        public Player GetPlayer()
        {
            if (player == null)
            {
                SkinInfo skin = GetSkinInfo(PlayerData.GetCurrentSkinName());

                if (skin == null)
                {
                    Debug.Log("can't find skin info: " + PlayerData.GetCurrentSkinName());
                    skin = GetSkinInfo(DefaultSkins[0]);
                }

                player = GameObject.Instantiate(skin.playerPrefab).GetComponent<Player>();
                
                player.InitEffects(skin.tailEffect.gameObject, skin.hitGroundEffect.gameObject);
            }
            return player;
        }

        /// <summary>
        /// The old player is deactivated before Destroy because Destroy only takes effect at the
        /// end of the frame; until then the old object stays in the scene. The player field is
        /// cleared so GetPlayer creates a fresh one from the current skin.
        /// </summary>
        public Player RebuildPlayer()
        {
            if (player != null)
            {
                player.gameObject.SetActive(false);
                GameObject.Destroy(player.gameObject);
                player = null;
            }

            return GetPlayer();
        }

        public PlayerSetting GetPlayerSetting()
        {
            return GetPlayer().playerSetting;
        }

        /// <summary>
        /// Returns null when no entry has that name; with duplicate names the first entry wins.
        /// </summary>
        public LevelInfo GetLevelInfo(string levelName)
        {
            return System.Array.Find(allLevels, (LevelInfo x) => x.levelName == levelName);
        }

        public SkinInfo GetSkinInfo(string skinName)
        {
            return System.Array.Find(allSkins, (SkinInfo x) => x.skinName == skinName);
        }

        public SkinInfo[] GetAllSkins()
        {
            return allSkins;
        }

        /// <summary>
        /// Stores the level both in the session data and in persistent PlayerData.
        /// </summary>
        public void RecordPlayLevel(LevelInfo levelInfo)
        {
            lastPlayedData.Save(levelInfo);

            PlayerData.RecordPlayLevel(levelInfo.levelName);
        }

        /// <summary>
        /// Does nothing when no level was recorded through RecordPlayLevel, so results of a level
        /// not started from the menu are dropped.
        /// </summary>
        public void RecordFinishLevel(int crystalCollected, bool succeed)
        {
            if (!lastPlayedData.HasData())
            {
                return;
            }
            lastPlayedData.succeed = succeed;
            lastPlayedData.crystalCollected = crystalCollected;
        }

        public ref LastPlayedData GetLastPlayedData()
        {
            return ref lastPlayedData;
        }

        public bool IsRunningFromMenu()
        {
            return lastPlayedData.HasData();
        }

        public ExtraBonus GetClearBonus()
        {
            ExtraBonus bonus = new ExtraBonus() {
                bonusType = ExtraBonus.BonusType.Crystal,
                crystal = clearReward
            };
            return bonus;
        }

        /// <summary>
        /// The roll picks a reward kind from the table. Level and Skin entries are templates: the
        /// actual name is drawn at random from what the player does not yet own. If everything is
        /// owned, the fallback is returned instead. Any other kind is returned as configured.
        /// </summary>
        public ExtraBonus GetExtraBonus()
        {
            int index = GetRandomBonusIndex();
            ExtraBonus reward = new ExtraBonus();

            if (index < 0)
            {
                return extraBonusFall;
            }

            ExtraBonusRate bonusRate = extraBonusRates[index];

            if (bonusRate.bonus.bonusType == ExtraBonus.BonusType.Level)
            {
                List<string> notOwnLevels = GetNotOwnedLevels();
                if (notOwnLevels.Count == 0)
                {
                    reward = extraBonusFall;
                }
                else
                {
                    reward.bonusType = ExtraBonus.BonusType.Level;
                    reward.levelName = notOwnLevels[UnityEngine.Random.Range(0, notOwnLevels.Count)];
                }
            }
            else if (bonusRate.bonus.bonusType == ExtraBonus.BonusType.Skin)
            {
                List<string> notOwnSkins = GetNotOwnedSkins();
                if (notOwnSkins.Count == 0)
                {
                    reward = extraBonusFall;
                }
                else
                {
                    reward.bonusType = ExtraBonus.BonusType.Skin;
                    reward.skinName = notOwnSkins[UnityEngine.Random.Range(0, notOwnSkins.Count)];
                }
            }
            else
            {
                reward = bonusRate.bonus;
            }

            return reward;
        }

        /// <summary>
        /// Keeps a running sum of rates and returns the first index whose cumulative total reaches
        /// the roll; each positive rate is added once, just before its own comparison. For rates
        /// 50, 0, 30 and a roll of 70: at i=0 the sum is 50 and 70 is above it; i=1 is skipped;
        /// at i=2 the sum is 80 and 70 fits, so 2 is returned. Entries with a rate of zero or less
        /// are never returned. A roll above the total of all rates gives -1, which the caller
        /// treats as the fallback.
        /// </summary>
        int GetRandomBonusIndex()
        {
            float rand = UnityEngine.Random.Range(0f, 100f);
            float sum = 0f;

            for (int i = 0; i < extraBonusRates.Length; i++)
            {
                if (extraBonusRates[i].rate <= 0f)
                {
                    continue;
                }

                sum += extraBonusRates[i].rate;
                if (rand <= sum)
                {
                    return i;
                }
            }

            return -1;
        }

        /// <summary>
        /// ScriptableObject assets are enabled when loaded, so each session starts with no recorded
        /// level.
        /// </summary>
        void OnEnable()
        {
            lastPlayedData.Clear();
        }

        /// <summary>
        /// Lists the names in allLevels that PlayerData does not report as available.
        /// </summary>
        List<string> GetNotOwnedLevels()
        {
            string[] allAvailable = PlayerData.GetAllAvailableLevels();
            List<string> notOwned = new List<string>();

            for (int i = 0; i < allLevels.Length; i++)
            {
                if (System.Array.IndexOf(allAvailable, allLevels[i].levelName) < 0)
                {
                    notOwned.Add(allLevels[i].levelName);
                }
            }

            return notOwned;
        }

        /// <summary>
        /// Same idea as GetNotOwnedLevels, but asks PlayerData about each skin one by one.
        /// </summary>
        List<string> GetNotOwnedSkins()
        {
            List<string> notOwned = new List<string>();
            
            for (int i = 0; i < allSkins.Length; i++)
            {
                if (!PlayerData.IsSkinAvailable(allSkins[i].skinName))
                {
                    notOwned.Add(allSkins[i].skinName);
                }
            }

            return notOwned;
        }

        public void GetALotOfCrystal()
        {
            PlayerData.EarnExtraCrystal(10000);
        }
    }
}
