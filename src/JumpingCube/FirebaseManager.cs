/*
 * Sends game analytics events to Firebase Analytics through one persistent singleton. On Awake the
 * first instance starts Firebase's asynchronous dependency check and stores its result. Until that
 * check reports Available, every Log method returns without sending, so events raised early in
 * startup are lost. Most methods build the event name by appending a level or skin name to a fixed
 * prefix, so "play_level_" plus "L1" becomes "play_level_L1".
 */
using UnityEngine;
using Firebase.Analytics;

namespace JumpingCube
{
    public class FirebaseManager : MonoBehaviour
    {
        private static FirebaseManager _Instance;
        public static FirebaseManager Instance
        {
            get => _Instance;
        }

        /// <summary>
        /// Starts as UnavailableOther so IsReady stays false until the check in Init completes.
        /// </summary>
        private Firebase.DependencyStatus dependencyStatus = Firebase.DependencyStatus.UnavailableOther;

        private void Awake()
        {
            if (_Instance == null)
            {
                _Instance = this;
                Init();

                DontDestroyOnLoad(this);
            }
            else
            {
                Destroy(gameObject);
            }
        }

        private void OnDestroy()
        {
            if (_Instance == this)
            { _Instance = null; }
        }

        private void Init()
        {
            // The continuation runs when the check finishes, possibly off the main thread; it only
            // stores the status and logs it.
            Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                dependencyStatus = task.Result;
                if (dependencyStatus == Firebase.DependencyStatus.Available)
                {
                    Debug.Log("Init Firebase OK");
                }
                else
                {
                    Debug.LogError(
                      "Could not resolve all Firebase dependencies: " + dependencyStatus);
                }
            });
        }

        public void LogUnlockLevel(string levelName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("unlock_level_" + levelName);
        }

        public void LogPurchaseLevel(string levelName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("purchase_level_" + levelName);
        }

        public void LogUnlockSkin(string skinName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("unlock_skin_" + skinName);
        }

        public void LogPurchaseSkin(string skinName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("purchase_skin_" + skinName);
        }

        public void LogUseSkin(string skinName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("use_skin_" + skinName);
        }

        public void LogTryLevel(string levelName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("try_level_" + levelName);
        }

        public void LogFinishReward()
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("finish_reward");
        }

        public void LogEarnExtraCrystalFromFinishReward(int crystal)
        {
            if (!IsReady())
            { return; }

            // Unlike the per-name events, this one has a fixed name and carries the amount as an
            // integer "crystal" parameter.
            FirebaseAnalytics.LogEvent("extra_crystal", "crystal", crystal);
        }

        public void LogClearReward(string levelName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("clear_level_" + levelName);
        }

        public void LogPlayLevel(string levelName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("play_level_" + levelName);
        }

        public void LogFinishLevel(string levelName, int collected, float collectRate)
        {
            if (!IsReady())
            { return; }

            // The only event with several parameters: crystals collected and the collection rate,
            // attached to a per-level event name.
            FirebaseAnalytics.LogEvent(
                "finish_level_" + levelName,
              new Parameter("crystal_collected", collected),
              new Parameter("collect_rate", collectRate)
            );
        }

        public void LogFailLevel(string levelName)
        {
            if (!IsReady())
            { return; }

            FirebaseAnalytics.LogEvent("fail_level_" + levelName);
        }

        /// <summary>
        /// Gate checked first by every Log method.
        /// </summary>
        private bool IsReady()
        {
            return dependencyStatus == Firebase.DependencyStatus.Available;
        }
    }
}
