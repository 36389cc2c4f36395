/*
 * Tests of a level scene on the example's levels: starting a level, running
 * and jumping, crystals, dying, finishing, level events, the dragon, band-driven scenery, scenery
 * motion and the jump tutorial. Then the rules they rest on: ColorOverlay's waiting colour,
 * CameraFollow's offset, out-of-bounds death and PlayerSuperMode.
 */
using AudioVisualizer;
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace JumpingCube.Tests
{
    /// <summary>
    /// Each test runs in GameTest's fresh world and save folder, so anything set here (the tutorial
    /// flag, the skin, crystal counts) starts from empty. Each test ends by asserting that
    /// Host.Errors is zero.
    /// </summary>
    public class LevelTests : GameTest
    {
        /// <summary>Loads the level with the jump tutorial done, clicks "click to start" and gives the player.</summary>
        static Player Begin(string level = "Desert", bool tutorialDone = true)
        {
            // When tutorialDone is true, the jump tutorial is marked finished before the scene
            // loads. The level then starts without the pause that
            // JumpTutorialPausesUntilClickedThenRemovesItself checks with tutorialDone false.
            if (tutorialDone)
            {
                PlayerData.FinishTutorialJump();
            }
            Host.LoadScene(level);
            // One frame is stepped after loading so the scene's objects are active before Find
            // looks up "ClickToStart". Find throws if no active object has that name.
            Host.Step();
            Click("ClickToStart");
            // Index 0 takes the first Player the host finds; any later ones are ignored.
            return Host.FindAll<Player>()[0];
        }

        /// <summary>
        /// WaitFor's default of 10 seconds applies here, which is at most 600 frames at 60 per
        /// second before the test fails.
        /// </summary>
        static void RunTo(Player player, float x) => WaitFor(() => player.transform.position.x >= x);

        static void JumpAt(Player player, float x)
        {
            RunTo(player, x);
            // Tap is delivered on the first frame after the player reaches x, so the jump starts
            // at or just past x.
            Tap();
        }

        static float Y(Player player) => player.transform.position.y;

        /// <summary>
        /// This is the active scene's name. The tests poll it to see when a click, death or finish
        /// has loaded the next scene.
        /// </summary>
        static string Scene => SceneManager.GetActiveScene().name;

        [Fact]
        public void StartLevelFromMenuThenClickToStart()
        {
            // StartMenu boots from "Boot", so this test goes through the real menu-to-level path
            // rather than Begin's direct LoadScene.
            StartMenu();
            // The flag is set after boot but before the level click, so Desert opens without the
            // jump tutorial.
            PlayerData.FinishTutorialJump();
            Click("Desert");
            WaitFor(() => Scene == "Desert");
            var gm = Find<GameManager>("GameManager");
            Player player = gm.GetPlayer();
            Assert.Equal(new Vector3(0f, 0.5f, 0f), player.transform.position);
            // One more frame is stepped before checking that the camera's target is the player's
            // transform.
            Host.Step();
            Assert.Same(player.transform, Find<CameraFollow>("Main Camera").target);
            var overlay = Find<CanvasGroup>("Overlay");
            Assert.True(overlay.alpha > 0.9f && overlay.blocksRaycasts);
            // The overlay starts opaque and blocks raycasts. It must be fully faded by the time
            // the finish-reward ad request is logged, within 2 seconds (120 frames).
            WaitFor(() => Logged("Load AD FinishReward"), 2f);
            Assert.Equal(0f, overlay.alpha);

            // Both values are set before the click, so starting the level applies them:
            // Time.timeScale becomes 0.5 and the music starts at 2 seconds.
            gm.timeScale = 0.5f;
            gm.startSecond = 2f;
            Click("ClickToStart");
            Assert.Null(Host.Find("ClickToStart"));
            Assert.Equal(0.5f, Time.timeScale);
            Assert.Equal(new[] { "Reset" }, Find<Animator>("Hero").triggers);
            var music = Find<AudioSource>("Music");
            Assert.True(music.isPlaying && music.time >= 2f && music.time < 2.1f);
            // With startSecond 2, frameIndex is 120, which is 2 seconds times 60 frames.
            Assert.Equal(120, Field<int>(Find<AudioDataPlayer>("Music"), "frameIndex"));
            Assert.Equal(new Vector3(20f, 0.5f, 0f), player.transform.position);
            // The expected camera x is 20 plus 3 times the aspect. That equals the CameraFollow
            // test's 0.3 times a width of 10 times the aspect.
            Assert.Equal(20f + 3f * Camera.main.aspect, Camera.main.transform.position.x, 0.01f);
            Host.Step(2);
            Assert.True(player.IsRunning() && player.transform.position.x > 20f);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void TouchJumpsLandsAndGroundAboveInverts()
        {
            Player player = Begin();
            var tail = Field<TailEffect>(player, "tailEffect");
            var hitGround = Field<HitGroundEffect>(player, "hitGroundEffect").GetComponent<ParticleSystem>();
            var landings = new List<float>();
            // Each landing passes a float, and the list keeps them in order. The assertions below
            // compare each value's sign with the gravity state after that landing.
            player.OnHitGround += landings.Add;
            Transform sprite = player.GetComponentInChildren<SpriteRenderer>().transform;
            Assert.True(tail.IsPlaying());
            JumpAt(player, 27f);
            Host.Step();
            Assert.False(tail.IsPlaying());
            // This second tap comes five frames into the first jump, while the player is airborne.
            // The checks that follow still expect exactly one landing and a peak between 4 and
            // 4.6.
            Host.Step(4);
            Tap();
            float top = 0f;
            // The assignment inside the condition keeps the highest y seen on every frame. The
            // wait ends once the player has been above 1 and is back at y 0.5.
            WaitFor(() => (top = Math.Max(top, Y(player))) > 1f && Y(player) == 0.5f);
            Assert.InRange(top, 4f, 4.6f);
            Assert.InRange(player.transform.position.x, 31.5f, 32.5f);
            Assert.True(landings.Single() < -25f);
            Host.Step();
            Assert.True(tail.IsPlaying());
            // On the first frame after landing, the hit-ground effect has 6 particles and the
            // sprite is squashed: its y scale is below 1 and it is shifted down.
            Assert.Equal(6, hitGround.particleCount);
            Assert.True(sprite.localScale.y < 1f && sprite.localPosition.y < 0f);
            Assert.True(player.GetComponentInChildren<ScaleByBody>().transform.localScale.y < 1f);

            JumpAt(player, 44f);
            WaitFor(() => landings.Count == 2, 1f);
            Host.Step();
            // The jump at 44 lands on ground above. The landing value is positive, gravity is -1
            // and y is 3.5; the jump at 50 below restores gravity 1 and y 0.5.
            Assert.True(landings[1] > 0f && player.GetCurrentGravityState() == -1f && Y(player) == 3.5f);
            Assert.True(sprite.localPosition.y > 0f && player.IsRunning());
            JumpAt(player, 50f);
            WaitFor(() => landings.Count == 3, 1f);
            Assert.True(landings[2] < 0f && player.GetCurrentGravityState() == 1f && Y(player) == 0.5f);

            // The skin is set before a second Begin, so the reloaded level uses the GoldSkin
            // prefab. Its MoveByBody child dips below 0.2 after a landing.
            PlayerData.SetCurrentSkin("GoldSkin");
            player = Begin();
            Transform eye = player.GetComponentInChildren<MoveByBody>().transform;
            JumpAt(player, 27f);
            WaitFor(() => Y(player) > 1f);
            WaitFor(() => Y(player) == 0.5f);
            Host.Step();
            Assert.True(eye.localPosition.y < 0.2f);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void CrystalIsCountedAndResetRestoresIt()
        {
            Player player = Begin();
            var gm = Find<GameManager>("GameManager");
            GameObject crystal = Find("Crystal1");
            // Indexes 0 and 1 depend on the order of the crystal's child particle systems.
            var idle = crystal.GetComponentsInChildren<ParticleSystem>()[0];
            var pickup = crystal.GetComponentsInChildren<ParticleSystem>()[1];
            Assert.True(idle.isPlaying);
            RunTo(player, 14.5f);
            Host.Step();
            Assert.Equal(1, Field<int>(gm, "crystalCollected"));
            Assert.False(crystal.GetComponentInChildren<SpriteRenderer>().enabled);
            Assert.True(!idle.isPlaying && pickup.isPlaying);

            // This re-activates the hidden click-to-start object so a second click restarts the
            // level. The restart sets crystalCollected back to 0 and brings back the crystal's
            // sprite and idle particles.
            Field<GameObject>(gm, "clickToStart").SetActive(true);
            Click("ClickToStart");
            Assert.Equal(0, Field<int>(gm, "crystalCollected"));
            Assert.True(crystal.GetComponentInChildren<SpriteRenderer>().enabled && idle.isPlaying && !pickup.isPlaying);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void FrontCollisionKillsAndMenuLoadsAfterFade()
        {
            StartMenu();
            // The play is recorded on the app manager before Begin. GetLastPlayedData then reads
            // back this run's result: not succeeded, one crystal.
            Assets.appManager.RecordPlayLevel(Assets.levels[0]);
            Player player = Begin();
            RunTo(player, 20f);
            // Without a jump, the player stops between x 29 and 29.5 within 120 frames.
            WaitFor(() => !player.IsRunning(), 2f);
            Assert.InRange(player.transform.position.x, 29f, 29.5f);
            var body = player.GetComponent<Rigidbody2D>();
            // Death turns the body dynamic with a solid collider and sets its velocity to (10,
            // 30).
            Assert.Equal(RigidbodyType2D.Dynamic, body.bodyType);
            Assert.False(player.GetComponent<BoxCollider2D>().isTrigger);
            Assert.Equal(new Vector2(10f, 30f), body.velocity);
            LastPlayedData data = Assets.appManager.GetLastPlayedData();
            Assert.True(!data.succeed && data.crystalCollected == 1);
            // The scene is still Desert 1.5 seconds after death and is Main within one more
            // second.
            Host.Wait(1.5f);
            Assert.Equal("Desert", Scene);
            WaitFor(() => Scene == "Main", 1f);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void GoalRecordsSuccessAndLoadsMenu()
        {
            StartMenu();
            Assets.appManager.RecordPlayLevel(Assets.levels[0]);
            Player player = Begin();
            // The jump at 27 clears the point where FrontCollisionKillsAndMenuLoadsAfterFade dies.
            // Reaching x 75, plus one frame, records success with 2 crystals.
            JumpAt(player, 27f);
            RunTo(player, 75f);
            Host.Step();
            LastPlayedData data = Assets.appManager.GetLastPlayedData();
            Assert.True(data.succeed && data.crystalCollected == 2);
            WaitFor(() => Scene == "Main", 1.5f);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void LevelEventsFireAndResetCenterResetsThem()
        {
            Player player = Begin();
            Transform sign = Find("Sign").transform, tower = Find("Tower").transform;
            var hero = Find<Animator>("Hero");
            var drum = Find<Animator>("Drum");
            RunTo(player, 13.8f);
            // At x 13.8 the sign is still at rest at (20, 0, 0). After the jump at 27 it is
            // between 3 and 4 in y.
            Assert.Equal(new Vector3(20f, 0f, 0f), sign.position);
            JumpAt(player, 27f);
            Assert.InRange(sign.position.y, 3f, 4f);
            Assert.Equal(new[] { "Reset" }, hero.triggers);
            RunTo(player, 28.2f);
            Assert.Equal(new[] { "Reset", "Wave" }, hero.triggers);
            // Thirty frames after the hero's "Wave", the tower is back at identity rotation and
            // the drum has fired only "Reset".
            Host.Step(30);
            Assert.Equal(0f, Quaternion.Angle(tower.rotation, Quaternion.identity));
            Assert.Equal(new[] { "Reset" }, drum.triggers);
            // The drum's "Play" comes within 3 seconds, with the player between x 45 and 47. At
            // that point the flash colour is queued as _nextOverlay.
            WaitFor(() => drum.triggers.Count == 2, 3f);
            Assert.InRange(player.transform.position.x, 45f, 47f);
            Assert.Equal("Play", drum.triggers[1]);
            Assert.Same(Assets.flashColor.targetTexture, Shader.GetGlobalTexture("_nextOverlay"));

            var gm = Find<GameManager>("GameManager");
            // A restart puts back the sign position and the tower's 120-degree angle. It leaves
            // "Reset" as the last trigger on both animators and re-enables the tower and lamp
            // triggers.
            Field<GameObject>(gm, "clickToStart").SetActive(true);
            Click("ClickToStart");
            Assert.Equal(new Vector3(20f, 0f, 0f), sign.position);
            Assert.Equal(120f, Quaternion.Angle(tower.rotation, Quaternion.identity), 1);
            Assert.Equal("Reset", hero.triggers[^1]);
            Assert.Equal("Reset", drum.triggers[^1]);
            Assert.True(Find<TriggerByRealDistance>("TowerTrigger").enabled && Find<TriggerByScreenDistance>("Lamp").enabled);
            // The sign rising again by x 15 shows the events fire a second time after the reset.
            RunTo(player, 15f);
            Assert.True(sign.position.y > 0f);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void DragonFiresAtTheBeatAndTheFireballKills()
        {
            Player player = Begin("Volcano");
            var dragon = Find<Animator>("Dragon");
            // The dragon shows by x 16 and attacks by x 16.5, but no fireball exists yet at that
            // point.
            RunTo(player, 16f);
            Assert.Equal(new[] { "Reset", "Show" }, dragon.triggers);
            RunTo(player, 16.5f);
            Assert.Equal("Attack", dragon.triggers[^1]);
            Assert.Null(Host.Find("Fireball(Clone)"));
            RunTo(player, 17.5f);
            Assert.True(Find("Charge").GetComponent<ParticleSystem>().isPlaying);
            RunTo(player, 22.2f);
            Transform fireball = Find("Fireball(Clone)").transform;
            // By x 22.2 the spawned fireball is at (39, 6, 0).
            Assert.Equal(new Vector3(39f, 6f, 0f), fireball.position);
            // The player stops between x 30 and 32 within 72 frames, with the fireball within 1
            // unit, so the death comes from the fireball.
            WaitFor(() => !player.IsRunning(), 1.2f);
            Assert.InRange(player.transform.position.x, 30f, 32f);
            Assert.True((fireball.position - player.transform.position).magnitude <= 1f);
            Assert.Equal(RigidbodyType2D.Dynamic, player.GetComponent<Rigidbody2D>().bodyType);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void BandDrivenSceneryFollowsTheBands()
        {
            StartMenu();
            // This waits on the menu's BarHeight sprite before Begin loads the level.
            WaitFor(() => Find<SpriteRenderer>("BarHeight").size.y > 1f, 3f);
            Player player = Begin();
            var signBand = Find<BandPosition>("Sign");
            var towerShow = Find<ShowByXRotation>("Tower");
            Transform sign = signBand.transform, tower = towerShow.transform, bar = Find("SpectrumBar").transform;
            RunTo(player, 18f);
            Assert.Equal(Vector3.zero, Field<Vector3>(signBand, "oldPosition"));
            float signTop = 0f, towerTop = 0f, barTop = 0f;
            // This loop steps frames by hand to sample maxima every frame. Host.Tap is sent on
            // each frame where x is between 27 and 27.2, which may be more than one frame.
            while (player.transform.position.x < 40f)
            {
                if (player.transform.position.x > 27f && player.transform.position.x < 27.2f)
                {
                    Host.Tap();
                }
                Host.Step();
                signTop = Math.Max(signTop, sign.position.y);
                towerTop = Math.Max(towerTop, tower.localScale.x);
                barTop = Math.Max(barTop, bar.localScale.y);
                // On every frame the tower is either shown or its x scale is exactly 1.
                Assert.True(towerShow.IsShowed() || tower.localScale.x == 1f);
            }
            // oldPosition moves from zero (checked at x 18) to (20, 3, 0) by x 40.
            Assert.Equal(new Vector3(20f, 3f, 0f), Field<Vector3>(signBand, "oldPosition"));
            Assert.InRange(signTop, 3.7f, 4f);
            Assert.InRange(towerTop, 1.1f, 1.5f);
            Assert.InRange(barTop, 2f, 3f);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void SceneryMoves()
        {
            Player player = Begin();
            // Host.Find returns null, so HiddenOnStart is inactive once the level has started.
            Assert.Null(Host.Find("HiddenOnStart"));
            Assert.Same(Assets.levels[0].colorInfo.targetTexture, Shader.GetGlobalTexture("_overlay"));
            // The width is 10 times the aspect. The background's x scale is 1.1 times that and its
            // y scale is 11.
            float width = 10f * Camera.main.aspect;
            Assert.Equal(new Vector3(width * 1.1f, 11f, 1f), Find("Background").transform.localScale);
            Transform camera = Camera.main.transform, cloud = Find("Cloud").transform, sun = Find("Sun").transform, moon = Find("Moon").transform;
            RunTo(player, 10f);
            float t = Time.time;
            // ForceUpdate in the CameraFollow test places the camera at exactly 0.3 times the
            // width ahead. While running, the camera trails that point by about 2, within a
            // tolerance of 0.1.
            Assert.InRange(camera.position.x - player.transform.position.x, 0.3f * width - 2.1f, 0.3f * width - 1.9f);
            Assert.Equal(new Vector3(10f + Mathf.Sin(t), 5f + 0.5f * Mathf.Sin(2f * t), 0f), cloud.position);
            Assert.Equal(0f, Quaternion.Angle(Quaternion.Euler(0f, 0f, 45f * t), sun.rotation), 0.1f);
            Assert.Equal(new Vector3(30f, 2f, 0f), moon.position);
            // At x 10, _grayStart is 10/75, about 0.133. _grayOffset is 0.1 + 0.2 × 0.133, about
            // 0.127.
            Assert.Equal(player.transform.position.x / 75f, Shader.GetGlobalFloat("_grayStart"), 0.01f);
            Assert.Equal(0.1f + 0.2f * player.transform.position.x / 75f, Shader.GetGlobalFloat("_grayOffset"), 0.01f);
            JumpAt(player, 27f);
            RunTo(player, 52f);
            // By x 52 the moon sits 3 units from the sun, past x 31 and unrotated. The flash
            // colour is the current overlay, with the lerp at 0.
            Assert.Equal(3f, (moon.position - sun.position).magnitude, 0.01f);
            Assert.True(moon.position.x > 31f && Quaternion.Angle(moon.rotation, Quaternion.identity) == 0f);
            Assert.Same(Assets.flashColor.targetTexture, Shader.GetGlobalTexture("_overlay"));
            Assert.Equal(0f, Shader.GetGlobalFloat("_overlayLerpValue"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void JumpTutorialPausesUntilClickedThenRemovesItself()
        {
            Player player = Begin(tutorialDone: false);
            var music = Find<AudioSource>("Music");
            RunTo(player, 20f);
            // Without the flag, the player stops between x 25 and 26 within 60 frames, and both
            // the music and the audio data player are paused.
            WaitFor(() => !player.IsRunning(), 1f);
            Assert.InRange(player.transform.position.x, 25f, 26f);
            Assert.False(music.isPlaying || Find<AudioDataPlayer>("Music").IsPlaying());
            GameObject hint = Find("JumpHint");
            // The first click leaves the hint active. Only the click after a 1-second wait
            // dismisses it, resumes the music and sets the flag.
            Click("JumpHint");
            Assert.True(hint.activeSelf);
            Host.Wait(1f);
            Click("JumpHint");
            Assert.False(hint.activeSelf);
            Assert.True(music.isPlaying && player.IsRunning() && PlayerData.IsTutorialJumpFinished());
            // One frame after dismissal the player is above y 0.5, so the click also made the
            // player jump.
            Host.Step();
            Assert.True(Y(player) > 0.5f);

            // Reloading Desert with the flag set shows that JumpTutorial has lost its TutorialJump
            // component.
            Host.LoadScene("Desert");
            Host.Step();
            Assert.Null(Find("JumpTutorial").GetComponent<TutorialJump>());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void ColorOverlay_SecondChangeWaitsThenFollows()
        {
            Begin();
            var overlay = Find<ColorOverlay>("ColorOverlay");
            Texture desert = Assets.levels[0].colorInfo.targetTexture, flash = Assets.flashColor.targetTexture, barn = Assets.levels[1].colorInfo.targetTexture;
            overlay.ChangeColor(Assets.flashColor);
            Host.Wait(0.25f);
            // The second change arrives 0.25 seconds into the first. The lerp is between 0.4 and
            // 0.6, while _overlay and _nextOverlay still hold desert and flash, so the second
            // change waits.
            overlay.ChangeColor(Assets.levels[1].colorInfo);
            Assert.InRange(Shader.GetGlobalFloat("_overlayLerpValue"), 0.4f, 0.6f);
            Assert.Same(desert, Shader.GetGlobalTexture("_overlay"));
            Assert.Same(flash, Shader.GetGlobalTexture("_nextOverlay"));
            // When the first transition ends within 0.3 seconds, the queued barn colour becomes
            // _nextOverlay.
            WaitFor(() => Shader.GetGlobalTexture("_overlay") == flash, 0.3f);
            Assert.Same(barn, Shader.GetGlobalTexture("_nextOverlay"));
            // The barn transition holds flash for another 0.4 seconds, ends within 0.2 seconds and
            // resets the lerp to 0.
            Host.Wait(0.4f);
            Assert.Same(flash, Shader.GetGlobalTexture("_overlay"));
            WaitFor(() => Shader.GetGlobalTexture("_overlay") == barn, 0.2f);
            Assert.Equal(0f, Shader.GetGlobalFloat("_overlayLerpValue"));
            // With no transition running, the change shows on _overlay at once, without stepping a
            // frame.
            overlay.ChangeColor(Assets.defaultColor);
            Assert.Same(Assets.defaultColor.targetTexture, Shader.GetGlobalTexture("_overlay"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void CameraFollow_ForceUpdatePlacesTheTargetAtTheOffsetThatUpdateTrails()
        {
            Player player = Begin();
            var follow = Find<CameraFollow>("Main Camera");
            // With offsetY at 0.1, ForceUpdate below puts the camera at y -0.5 and z -10.
            follow.offsetY = 0.1f;
            RunTo(player, 10f);
            float width = 10f * Camera.main.aspect, x = player.transform.position.x;
            // Before ForceUpdate, the camera trails more than 1 unit behind the target offset of
            // 0.3 times the width.
            Assert.True(follow.transform.position.x < x + 0.3f * width - 1f);
            follow.ForceUpdate();
            Assert.Equal(new Vector3(x + 0.3f * width, -0.5f, -10f), follow.transform.position);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void Player_DiesOutOfBoundsAfterFallingUpAtClampedSpeed()
        {
            Player player = Begin();
            // The second jump, at 44, lands on the ground above with gravity -1, as shown in
            // TouchJumpsLandsAndGroundAboveInverts. The run then continues to x 60.
            JumpAt(player, 27f);
            JumpAt(player, 44f);
            RunTo(player, 60f);
            float fastest = 0f;
            // This tracks the highest upward velocity until it is positive and the player has
            // stopped, within 2 seconds. The peak equals 30.
            WaitFor(() => (fastest = Math.Max(fastest, player.GetCurrentVelocity().y)) > 0f && !player.IsRunning(), 2f);
            Assert.Equal(30f, fastest);
            // Death comes with y above 13 and no " Hit: " log line, so it is not a collision
            // death.
            Assert.True(Y(player) > 13f && !Logged(" Hit: "));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void PlayerSuperMode_OnlyForAJumpInsideAnObstacleUntilLanding()
        {
            Player player = Begin();
            // A normal jump at x 10 leaves checkFrontCollision on.
            JumpAt(player, 10f);
            Assert.True(player.checkFrontCollision);
            RunTo(player, 20f);
            // The player is moved to (31.3, 0.5), and a tap there turns checkFrontCollision off.
            player.transform.position = new Vector3(31.3f, 0.5f, 0f);
            Tap();
            Assert.False(player.checkFrontCollision);
            // The check returns within 1 second, after landing past x 35 at y 0.5 while running.
            WaitFor(() => player.checkFrontCollision, 1f);
            Assert.True(player.transform.position.x > 35f && Y(player) == 0.5f && player.IsRunning());
            Assert.Equal(0, Host.Errors);
        }
    }
}
