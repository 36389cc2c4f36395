/*
 * Tests of the audio analysis and band data, the saved data and the ad and analytics services,
 * on the example's scenes and assets; then the rules they rest on:
 * where Play(startSecond) lands, corrupt save files, analytics before readiness.
 */
using System.Text;
using AudioVisualizer;
using Example;
using UnityEngine;
using Xunit;

namespace JumpingCube.Tests
{
    /// <summary>
    /// Each test drives the game through the shared host: it loads a scene or starts the menu,
    /// advances time with Step or Wait (seconds), then checks public state, private fields read by
    /// name through Field, and log lines through Logged or Host.Log. Most tests end by asserting
    /// that Host.Errors is zero, so an error logged anywhere during the run fails them. Save files
    /// live under dataPath, and NewSession is expected to read them back, which is how persistence
    /// is checked.
    /// </summary>
    public class AudioDataServiceTests : GameTest
    {
        /// <summary>
        /// Writing true gives "yes" and false gives "no"; reading gives true only for exactly
        /// "yes", so any other stored string reads as false.
        /// </summary>
        sealed class YesNo : DataManager.IConverter<bool>
        {
            public bool FromString(string value) => value == "yes";

            public string ToString(bool data) => data ? "yes" : "no";
        }

        /// <summary>
        /// Array.IndexOf returns the first match, so on a tie the lowest band index wins; an empty
        /// array makes Max throw.
        /// </summary>
        static int ArgMax(float[] values) => Array.IndexOf(values, values.Max());

        /// <summary>
        /// Takes one column across the band arrays: element b of the result is bands[b][index], the
        /// values of every band at a single frame.
        /// </summary>
        static float[] Frame(float[][] bands, int index) => bands.Select(band => band[index]).ToArray();

        /// <summary>
        /// The expected list in AnalyticsLogsEachEventOnceReady follows this exact call order, so
        /// reordering these calls means reordering that list.
        /// </summary>
        static void LogEveryEvent(FirebaseManager analytics)
        {
            analytics.LogUnlockLevel("Volcano");
            analytics.LogPurchaseLevel("Volcano");
            analytics.LogUnlockSkin("GoldSkin");
            analytics.LogPurchaseSkin("GoldSkin");
            analytics.LogUseSkin("DefaultSkin");
            analytics.LogTryLevel("Volcano");
            analytics.LogFinishReward();
            analytics.LogEarnExtraCrystalFromFinishReward(20);
            analytics.LogClearReward("Desert");
            analytics.LogPlayLevel("Desert");
            analytics.LogFinishLevel("Desert", 3, 1f);
            analytics.LogFailLevel("Desert");
        }

        static string[] AnalyticsLines() => Host.Log.Where(line => line.StartsWith("Analytics event: ")).ToArray();

