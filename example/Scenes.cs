/*
 * The example host's scenes, built as the engine would load them from scene files: "Boot", "Main",
 * one scene a level, "AdTest" and "Examples", with the game's classes wired by their serialized
 * fields and persistent listeners. A level's ground and obstacles are boxes on the ground layer.
 */
using System.Reflection;
using AudioVisualizer;
using JumpingCube;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds each scene's objects in code when Host loads it, using the shared objects from
    /// Assets. Register runs Assets.Make and then maps scene names to builders. A level scene looks
    /// up its Layout by levelName, so every level needs an entry in layouts. Small helpers create
    /// boxes, children, UI objects, labels and buttons. Add and Fill set serialized fields by
    /// property name through Host.Set, and Host.Listen adds persistent listeners by method name.
    /// Objects made by Resettable get an AutoReset bound to the one shared ResetCenter.
    /// </summary>
    public static class Scenes
    {
        /// <summary>Where a level's things stand, in world units; the player runs at playerSetting.speed.</summary>
        sealed class Layout
        {
            /// <summary>
            /// World x of the Goal; the ground reaches 20 units past it.
            /// </summary>
            public float goalX;
            /// <summary>
            /// Each entry is (left x, height): a one-unit-wide box standing on the ground.
            /// </summary>
            public Vector2[] obstacles = new Vector2[0];
            /// <summary>
            /// Each entry is (start x, end x, underside height): a one-unit-thick box spanning that
            /// x range.
            /// </summary>
            public Vector3[] ceilings = new Vector3[0];
            /// <summary>
            /// Crystal positions in world units.
            /// </summary>
            public Vector2[] crystals;
            /// <summary>
            /// World x of the trigger box that shows the jump hint.
            /// </summary>
            public float tutorialX;
            /// <summary>
            /// World x of each dragon target, or null for a level without a dragon.
            /// </summary>
            public float[] fireTargets;
        }

        /// <summary>
        /// Keyed by level name. A level without an entry throws when its scene loads, since the
        /// lookup runs inside the registered builder. For example, Desert's obstacle (30, 1)
        /// becomes a 1x1 box centred at (30.5, 0.5).
        /// </summary>
        static readonly Dictionary<string, Layout> layouts = new Dictionary<string, Layout>
        {
            ["Desert"] = new Layout
            {
                goalX = 75f,
                obstacles = new[] { new Vector2(30f, 1f) },
                ceilings = new[] { new Vector3(45f, 60f, 4f) },
                crystals = new[] { new Vector2(15f, 0.5f), new Vector2(30.5f, 3.5f), new Vector2(52f, 3.5f) },
                tutorialX = 26.5f
            },
            ["BarnDance"] = new Layout
            {
                goalX = 55f,
                obstacles = new[] { new Vector2(25f, 1f) },
                crystals = new[] { new Vector2(12f, 0.5f), new Vector2(25.5f, 3.5f) },
                tutorialX = 21.5f
            },
            ["Volcano"] = new Layout
            {
                goalX = 70f,
                crystals = new[] { new Vector2(20f, 0.5f), new Vector2(40f, 0.5f) },
                tutorialX = 10f,
                fireTargets = new[] { 30f, 50f }
            }
        };

        /// <summary>Makes the assets and registers every scene under the name the game loads it by.</summary>
        public static void Register()
        {
            // Assets must exist before any builder runs, because the builders read the static
            // fields.
            Assets.Make();
            Host.RegisterScene("Boot", Boot);
            Host.RegisterScene(AppManager.MenuSceneName, Menu);
            foreach (LevelInfo level in Assets.levels)
            {
                // Each lambda captures its own level, and the layout is looked up only when the
                // scene loads.
                Host.RegisterScene(level.levelName, () => Level(level, layouts[level.levelName]));
            }
            Host.RegisterScene("AdTest", () => new GameObject("AdTest").Add<TestFirebase>());
            Host.RegisterScene("Examples", Examples);
        }

        /// <summary>The names of the registered scenes.</summary>
        public static IEnumerable<string> Names() => new[] { "Boot", AppManager.MenuSceneName, "AdTest", "Examples" }.Concat(layouts.Keys);

        static void Boot()
        {
            // AutoLoadScene is set to the menu scene with a 1 s delay.
            new GameObject("AdMob").Add<AdMobManager>();
            new GameObject("Firebase").Add<FirebaseManager>();
            new GameObject("Loader").Add<AutoLoadScene>(new { sceneName = AppManager.MenuSceneName, delaySeconds = 1f });
        }

        static void Menu()
        {
            Camera();
            Transform playerStart = new GameObject("PlayerStart").transform;
            // PlayerStart sits 0.5 above the top of MenuGround, whose centre is -3.5 and height 1,
            // so its top is -3.
            playerStart.position = new Vector3(-6f, -2.5f, 0f);
            Box("MenuGround", new Vector3(0f, -3.5f, 0f), new Vector2(60f, 1f), Assets.GroundLayer);

            // The tag is set before MenuManager is added.
            var manager = new GameObject("MenuManager") { tag = MenuManager.MenuManagerTag };
            // The anonymous property Assets.appManager is named appManager, which is the field it
            // fills.
            var menu = manager.Add<MenuManager>(new { Assets.appManager, playerStart });
            var ui = manager.AddComponent<MenuUIManager>();
            // The UI manager is created after MenuManager, so it is set as a separate field
            // afterwards.
            Host.Set(menu, "uiManager", ui);

            Sound();
            var colorOverlay = new GameObject("ColorOverlay").Add<ColorOverlay>(new { defaultColorInfo = Assets.defaultColor });

            var music = new GameObject("MenuMusic");
            var musicSource = music.AddComponent<AudioSource>();
            // The menu music plays the silent clip, and its band player gets no audio data.
            musicSource.clip = Assets.silence;
            var bandPlayer = music.Add<AudioDataPlayer>(new { source = musicSource });
            // Both bars read the same band player, one on band 3 and the other on band 5.
            new GameObject("BarHeight").Add<FreqBandHeight>(new { freqBandProvider = bandPlayer, band = 3, minHeight = 1f, maxHeight = 4f });
            new GameObject("BarScale").Add<FreqBandScale>(new { freqBandProvider = bandPlayer, band = 5, yMaxScale = 3f });

            GameObject canvas = UI("Canvas", null);
            GameObject levelScroll = UI("LevelScroll", canvas.transform);
            GameObject levelContent = UI("LevelContent", levelScroll.transform);
            var levelList = levelScroll.Add<EasyScroll>(new { contentTransform = levelContent.transform });
            // The level buttons follow Assets.levels order. levelButtons[0] becomes the tutorial's
            // firstLevel.
            var levelButtons = Assets.levels.Select(level => LevelButton(level, levelContent.transform)).ToArray();
            GameObject skinScroll = UI("SkinScroll", canvas.transform);
            GameObject skinContent = UI("SkinContent", skinScroll.transform);
            var skinList = skinScroll.Add<EasyScroll>(new { contentTransform = skinContent.transform });

            GameObject bonus = UI("BonusPanel", canvas.transform);
            bonus.AddComponent<Animator>();
            // The bonus panel starts inactive.
            bonus.SetActive(false);
            Text total = Label("TotalCrystal", canvas.transform);
            Button(canvas.transform, "TeamInfo", ui, "ShowTeamInfo");
            GameObject overlay = UI("Overlay", canvas.transform);
            Image(overlay);

            manager.Add<ChangeLevelManager>(new
            {
                levelScroll = levelList,
                audioSource = musicSource,
                audioDataPlayer = bandPlayer,
                colorOverlay,
                disabledColorInfo = Assets.disabledColor
            });
            // The scroll show and hide positions differ by 1200 units in y, and the button
            // positions differ by 400. Assets.skinButtonPrefab fills the skinButtonPrefab field.
            Fill(ui, new
            {
                menuManager = menu,
                dialog = Dialogs(canvas.transform, menu),
                overlay = overlay.AddComponent<CanvasGroup>(),
                audioSource = musicSource,
                totalCrystalText = total,
                levelScroll = levelList,
                skinScroll = skinList,
                scrollShowPos = UI("ScrollShow", canvas.transform, 0f, 0f).transform,
                scrollHidePos = UI("ScrollHide", canvas.transform, 0f, -1200f).transform,
                toLevelButton = Button(canvas.transform, "ToLevels", menu, "SwitchToLevelSelection"),
                toSkinButton = Button(canvas.transform, "ToSkins", menu, "SwitchToSkinSelection"),
                buttonShowPos = UI("ButtonShow", canvas.transform, 0f, -400f).transform,
                buttonHidePos = UI("ButtonHide", canvas.transform, 0f, -800f).transform,
                Assets.skinButtonPrefab,
                bonusObject = bonus,
                levelImage = Image(UI("LevelImage", bonus.transform)),
                crystalImage = Image(UI("CrystalImage", bonus.transform)),
                bonusCrystalNum = Label("BonusCrystalNum", bonus.transform),
                skinImage = Image(UI("SkinImage", bonus.transform))
            });

            GameObject tutorial = UI("Tutorial", canvas.transform);
            Image(tutorial);
            // The tutorial's Button click calls Tutorial.OnClick on the same object.
            Host.Listen(tutorial.AddComponent<Button>().onClick, tutorial.Add<Tutorial>(new { firstLevel = levelButtons[0] }), "OnClick");
            tutorial.Add<PlaySound>();

            var escape = new GameObject("Escape").AddComponent<HandleEscapeKey>();
            // The escape handler's callbacks call MoveAppToBack on the handler itself.
            Host.Listen(escape.callbacks, escape, "MoveAppToBack");

            // GetALotOfCrystal is listened first and UpdateLevelsUI second, so the UI refresh
            // follows the crystal change.
            Button debug = Button(canvas.transform, "GetALotOfCrystal", Assets.appManager, "GetALotOfCrystal");
            Host.Listen(debug.onClick, ui, "UpdateLevelsUI");
        }

        /// <summary>The raycast probe just left of a ground box; the BitStrap examples each on a child of a parent below a Rigidbody.</summary>
        static void Examples()
        {
            // The probe stands at the origin and the box centred at x = 0.8 with width 1 has its
            // left edge at x = 0.3.
            new GameObject("Probe").Add<global::Test>(new { setting = Assets.playerSetting });
            Box("Box", new Vector3(0.8f, 0f, 0f), new Vector2(1f, 2f), Assets.GroundLayer);
            var body = new GameObject("Body");
            body.AddComponent<Rigidbody>();
            // Each example sits two levels below the object holding the Rigidbody.
            Child(Child(body, "ComponentParent"), "ComponentExample").Add<BitStrap.Examples.ComponentExtensionsExample>();
            Child(Child(body, "GameObjectParent"), "GameObjectExample").Add<BitStrap.Examples.GameObjectExtensionsExample>();
        }

        static LevelButton LevelButton(LevelInfo level, Transform content)
        {
            // The button root is named after the level, which is the name Program's commands find
            // it by.
            GameObject root = UI(level.levelName, content);
            Image(root);
            Button button = root.AddComponent<Button>();
            root.Add<PlaySound>();
            GameObject bottom = UI(level.levelName + "Bottom", root.transform);
            Text bottomText = Label(level.levelName + "Text", bottom.transform);
            var levelButton = root.Add<LevelButton>(new
            {
                levelInfo = level,
                levelImage = Image(UI("Image", root.transform)),
                levelImageLocked = Image(UI("LockedImage", root.transform)),
                lockIcon = Image(UI("Lock", root.transform)),
                bottomText,
                normalFontSetting = Assets.normalFont,
                notEnoughFontSetting = Assets.warnFont,
                bottomGroupAnimator = bottom.AddComponent<Animator>(),
                newTag = UI("New", root.transform)
            });
            Host.Listen(button.onClick, levelButton, "OnClick");
            // The info button is made after Fill and assigned directly to its field.
            levelButton.infoButton = Button(root.transform, level.levelName + "Info", levelButton, "OnClickInfoButton");
            return levelButton;
        }

        /// <summary>The four dialogs inside one CanvasGroup; No, Leave and Close wired as the scene wires them.</summary>
        static DialogManager Dialogs(Transform canvas, MenuManager menu)
        {
            // All four dialogs are children of the Dialogs object, which holds the CanvasGroup.
            GameObject root = UI("Dialogs", canvas);
            var dialogs = root.AddComponent<DialogManager>();
            GameObject tryOrUnlock = UI("TryOrUnlockDialog", root.transform);
            GameObject confirm = UI("ConfirmDialog", root.transform);
            Text cost = Label("Cost", confirm.transform);
            cost.gameObject.AddComponent<Animator>();
            GameObject reward = UI("RewardDialog", root.transform);
            Text crystalNum = Label("CrystalNum", reward.transform);
            crystalNum.gameObject.AddComponent<Animator>();
            GameObject info = UI("InfoDialog", root.transform);
            GameObject infoContent = UI("InfoContent", info.transform);
            Button(info.transform, "Close", dialogs, "Close");
            return Fill(dialogs, new
            {
                canvasGroup = root.AddComponent<CanvasGroup>(),
                normalFontSetting = Assets.normalFont,
                warnFontSetting = Assets.warnFont,
                tryOrUnlockDialog = tryOrUnlock,
                tryButton = Button(tryOrUnlock.transform, "Try", null, null),
                gotoUnlockButton = Button(tryOrUnlock.transform, "Unlock", null, null),
                confirmUnlockDialog = confirm,
                costText = cost,
                yesButton = Button(confirm.transform, "Yes", null, null),
                noButton = Button(confirm.transform, "No", dialogs, "Close"),
                rewardDialog = reward,
                crystalNum,
                videoButton = Button(reward.transform, "Video", null, null),
                leaveButton = Button(reward.transform, "Leave", menu, "OnClickCloseRewardDialog"),
                infoDialog = info,
                infoContent = infoContent.transform,
                infoText = Label("InfoText", infoContent.transform)
            });
        }

        static void Level(LevelInfo level, Layout layout)
        {
            // Ground length is goalX + 20, so Desert gives 95.
            float length = layout.goalX + 20f;
            Camera camera = Camera();
            camera.gameObject.Add<CameraFollow>(new { xSpeed = 5f, ySpeed = 2f, offsetX = -0.3f });
            // The background is a camera child 10 units further along z.
            Child(camera.gameObject, "Background", new Vector3(0f, 0f, 10f)).Add<FitBackgroundSize>().gameObject.AddComponent<SpriteRenderer>();
            Transform playerStart = new GameObject("PlayerStart").transform;
            // The start point sits 0.5 above the ground's top at y = 0.
            playerStart.position = new Vector3(0f, 0.5f, 0f);

            var music = new GameObject("Music");
            var source = music.AddComponent<AudioSource>();
            source.clip = level.demoAudioClip;
            // The band player replays the level's precomputed band data, while the spectrum reads
            // the same AudioSource.
            var bandPlayer = music.Add<AudioDataPlayer>(new { source, audioData = level.demoAudioData });
            var spectrum = music.Add<AudioSpectrum>(new { audioSource = source, sampleType = FFTWindow.BlackmanHarris });

            GameObject overlay = UI("Overlay", null);
            Image(overlay);
            var manager = new GameObject("GameManager") { tag = GameManager.GameManagerTag };
            var gm = manager.Add<GameManager>(new
            {
                Assets.appManager,
                Assets.resetCenter,
                levelInfo = level,
                audioBandPlayer = bandPlayer,
                gameCamera = camera,
                playerStart,
                overlay = overlay.AddComponent<CanvasGroup>(),
                audioSource = source
            });
            Sound();
            // The button calls GameManager.Play, and its object is also set as the clickToStart
            // field.
            Button start = Button(null, "ClickToStart", gm, "Play");
            Label("ClickToStartText", start.transform).text = "click to start";
            Host.Set(gm, "clickToStart", start.gameObject);

            // With length 95, the box is centred at x = 37.5 and is 115 wide, so it spans -20 to
            // 95, and its top is at y = 0.
            Box("Ground", new Vector3(length / 2f - 10f, -0.5f, 0f), new Vector2(length + 20f, 1f), Assets.GroundLayer);
            for (int i = 0; i < layout.obstacles.Length; i++)
            {
                Vector2 o = layout.obstacles[i];
                // Centring at x + 0.5 and y / 2 puts the left edge at x and the bottom on the
                // ground.
                Box("Obstacle" + (i + 1), new Vector3(o.x + 0.5f, o.y / 2f, 0f), new Vector2(1f, o.y), Assets.GroundLayer);
            }
            for (int i = 0; i < layout.ceilings.Length; i++)
            {
                Vector3 c = layout.ceilings[i];
                // Desert's ceiling (45, 60, 4) gives a box centred at (52.5, 4.5) that is 15 wide,
                // with its underside at y = 4.
                Box("Ceiling" + (i + 1), new Vector3((c.x + c.y) / 2f, c.z + 0.5f, 0f), new Vector2(c.y - c.x, 1f), Assets.GroundLayer);
            }
            for (int i = 0; i < layout.crystals.Length; i++)
            {
                Crystal("Crystal" + (i + 1), layout.crystals[i]);
            }
            var goal = new GameObject("Goal");
            goal.transform.position = new Vector3(layout.goalX, 0.5f, 0f);
            goal.Add<Goal>();

            GameObject hint = UI("JumpHint", null);
            var hintText = hint.AddComponent<Text>();
            hintText.text = "tap to jump";
            hintText.raycastTarget = false;
            // The tutorial box is on layer 0, not the ground layer, and is a trigger.
            GameObject tutorial = Box("JumpTutorial", new Vector3(layout.tutorialX, 0.5f, 0f), new Vector2(1f, 1f), 0);
            tutorial.GetComponent<BoxCollider2D>().isTrigger = true;
            Host.Listen(hint.AddComponent<Button>().onClick, tutorial.Add<TutorialJump>(new { tutorial = hint }), "OnClick");
            // The hint is deactivated only after its Button and listener are added.
            hint.SetActive(false);

            // The level's colour overlay is resettable and starts from the level's own colour.
            var colorOverlay = Resettable("ColorOverlay", Vector3.zero).Add<ColorOverlay>(new { defaultColorInfo = level.colorInfo });
            Scenery(gm, bandPlayer, spectrum, colorOverlay, goal.transform);
            // In the shown layouts only Volcano sets fireTargets.
            if (layout.fireTargets != null)
            {
                Dragon(layout.fireTargets);
            }
            // Compared by reference, so only the first level in Assets.levels gets the authoring
            // tools.
            if (level == Assets.levels[0])
            {
                Authoring(level);
            }
        }

        /// <summary>The level events and scenery, each on its own object.</summary>
        static void Scenery(GameManager gm, AudioDataPlayer bandPlayer, AudioSpectrum spectrum, ColorOverlay colorOverlay, Transform goal)
        {
            // The sign starts 3 units below its place and shows when the player reaches the
            // trigger at x = 14.
            GameObject sign = Resettable("Sign", new Vector3(20f, 3f, 0f));
            sign.AddComponent<SpriteRenderer>();
            var signShow = sign.Add<ShowByPosition>(new { relativeFromPosition = new Vector3(0f, -3f, 0f), positionCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f), showDuration = 0.5f });
            sign.Add<BandPosition>(new { freqBandProvider = bandPlayer, band = 3, waitForShow = true, relativePosition = new Vector3(0f, 1f, 0f) });
            var signTrigger = Resettable("SignTrigger", new Vector3(14f, 0f, 0f)).Add<TriggerByPlayerPosition>();
            Host.Listen(signTrigger.OnEnter, signShow, "Show");

            GameObject tower = Resettable("Tower", new Vector3(36f, 4f, 0f));
            tower.AddComponent<SpriteRenderer>();
            var towerShow = tower.Add<ShowByXRotation>(new { showDuration = 0.1f });
            tower.Add<BandScale>(new { freqBandProvider = spectrum, band = 5, waitForShow = true, maxRelativeScale = 0.5f });
            GameObject hero = Resettable("Hero", new Vector3(40f, 2f, 0f));
            var heroController = hero.Add<HeroController>(new { animPlay = "Wave" });
            hero.AddComponent<Animator>();
            // Both the tower and the hero show when the player comes within 8 units of x = 36.
            var towerTrigger = Resettable("TowerTrigger", new Vector3(36f, 0f, 0f)).Add<TriggerByRealDistance>(new { distance = 8f });
            Host.Listen(towerTrigger.OnEnterDistance, towerShow, "Show");
            Host.Listen(towerTrigger.OnEnterDistance, heroController, "Show");

            var changer = new GameObject("ColorChanger").Add<TriggerChangeColor>(new { colorOverlay, changeInfo = Assets.flashColor });
            var drum = Resettable("Drum", new Vector3(48f, 1f, 0f)).Add<PlayAnimation>();
            GameObject lamp = Resettable("Lamp", new Vector3(50f, 5f, 0f));
            lamp.AddComponent<SpriteRenderer>();
            // The lamp's trigger fires the colour flash and the drum animation together.
            var lampTrigger = lamp.Add<TriggerByScreenDistance>(new { distance = 400f });
            Host.Listen(lampTrigger.OnEnterDistance, changer, "ChangeColor");
            Host.Listen(lampTrigger.OnEnterDistance, drum, "Trigger");

            // The cloud, sun and moon have no AutoReset.
            GameObject cloud = new GameObject("Cloud");
            cloud.transform.position = new Vector3(10f, 5f, 0f);
            cloud.AddComponent<SpriteRenderer>();
            cloud.Add<FloatMoving>(new { xDistance = 1f, yDistance = 0.5f, xSpeed = 1f, ySpeed = 2f });
            GameObject sun = new GameObject("Sun");
            sun.transform.position = new Vector3(30f, 5f, 0f);
            sun.AddComponent<SpriteRenderer>();
            sun.Add<AutoRotate>(new { rotationSpeed = 45f });
            GameObject moon = new GameObject("Moon");
            moon.transform.position = new Vector3(30f, 2f, 0f);
            moon.AddComponent<SpriteRenderer>();
            moon.Add<RotateAround>(new { center = sun.transform, speed = 30f });
            // The gray control maps the player's progress toward the goal through the two linear
            // curves.
            var gray = Resettable("Gray", Vector3.zero).Add<GrayPosition>(new { grayStart = 0.2f, grayOffset = 0.1f });
            new GameObject("GrayControl").Add<ControlGrayByPlayerPosition>(new
            {
                gm,
                gray,
                goal,
                grayCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f),
                grayOffsetCurve = AnimationCurve.Linear(0f, 0.1f, 1f, 0.3f)
            });
            new GameObject("SpectrumBar").Add<FreqBandScale>(new { freqBandProvider = spectrum, band = 4, useBuffer = true, yMaxScale = 3f });
            new GameObject("HiddenOnStart").Add<InactivateOnStart>();
        }

        /// <summary>The dragon: it attacks as the player nears each target beat; its attack fires by animation events.</summary>
        static void Dragon(float[] fireTargets)
        {
            // The dragon sits 10 units past the first target. For Volcano's targets 30 and 50, it
            // stands at (40, 6).
            GameObject dragon = Resettable("Dragon", new Vector3(fireTargets[0] + 10f, 6f, 0f));
            var animator = dragon.AddComponent<Animator>();
            // Three events on the Attack clip at 0.1, 0.5 and 0.5833.
            Host.AnimationEvents(animator, "Attack", (0.1f, "Anim_ChargeEffect"), (0.5f, "Anim_AttackEffect"), (0.5833f, "Anim_Attack"));
            var controller = dragon.Add<DragonController>(new { showNames = new[] { "Show" } });
            var beats = fireTargets.Select((x, i) => new DragonFireController.FireData
            {
                targetTransform = Child(dragon, "Beat" + (i + 1), new Vector3(x - fireTargets[0] - 10f, -5.5f, 0f)).transform,
                arriveSeconds = 1f
            }).ToArray();
            dragon.Add<DragonFireController>(new
            {
                targetBeats = beats,
                Assets.playerSetting,
                beatTransform = Child(dragon, "NewBeat", new Vector3(20f, -5.5f, 0f)).transform,
                fireballPrefab = Assets.fireballPrefab,
                firePosition = Child(dragon, "Mouth", new Vector3(-1f, 0f, 0f)).transform,
                chargeEffect = Child(dragon, "Charge").AddComponent<ParticleSystem>(),
                attackEffect = Child(dragon, "Attack").AddComponent<ParticleSystem>()
            });
            // The trigger stands 5 units before the first target, with a reach of 10.
            var trigger = Resettable("DragonTrigger", new Vector3(fireTargets[0] - 5f, 0f, 0f)).Add<TriggerByRealDistance>(new { distance = 10f });
            Host.Listen(trigger.OnEnterDistance, controller, "Show");
        }

        /// <summary>The level-authoring tools, run by their inspector buttons.</summary>
        static void Authoring(LevelInfo level)
        {
            Transform markers = new GameObject("Markers").transform;
            // Generated markers are placed under this parent, 9 units up.
            markers.position = new Vector3(0f, 9f, 0f);
            new GameObject("Analyst").Add<AudioDataAnalyst>(new
            {
                Assets.playerSetting,
                audioData = level.demoAudioData,
                configs = new[] { new AudioDataAnalyst.Config { endTime = 9f, band = 3, minDistance = 5f, framesToIgnore = new[] { new Vector2(0f, 30f) } } },
                prefabToGenerate = Assets.markerPrefab,
                parentTransform = markers,
                clearOld = true
            });
            GameObject beats = new GameObject("Beats");
            foreach (float x in new[] { 10f, 20f, 30f })
            {
                Child(beats, "Beat" + x, new Vector3(x, 0f, 0f));
            }
            new GameObject("Interpolation").Add<GenerateInterpolation>(new
            {
                targetTransform = beats.transform,
                parentTransform = new GameObject("Between").transform,
                prefab = Assets.markerPrefab,
                Assets.playerSetting
            });
            GameObject sorter = new GameObject("Sorter");
            foreach (float x in new[] { 3f, 1f, 2f })
            {
                // Children are created out of order at x 3, 1 and 2, named "Note 0.30", "Note
                // 0.10" and "Note 0.20", so the sorter has work to do.
                Child(sorter, "Note " + (x / 10f).ToString("0.00"), new Vector3(x, 0f, 0f));
            }
            sorter.Add<SortChildTransform>(new { renameMethod = SortChildTransform.RenameMethod.Time, namePrefix = "Beat" });
        }

        static void Crystal(string name, Vector2 position)
        {
            GameObject crystal = Resettable(name, position);
            // The crystal has a trigger collider, so the ground contact filter, which skips
            // triggers, does not see it.
            crystal.AddComponent<BoxCollider2D>().isTrigger = true;
            crystal.Add<Bonus>(new
            {
                sprites = new[] { Child(crystal, "Sprite").AddComponent<SpriteRenderer>() },
                effects = new[] { Child(crystal, "Idle").AddComponent<ParticleSystem>() },
                collisionEffects = new[] { Child(crystal, "Pickup").AddComponent<ParticleSystem>() }
            });
        }

        /// <summary>An object that the level's ResetCenter resets on each start.</summary>
        static GameObject Resettable(string name, Vector3 position)
        {
            var go = new GameObject(name);
            go.transform.position = position;
            // Every resettable object shares Assets.resetCenter, the same one GameManager gets.
            go.Add<AutoReset>(new { Assets.resetCenter });
            return go;
        }

        /// <summary>The SoundManager that the buttons' PlaySound calls, in each scene that has buttons.</summary>
        static void Sound()
        {
            // The sound manager plays through an AudioSource on its own object.
            var sound = new GameObject("Sound");
            sound.Add<SoundManager>(new
            {
                Assets.clickSound,
                Assets.shineLongSound,
                Assets.shineShortSound,
                audioSource = sound.AddComponent<AudioSource>()
            });
        }

        static Camera Camera()
        {
            // Tagged MainCamera and placed 10 units back in z, looking at the 2D plane.
            var go = new GameObject("Main Camera") { tag = "MainCamera" };
            go.transform.position = new Vector3(0f, 2f, -10f);
            return go.AddComponent<Camera>();
        }

        static GameObject Box(string name, Vector3 center, Vector2 size, int layer)
        {
            // Returns the object so callers can change the collider, as the tutorial box does.
            var go = new GameObject(name) { layer = layer };
            go.transform.position = center;
            go.AddComponent<BoxCollider2D>().size = size;
            return go;
        }

        public static GameObject Child(GameObject parent, string name, Vector3 localPosition = default)
        {
            var go = new GameObject(name);
            // Parenting with worldPositionStays false, then setting localPosition, places the
            // child relative to its parent.
            go.transform.SetParent(parent.transform, false);
            go.transform.localPosition = localPosition;
            return go;
        }

        public static GameObject UI(string name, Transform parent, float x = 0f, float y = 0f)
        {
            var go = new GameObject(name);
            // A null parent leaves the object at the root, positioned by its anchored position.
            RectTransform rect = go.AddComponent<RectTransform>();
            rect.SetParent(parent, false);
            rect.anchoredPosition = new Vector2(x, y);
            return go;
        }

        public static Text Label(string name, Transform parent)
        {
            GameObject go = UI(name, parent);
            go.AddComponent<FontApplyer>();
            // If adding FontApplyer left a Text on the object, that one is reused; otherwise a new
            // one is added.
            return go.GetComponent<Text>() ?? go.AddComponent<Text>();
        }

        public static Image Image(GameObject go) => go.AddComponent<Image>();

        /// <summary>A button whose click calls the method on the target, with the click sound.</summary>
        static Button Button(Transform parent, string name, UnityEngine.Object target, string method)
        {
            GameObject go = UI(name, parent);
            Image(go);
            var button = go.AddComponent<Button>();
            // A null target leaves the button without a listener, but it still gets the click
            // sound.
            if (target is not null)
            {
                Host.Listen(button.onClick, target, method);
            }
            go.Add<PlaySound>();
            return button;
        }

        /// <summary>
        /// Fill runs on the new component, so a null fields object leaves its defaults.
        /// </summary>
        public static T Add<T>(this GameObject go, object fields = null) where T : Component => Fill(go.AddComponent<T>(), fields);

        /// <summary>Sets serialized fields from the properties of an anonymous object, by name.</summary>
        public static T Fill<T>(T target, object fields) where T : UnityEngine.Object
        {
            // Each property's name must match a serialized field of the target. For example, new {
            // Assets.resetCenter } sets resetCenter. A null fields object sets nothing.
            foreach (PropertyInfo property in fields?.GetType().GetProperties() ?? new PropertyInfo[0])
            {
                Host.Set(target, property.Name, property.GetValue(fields));
            }
            return target;
        }
    }
}
