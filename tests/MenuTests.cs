/*
 * The menu scene "Main", driven from the boot scene through clicks,
 * swipes and keys, and the rules beneath it: the reward roll, unlocking with too few crystals or
 * for free, results of a level not owned, and the reward dialog's text and locked buttons.
 */
using System.Reflection;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace JumpingCube.Tests
{
    /// <summary>
    /// Many tests start with StartMenu, so the boot scene, the managers and the "Main" menu are set
    /// up as at app start.
    /// </summary>
    public class MenuTests : GameTest
    {
        static string Scene => SceneManager.GetActiveScene().name;

        static string Text(string name) => Find<Text>(name).text;

        /// <summary>
        /// This is the third entry of Assets.levels. The tests below treat it as locked at first,
        /// with a cost of 100.
        /// </summary>
        static LevelInfo Volcano => Assets.levels[2];

        static AudioSource MenuMusic => Find<AudioSource>("MenuMusic");

        static PlayerData.LevelProgress Progress(string level)
        {
            // This reads PlayerData's private static _data directly. NewSession leaves that field
            // null, and GetLevelProgress on null throws a NullReferenceException, so PlayerData
            // must have been used since then.
            var data = (PlayerData)typeof(PlayerData).GetField("_data", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            return data.GetLevelProgress(level);
        }

        static void SetRates(ExtraBonus fall, params (float rate, ExtraBonus bonus)[] rates)
        {
            // This replaces the app manager's private rates and fallback.
            // RewardRoll_SkipsZeroRatesAndFallsBackOnMissOrWhenAllOwned shows the fallback is the
            // bonus returned when a roll misses.
            Host.Set(Assets.appManager, "extraBonusRates", rates.Select(r => new ExtraBonusRate { rate = r.rate, bonus = r.bonus }).ToArray());
            Host.Set(Assets.appManager, "extraBonusFall", fall);
        }

        static ExtraBonus Crystals(int count) => new ExtraBonus { bonusType = ExtraBonus.BonusType.Crystal, crystal = count };

        /// <summary>Starts the level from its button in the menu and waits for its finish-reward video request.</summary>
        static GameManager PlayFromMenu(int index)
        {
            string level = Assets.levels[index].levelName;
            // Each level is 400 units of drag, so index 0 drags nothing and index 2 drags -800,
            // the same as SelectVolcano. The 0.2-second wait lets the scroll settle before the
            // click.
            Host.Drag(Find("LevelScroll"), -400f * index);
            Host.Wait(0.2f);
            Click(level);
            WaitFor(() => Scene == level);
            // The level counts as ready once its finish-reward ad request is logged.
            WaitFor(() => Logged("Load AD FinishReward"));
            return Find<GameManager>("GameManager");
        }

        static void BackToMenu(Action end)
        {
            end();
            // The wait is WaitFor's default of at most 600 frames.
            WaitFor(() => Scene == "Main");
        }

        static void SelectVolcano()
        {
            Host.Drag(Find("LevelScroll"), -800f);
            Host.Wait(0.2f);
            Click("Volcano");
        }

        [Fact]
        public void BootLoadsMenuAndKeepsManagers()
        {
            StartMenu();

            // After boot, Main is active and "Loader" is gone, while the AdMob and Firebase
            // managers stay active.
            Assert.Equal("Main", Scene);
            Assert.Null(Host.Find("Loader"));
            Assert.True(AdMobManager.Instance.gameObject.activeInHierarchy);
            Assert.True(FirebaseManager.Instance.gameObject.activeInHierarchy);
            Assert.True(Logged("Init Firebase OK"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void MenuOpensWithRunningPlayerButtonsAndFadeIn()
        {
            // Crystals are earned before boot, so the menu reads 1500 at start and shows it with a
            // thousands separator as "1,500".
            PlayerData.EarnExtraCrystal(1500);
            StartMenu();

            Player player = Host.FindAll<Player>().Single();
            Assert.Equal("DefaultSkinPlayer(Clone)", player.name);
            Assert.NotNull(player.GetComponent<LoopRunning>());
            float x = player.transform.position.x;
            Host.Step(2);
            Assert.NotEqual(x, player.transform.position.x);
            // The skin scroll has two child buttons, matching DefaultSkin and GoldSkin in the
            // other tests.
            Assert.Equal(2, Field<EasyScroll>(Find<MenuUIManager>("MenuManager"), "skinScroll").contentTransform.childCount);
            LevelButton[] buttons = Host.FindAll<LevelButton>();
            Assert.Equal("0/3", Text("DesertText"));
            Assert.True(buttons[0].newTag.activeSelf && !buttons[0].lockIcon.gameObject.activeSelf);
            Assert.True(!buttons[2].newTag.activeSelf && buttons[2].lockIcon.gameObject.activeSelf);
            // The cost is shown in the normal font colour because 1500 covers 100.
            // ConfirmDialog_TooFewCrystalsWarnsAndYesOnlyAnimates shows the warn colour with 99.
            Assert.Equal("100", Text("VolcanoText"));
            Assert.Equal(Assets.normalFont.color, Find<Text>("VolcanoText").color);
            Assert.Equal("1,500", Text("TotalCrystal"));
            Assert.True(Logged("Load AD TryReward") && Logged("Ad banner shown"));
            Assert.Equal(0f, Find<CanvasGroup>("Overlay").alpha);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void SwipeChangesColourThenLoopsPreviewMusicDrivingBars()
        {
            StartMenu();
            AudioSource music = MenuMusic;
            Assert.Equal(Assets.levels[0].demoAudioClip, music.clip);

            // The first swipe queues BarnDance's colour as _nextOverlay. The second reaches locked
            // Volcano, where _overlay becomes the disabled colour while the clip is still
            // unchanged.
            Host.Drag(Find("LevelScroll"), -400f);
            Host.Step();
            Assert.Equal(Assets.levels[1].colorInfo.targetTexture, Shader.GetGlobalTexture("_nextOverlay"));
            Host.Drag(Find("LevelScroll"), -400f);
            Host.Step();
            Assert.Equal(Assets.disabledColor.targetTexture, Shader.GetGlobalTexture("_overlay"));
            Assert.Equal(Assets.levels[0].demoAudioClip, music.clip);

            // Within 60 frames the clip switches to Volcano's preview, starting near 1 second.
            WaitFor(() => music.clip == Volcano.demoAudioClip, 1f);
            Assert.True(music.isPlaying && Math.Abs(music.time - 1f) < 0.05f);
            WaitFor(() => Find<SpriteRenderer>("BarHeight").size.y > 1.5f, 2f);
            WaitFor(() => Find("BarScale").transform.localScale.y > 1.5f, 2f);
            WaitFor(() => music.time > 4.8f, 4f);
            // The volume is taken from the curve one frame (1/60 s) before music.time. At 4.8
            // seconds that gives (4.8 − 0.0167 − 1) / 4, about 0.946.
            Assert.Equal(Volcano.volumeCurve.Evaluate((music.time - 1f / 60f - 1f) / 4f), music.volume, 2);
            Assert.True(music.volume < 0.9f);
            // Within 0.5 seconds the time falls back below 1.1 while the music keeps playing, so
            // the preview loops from about 1 second.
            WaitFor(() => music.time < 1.1f, 0.5f);
            Assert.True(music.isPlaying);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void ClickOnOwnedLevelRecordsPlayAndLoadsIt()
        {
            StartMenu();

            // Clicking BarnDance before scrolling to it leaves the menu in Main. Only after the
            // swipe does the click load it.
            Click("BarnDance");
            Assert.Equal("Main", Scene);
            Host.Drag(Find("LevelScroll"), -400f);
            Host.Wait(0.2f);
            Click("BarnDance");
            WaitFor(() => Scene == "BarnDance", 2f);

            Assert.True(Logged("Analytics event: use_skin_DefaultSkin"));
            Assert.True(Logged("Analytics event: play_level_BarnDance") && Logged("Ad banner hidden"));
            // The play is counted once and marked as running from the menu.
            Assert.Equal(1, Progress("BarnDance").playTimes);
            Assert.True(Assets.appManager.IsRunningFromMenu());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void UnlockLevelWithCrystals()
        {
            // 150 crystals cover Volcano's cost of 100, leaving "50" after the purchase.
            PlayerData.EarnExtraCrystal(150);
            StartMenu();

            SelectVolcano();
            Assert.NotNull(Host.Find("Try"));
            Click("Unlock");
            Assert.Equal("100", Text("Cost"));
            Assert.Equal(Assets.normalFont.color, Find<Text>("Cost").color);
            Click("Yes");
            Host.Step();

            Assert.True(PlayerData.IsLevelAvailable("Volcano"));
            Assert.Equal("50", Text("TotalCrystal"));
            // The unlocked level shows "0/2", its colour becomes the next overlay and the bonus
            // panel gets "Show".
            Assert.Equal("0/2", Text("VolcanoText"));
            Assert.True(Logged("Analytics event: purchase_level_Volcano"));
            Assert.Equal(Volcano.colorInfo.targetTexture, Shader.GetGlobalTexture("_nextOverlay"));
            Assert.Contains("Show", Find<Animator>("BonusPanel").triggers);
            Assert.Equal(Volcano.levelSprite, Find<Image>("LevelImage").sprite);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void TryLockedLevelByVideoRecordsNothing()
        {
            StartMenu();
            SelectVolcano();
            Click("Try");
            // The menu music is muted two frames after "Try".
            Host.Step(2);
            Assert.True(MenuMusic.mute);

            WaitFor(() => Scene == "Volcano", 3f);
            Assert.True(Logged("Reward: Try Volcano") && Logged("Analytics event: try_level_Volcano"));
            GameManager gm = Find<GameManager>("GameManager");
            // Collecting a crystal and finishing a level that is only being tried grants nothing.
            // Volcano stays locked, the total stays 0 and no reward dialog opens.
            gm.OnCollectCrystal(null);
            BackToMenu(gm.OnPlayerFinished);
            Host.Wait(2f);

            Assert.False(PlayerData.IsLevelAvailable("Volcano"));
            Assert.Equal(0, PlayerData.GetTotalCrystal());
            Assert.Null(Host.Find("RewardDialog"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void SkinPageBuyAndApplySkins()
        {
            // The 100 crystals are fully spent on GoldSkin, leaving 0.
            PlayerData.EarnExtraCrystal(100);
            StartMenu();

            Click("ToSkins");
            WaitFor(() => Host.Find("ToLevels") != null && Host.Find("LevelScroll") == null, 2f);
            SkinButton[] skins = Host.FindAll<SkinButton>();
            Host.Drag(Find("SkinScroll"), -400f);
            Host.Step();
            // nth 2 picks the second SkinButton clone after the scroll. The "Yes" click buys and
            // applies it, with the player replaced by the GoldSkin prefab.
            Click("SkinButton(Clone)", 2);
            Click("Yes");
            WaitFor(() => PlayerData.GetCurrentSkinName() == "GoldSkin", 4f);

            Player player = Host.FindAll<Player>().Single();
            Assert.Equal("GoldSkinPlayer(Clone)", player.name);
            Assert.NotNull(player.GetComponentInChildren<DefaultParticleTailEffect>());
            Assert.NotNull(player.GetComponentInChildren<DefaultHitGroundEffect>());
            Assert.True(skins[1].checkedIcon.activeSelf && !skins[0].checkedIcon.activeSelf);
            Assert.Equal(0, PlayerData.GetTotalCrystal());

            Host.Drag(Find("SkinScroll"), 400f);
            Host.Step();
            // The default skin is already owned, so a single click applies it without a confirm
            // dialog.
            Click("SkinButton(Clone)");
            Host.Step();
            Assert.Equal("DefaultSkin", PlayerData.GetCurrentSkinName());
            Assert.Equal("DefaultSkinPlayer(Clone)", Host.FindAll<Player>().Single().name);
            Assert.True(skins[0].checkedIcon.activeSelf && !skins[1].checkedIcon.activeSelf);
            Click("ToLevels");
            WaitFor(() => Host.Find("ToSkins") != null && Host.Find("SkinScroll") == null, 2f);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void TeamAndMusicAuthorInfo()
        {
            StartMenu();
            var dialogs = Find<CanvasGroup>("Dialogs");

            Click("TeamInfo");
            Assert.Equal(Assets.appManager.teamInfo, Text("InfoText"));
            Click("Close");
            // Close fades the dialogs to alpha 0 and stops them blocking raycasts within 1 second.
            WaitFor(() => !dialogs.blocksRaycasts && dialogs.alpha == 0f, 1f);
            Click("DesertInfo");
            Assert.Equal(Assets.levels[0].musicAuthorInfo, Text("InfoText"));
            Assert.True(dialogs.blocksRaycasts);
            // BarnDance has no info button, so Host.Find returns null.
            Assert.Null(Host.Find("BarnDanceInfo"));
            Click("Close");
            Host.Wait(0.2f);
            // Reopening 0.2 seconds after Close still leaves the dialog fully shown, blocking and
            // interactable one second later.
            Click("TeamInfo");
            Host.Wait(1f);
            Assert.True(dialogs.alpha == 1f && dialogs.blocksRaycasts && dialogs.interactable);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void FinishedLevelGivesCrystalsClearRewardAndVideoBonus()
        {
            PlayerData.FinishTutorialJump();
            StartMenu();
            GameManager gm = PlayFromMenu(0);
            // Three crystals on Desert give "3/3", a total of 3 and a best of 3.
            for (int i = 0; i < 3; i++)
            {
                gm.OnCollectCrystal(null);
            }
            BackToMenu(gm.OnPlayerFinished);
            WaitFor(() => Host.Find("RewardDialog") != null, 2f);

            Assert.Equal("3/3", Text("CrystalNum"));
            Assert.Equal(3, PlayerData.GetTotalCrystal());
            Assert.Equal(3, PlayerData.MaxCrystalCollected("Desert"));
            Button video = Find<Button>("Video");
            // The video button becomes clickable within 6 seconds. By then the total is 53, which
            // is the 3 collected plus 50 more.
            WaitFor(() => video.interactable, 6f);
            Assert.Contains("Click", Find<Animator>("CrystalNum").triggers);
            Assert.Equal(53, PlayerData.GetTotalCrystal());
            Assert.True(Logged("Analytics event: clear_level_Desert"));

            // A single Level rate of 100 makes the video's roll unlock Volcano. The total stays
            // 53.
            SetRates(Crystals(1), (100f, new ExtraBonus { bonusType = ExtraBonus.BonusType.Level }));
            Click("Video");
            WaitFor(() => PlayerData.IsLevelAvailable("Volcano"), 3f);
            Host.Step();
            Assert.Equal(Volcano.levelSprite, Find<Image>("LevelImage").sprite);
            Assert.True(Logged("Reward: Finish") && Logged("Analytics event: finish_reward"));
            WaitFor(() => Text("VolcanoText") == "0/2", 4f);
            Assert.Equal(53, PlayerData.GetTotalCrystal());
            var sound = Find<AudioSource>("Sound");
            Assert.Contains(Assets.shineShortSound, sound.oneShots);
            Assert.Contains(Assets.shineLongSound, sound.oneShots);
            Assert.False(Assets.appManager.IsRunningFromMenu());
            // Reloading Main and waiting 2 seconds leaves the total at 53, so reopening the menu
            // adds nothing.
            Host.LoadScene("Main");
            Host.Wait(2f);
            Assert.Equal(53, PlayerData.GetTotalCrystal());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void TutorialOnFirstRunClicksFirstLevel()
        {
            StartMenu();

            Click("Tutorial");
            Assert.True(PlayerData.IsTutorialFinished());
            WaitFor(() => Scene == "Desert", 2f);
            // NewSession drops the cached data. "Tutorial" being gone after reloading Main shows
            // the flag was read back from the save.
            NewSession();
            Host.LoadScene("Main");
            Host.Step();
            Assert.Null(Host.Find("Tutorial"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void EscapeMovesAppToBack()
        {
            StartMenu();
            Func<int> moves = () => Host.Log.Count(line => line.Contains("Android: com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack(True)"));

            // Escape on three consecutive frames logs one moveTaskToBack. After one frame without
            // a press, another Escape logs a second.
            for (int frame = 0; frame < 3; frame++)
            {
                Host.Key(KeyCode.Escape);
                Host.Step();
            }
            Assert.Equal(1, moves());
            Host.Step();
            Host.Key(KeyCode.Escape);
            Host.Step();

            Assert.Equal(2, moves());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void ClickPlaysClickSound()
        {
            StartMenu();

            Click("TeamInfo");

            // One menu click plays exactly one one-shot, the click sound.
            Assert.Equal(new[] { Assets.clickSound }, Find<AudioSource>("Sound").oneShots);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void RewardRoll_SkipsZeroRatesAndFallsBackOnMissOrWhenAllOwned()
        {
            StartMenu();
            AppManager app = Assets.appManager;
            Func<int, IEnumerable<ExtraBonus>> roll = count => Enumerable.Range(0, count).Select(_ => app.GetExtraBonus());

            SetRates(Crystals(99), (50f, Crystals(1)), (0f, Crystals(2)), (50f, Crystals(3)));
            // Over 400 rolls, only 1 and 3 appear, so the zero-rate entry is never chosen.
            Assert.Equal(new[] { 1, 3 }, roll(400).Select(b => b.crystal).Distinct().OrderBy(c => c));
            SetRates(Crystals(99), (10f, Crystals(1)));
            // With a single rate of 10, misses are possible, and the fallback of 99 appears among
            // 100 rolls.
            Assert.Contains(99, roll(100).Select(b => b.crystal));

            SetRates(Crystals(99), (50f, new ExtraBonus { bonusType = ExtraBonus.BonusType.Level }), (50f, new ExtraBonus { bonusType = ExtraBonus.BonusType.Skin }));
            // The Level and Skin bonuses resolve to Volcano and GoldSkin. Once both are owned,
            // every roll is the fallback.
            Assert.Equal(new[] { "GoldSkin", "Volcano" }, roll(100).Select(b => b.levelName ?? b.skinName).Distinct().OrderBy(n => n));
            PlayerData.UnlockLevel(Volcano, true);
            PlayerData.UnlockSkin(Assets.skins[1], true);
            Assert.All(roll(100), b => Assert.Equal(99, b.crystal));
        }

        [Fact]
        public void PlayerData_UnlockNeedsCrystalsUnlessFree_AndDropsResultsOfUnownedLevels()
        {
            PlayerData.EarnExtraCrystal(99);
            StartMenu();

            // 99 crystals are one short of the 100 each unlock costs here. A non-free unlock
            // changes nothing, and results for a level not owned are dropped without a finish
            // event.
            PlayerData.UnlockLevel(Volcano, false);
            PlayerData.UnlockSkin(Assets.skins[1], false);
            PlayerData.RecordFinishLevel("Volcano", 2, 1f);
            Assert.False(PlayerData.IsLevelAvailable("Volcano") || PlayerData.IsSkinAvailable("GoldSkin"));
            Assert.Equal(99, PlayerData.GetTotalCrystal());
            Assert.False(Logged("finish_level_Volcano"));

            // Free unlocks keep all 99 crystals, survive NewSession, and log unlock_ events but no
            // purchase_ events.
            PlayerData.UnlockLevel(Volcano, true);
            PlayerData.UnlockSkin(Assets.skins[1], true);
            NewSession();
            Assert.True(PlayerData.IsLevelAvailable("Volcano") && PlayerData.IsSkinAvailable("GoldSkin"));
            Assert.Equal(99, PlayerData.GetTotalCrystal());
            Assert.True(Logged("Analytics event: unlock_level_Volcano") && Logged("Analytics event: unlock_skin_GoldSkin"));
            Assert.False(Logged("purchase_"));
        }

        [Fact]
        public void ConfirmDialog_TooFewCrystalsWarnsAndYesOnlyAnimates()
        {
            PlayerData.EarnExtraCrystal(99);
            StartMenu();
            Assert.Equal(Assets.warnFont.color, Find<Text>("VolcanoText").color);

            SelectVolcano();
            Click("Unlock");
            Assert.Equal(Assets.warnFont.color, Find<Text>("Cost").color);
            Click("Yes");
            // With too few crystals, "Yes" only fires the "Click" trigger on the cost text. "No"
            // then closes the dialog with Volcano still locked.
            Assert.Equal(new[] { "Click" }, Find<Animator>("Cost").triggers);
            Click("No");
            WaitFor(() => !Find<CanvasGroup>("Dialogs").blocksRaycasts, 1f);

            Assert.False(PlayerData.IsLevelAvailable("Volcano"));
            Assert.Equal(99, PlayerData.GetTotalCrystal());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void Results_FailedLevelCountsAFail()
        {
            PlayerData.FinishTutorialJump();
            StartMenu();
            GameManager gm = PlayFromMenu(0);

            // Dying records one fail and logs fail_level_Desert. No reward dialog opens and no
            // crystals are granted.
            BackToMenu(gm.OnPlayerDie);
            Host.Wait(1.5f);

            Assert.Equal(1, Progress("Desert").failTimes);
            Assert.True(Logged("Analytics event: fail_level_Desert"));
            Assert.Null(Host.Find("RewardDialog"));
            Assert.Equal(0, PlayerData.GetTotalCrystal());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void RewardDialog_JustCountWhenOldBestIsTotal_ButtonsLockedUntilOpen_LeaveCloses()
        {
            PlayerData.FinishTutorialJump();
            StartMenu();
            // A best of 2 is recorded on BarnDance before play. This run's single crystal then
            // shows as a plain "1", and the best stays 2.
            PlayerData.RecordFinishLevel("BarnDance", 2, 1f);
            GameManager gm = PlayFromMenu(1);
            gm.OnCollectCrystal(null);
            BackToMenu(gm.OnPlayerFinished);
            WaitFor(() => Host.Find("RewardDialog") != null, 2f);
            Func<int> tryRequests = () => Host.Log.Count(line => line.Contains("Load AD TryReward"));
            int requests = tryRequests();

            Assert.Equal("1", Text("CrystalNum"));
            Button leave = Find<Button>("Leave");
            Assert.False(leave.interactable || Find<Button>("Video").interactable);
            // Clicking Leave while its button is not interactable makes no new TryReward request.
            Click("Leave");
            Assert.Equal(requests, tryRequests());
            WaitFor(() => leave.interactable, 1f);
            Click("Leave");
            WaitFor(() => !Find<CanvasGroup>("Dialogs").blocksRaycasts, 1f);

            // Leave, once enabled, closes the dialogs and makes exactly one TryReward request. The
            // total is 3, and CrystalNum gets no "Click" trigger, unlike the video bonus path.
            Assert.Equal(requests + 1, tryRequests());
            Assert.Equal(3, PlayerData.GetTotalCrystal());
            Assert.Equal(2, PlayerData.MaxCrystalCollected("BarnDance"));
            Assert.Empty(Find<Animator>("CrystalNum").triggers);
            Assert.Equal(0, Host.Errors);
        }
    }
}