        /// <summary>
        /// buffer and decrease are the spectrum's own arrays, so reading them after Host.Step sees
        /// the new values; the before and step values are copied out first for that reason.
        /// </summary>
        [Fact]
        public void SpectrumLightsTheTonesBandAndBuffersFall()
        {
            Host.LoadScene("Desert");
            var spectrum = Find<AudioSpectrum>("Music");
            Call(spectrum, "StartSampling");
            Host.Wait(0.25f);
            Assert.Equal(3, ArgMax(spectrum.freqBand8));
            var buffer = Field<float[]>(spectrum, "freqBandBuffer8");
            var decrease = Field<float[]>(spectrum, "bufferDecrease");
            float before = buffer[3], step = decrease[3];
            // Once the band is below its buffer, the buffer falls by the previous decrease and the
            // decrease grows by a factor of 1.2: with a decrease of 0.01, the buffer drops by 0.01
            // and the decrease becomes 0.012.
            Host.Step();
            Assert.True(spectrum.freqBand8[3] < buffer[3]);
            Assert.Equal(before - step, buffer[3], 5);
            Assert.Equal(step * 1.2f, decrease[3], 5);
            // Each normalized band is the raw band divided by its running highest value, which
            // keeps it within 0 to 1.
            for (int i = 0; i < 8; i++)
            {
                Assert.Equal(spectrum.freqBand8[i] / spectrum.freqBandHighest8[i], spectrum.audioBand8[i], 5);
                Assert.InRange(spectrum.audioBand8[i], 0f, 1f);
                Assert.Equal(buffer[i] / spectrum.freqBandHighest8[i], spectrum.audioBandBuffer8[i], 5);
            }
            // After half a second more the loudest band has moved from 3 to 4.
            Host.Wait(0.5f);
            Assert.Equal(4, ArgMax(spectrum.freqBand8));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void BandDataPlaysPausesResumesStopsAndEndsByItself()
        {
            PlayerData.FinishTutorialJump();
            StartMenu();
            Host.LoadScene("Desert");
            var player = Find<AudioDataPlayer>("Music");
            var source = player.GetComponent<AudioSource>();
            var gm = Find<GameManager>("GameManager");
            AudioData desert = Assets.levels[0].demoAudioData, barn = Assets.levels[1].demoAudioData;
            Click("ClickToStart");
            // The range 29 to 32 allows for frame timing around the half second; audioBand8 must
            // then equal that frame's stored values element by element.
            Host.Wait(0.5f);
            int index = Field<int>(player, "frameIndex");
            Assert.InRange(index, 29, 32);
            Assert.Equal(Frame(desert.bands, index), player.audioBand8);
            // While paused for a full second, neither the player nor the audio source runs, and
            // the frame index does not move.
            gm.Pause();
            Host.Wait(1f);
            Assert.False(player.IsPlaying() || source.isPlaying);
            Assert.Equal(index, Field<int>(player, "frameIndex"));
            gm.Resume();
            Host.Step();
            Assert.True(player.IsPlaying() && source.isPlaying);
            // After resuming, the source's playback time must match the stored time of the current
            // frame within 0.02 s.
            Assert.Equal(source.time, desert.times[Field<int>(player, "frameIndex")], 0.02f);
            player.Stop();
            Assert.False(player.IsPlaying() || source.isPlaying);
            // The player is still running at 8.75 s and has stopped by 9.25 s, so this data ends
            // between those times without any Stop call.
            player.Play(8.5f);
            Host.Wait(0.25f);
            Assert.True(player.IsPlaying());
            Host.Wait(0.5f);
            Assert.False(player.IsPlaying());
            // ChangeData parks the index on the last frame of the new data; Call with "Play"
            // starts it again, reaching about frame 30 after 0.5 s.
            player.ChangeData(barn);
            Assert.Equal(barn.frames - 1, Field<int>(player, "frameIndex"));
            Call(player, "Play");
            Host.Wait(0.5f);
            index = Field<int>(player, "frameIndex");
            Assert.InRange(index, 29, 32);
            Assert.Equal(Frame(barn.bands, index), player.audioBand8);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void BandsAndFreqsViewTheSameArrays()
        {
            AudioData data = Assets.levels[0].demoAudioData;
            // After SetBandSize(10), the bands array no longer holds the band fields; only
            // CreateBands makes each bands[i] the same object as band i and each freqs[i] the same
            // as freq i.
            data.SetBandSize(10);
            Assert.NotSame(data.band0, data.bands[0]);
            data.CreateBands();
            Assert.Equal(new[] { data.band0, data.band1, data.band2, data.band3, data.band4, data.band5, data.band6, data.band7 }, data.bands, ReferenceEqualityComparer.Instance);
            Assert.Equal(new[] { data.freq0, data.freq1, data.freq2, data.freq3, data.freq4, data.freq5, data.freq6, data.freq7 }, data.freqs, ReferenceEqualityComparer.Instance);
            Assert.All(data.bands.Concat(data.freqs), array => Assert.Equal(10, array.Length));
            // Because the arrays are shared, a write through bands[2] shows in band2.
            data.bands[2][5] = 7f;
            Assert.Equal(7f, data.band2[5]);
            Assert.True(Logged("Create bands"));
        }

        [Fact]
        public void ProgressIsSavedAndReadOnTheNextStart()
        {
            string file = Path.Combine(dataPath, "jc.data");
            Assert.Equal(new[] { "Desert", "BarnDance" }, PlayerData.GetAllAvailableLevels());
            Assert.Equal("DefaultSkin", PlayerData.GetCurrentSkinName());
            Assert.Equal(0, PlayerData.GetTotalCrystal());
            // No file exists before the first change; EarnExtraCrystal and SetCurrentSkin write it
            // as Base64 of JSON text containing "crystal":40.
            Assert.False(File.Exists(file));
            PlayerData.EarnExtraCrystal(40);
            PlayerData.SetCurrentSkin("GoldSkin");
            Assert.Contains("\"crystal\":40", Encoding.UTF8.GetString(Convert.FromBase64String(File.ReadAllText(file))));
            NewSession();
            Assert.Equal(40, PlayerData.GetTotalCrystal());
            Assert.Equal("GoldSkin", PlayerData.GetCurrentSkinName());
            Assert.Equal(0, Host.Errors);
            // Truncated JSON cannot be parsed, so the next session falls back to 0 crystals and
            // DefaultSkin and logs the parse failure.
            File.WriteAllText(file, Convert.ToBase64String(Encoding.UTF8.GetBytes("{\"crystal\":")));
            NewSession();
            Assert.Equal(0, PlayerData.GetTotalCrystal());
            Assert.Equal("DefaultSkin", PlayerData.GetCurrentSkinName());
            Assert.True(Logged("Can't parse text file to PlayerData"));
        }

        [Fact]
        public void KeyValueStoreAndTextFiles()
        {
            Assert.True(DataManager.SaveValue("level", 3));
            Assert.True(DataManager.SaveValue("volume", 0.75f));
            Assert.True(DataManager.SaveValue("name", "cube"));
            Assert.True(DataManager.SaveValue("music", true, new YesNo()));
            Assert.True(DataManager.LoadValue("level", out int level) && level == 3);
            Assert.True(DataManager.LoadValue("volume", out float volume) && volume == 0.75f);
            Assert.True(DataManager.LoadValue("name", out string name) && name == "cube");
            Assert.True(DataManager.LoadValue("music", out bool music, new YesNo()) && music);
            Assert.True(DataManager.RemoveValue("level"));
            Assert.False(DataManager.HasValue("level"));
            Assert.False(DataManager.LoadValue("level", out level));
            Assert.True(DataManager.HasValue("name"));

            Assert.True(DataManager.SaveTextFile("hello", "notes.txt"));
            Assert.True(DataManager.HasFile("notes.txt"));
            // Text files are stored as Base64 of their UTF-8 bytes, not as plain text.
            Assert.Equal(Convert.ToBase64String(Encoding.UTF8.GetBytes("hello")), File.ReadAllText(Path.Combine(dataPath, "notes.txt")));
            Assert.Equal("hello", DataManager.LoadTextFile("notes.txt"));
            DataManager.RemoveFile("notes.txt");
            Assert.False(DataManager.HasFile("notes.txt"));
            Assert.Null(DataManager.LoadTextFile("notes.txt"));
            Assert.Equal(0, Host.Errors);

            // An empty string as the last argument makes each of these four calls return false and
            // log "Invalid file name" once, which gives the count of 4.
            Assert.False(DataManager.SaveValue("level", 1, ""));
            Assert.False(DataManager.LoadValue("name", out name, ""));
            Assert.False(DataManager.HasValue("name", ""));
            Assert.False(DataManager.RemoveValue("name", ""));
            Assert.Equal(4, Host.Log.Count(line => line == "Error: Invalid file name"));
        }

        [Fact]
        public void BannerAndRewardedVideoRoutedByRequest()
        {
            StartMenu();
            AdMobManager ads = AdMobManager.Instance;
            Assert.True(Logged("Ad banner shown"));
            var events = new List<string>();
            ads.OnVideoOpen += () => events.Add("open");
            ads.OnVideoClose += () => events.Add("close");
            ads.OnTryReward += reward => events.Add("try");
            ads.OnFinishReward += reward => events.Add("finish");
            Assert.True(ads.IsLoaded());
            // This first show comes before any RequestVideoForFinishReward in this test and yields
            // a try reward; after the request and one step, the next show yields a finish reward,
            // each framed by open and close.
            ads.ShowVideo();
            Host.Wait(1.5f);
            ads.RequestVideoForFinishReward();
            Host.Step();
            ads.ShowVideo();
            Host.Wait(1.5f);
            Assert.Equal(new[] { "open", "try", "close", "open", "finish", "close" }, events);
            ads.HideBanner();
            Assert.True(Logged("Ad banner hidden"));

            // Host.Gui presses the AdTest scene's buttons by label; two steps after Request, the
            // load event is logged, and 1.5 s after Show, the open, reward and close events are
            // logged.
            Host.LoadScene("AdTest");
            Host.Step();
            Host.Gui("Request");
            Host.Step(2);
            Assert.True(Logged("HandleRewardBasedVideoLoaded event received"));
            Host.Gui("Show");
            Host.Wait(1.5f);
            Assert.True(Logged("HandleRewardBasedVideoOpened event received"));
            Assert.True(Logged("HandleRewardBasedVideoRewarded event received for 1 reward"));
            Assert.True(Logged("HandleRewardBasedVideoClosed event received"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void AnalyticsLogsEachEventOnceReady()
        {
            StartMenu();
            Assert.True(Logged("Init Firebase OK"));
            LogEveryEvent(FirebaseManager.Instance);
            // Each event is logged as its name followed by key=value pairs; the collect rate 1f is
            // printed as 1.
            Assert.Equal(new[]
            {
                "unlock_level_Volcano", "purchase_level_Volcano", "unlock_skin_GoldSkin", "purchase_skin_GoldSkin",
                "use_skin_DefaultSkin", "try_level_Volcano", "finish_reward", "extra_crystal crystal=20", "clear_level_Desert",
                "play_level_Desert", "finish_level_Desert crystal_collected=3 collect_rate=1", "fail_level_Desert"
            }.Select(line => "Analytics event: " + line), AnalyticsLines());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void PlayFromSecondLandsOnTheFirstFrameNotBehindItOrTheLast()
        {
            Host.LoadScene("Desert");
            var player = Find<AudioDataPlayer>("Music");
            player.Play(1.005f);
            Assert.Equal(61, Field<int>(player, "frameIndex"));
            player.Play(20f);
            Assert.Equal(Assets.levels[0].demoAudioData.frames - 1, Field<int>(player, "frameIndex"));
            Host.Step();
            Assert.False(player.IsPlaying());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void CorruptKeyValueFileFailsSoftAndIsWrittenAnew()
        {
            // Text that is not Base64 makes LoadValue return false, leave the out value at 0 and
            // log exactly one error; the next SaveValue writes the file again, so the value then
            // reads back.
            File.WriteAllText(Path.Combine(dataPath, "data"), "%% not base64 %%");
            Assert.False(DataManager.LoadValue("level", out int level));
            Assert.Equal(0, level);
            Assert.Equal(1, Host.Errors);
            Assert.True(DataManager.SaveValue("level", 2));
            Assert.True(DataManager.LoadValue("level", out level) && level == 2);
        }

        [Fact]
        public void AnalyticsBeforeReadinessLogsNothing()
        {
            // Before the Boot scene has logged "Init Firebase OK", every analytics call logs
            // nothing.
            Host.LoadScene("Boot");
            LogEveryEvent(FirebaseManager.Instance);
            Assert.Empty(AnalyticsLines());
            Assert.False(Logged("Init Firebase OK"));
        }
    }
}
