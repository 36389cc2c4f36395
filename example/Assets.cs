/*
 * The example host's assets, what the editor keeps as asset files: settings, colours, fonts, the
 * reset centre, three levels with music made of tones and band data over time, two skins with
 * their prefabs, and the AppManager. Art is blank.
 */
using AudioVisualizer;
using JumpingCube;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Builds every ScriptableObject, synthesized clip and prefab the example game reads, and keeps
    /// them in static fields for Scenes and Program. Make fills these fields in order, because
    /// later assets read earlier ones: the player prefabs take playerSetting and juicySetting, the
    /// skin button takes the fonts, and the AppManager takes the level and skin arrays. Asset
    /// creates, names and fills each ScriptableObject through Scenes.Fill. Tones and Bands derive a
    /// level's clip and its band data from the same notes and length, so the two agree beat by
    /// beat. Each call to Make replaces every field with new objects.
    /// </summary>
    public static class Assets
    {
        /// <summary>
        /// Layer index 8 for ground colliders. The ground contact filter masks it as 1 &lt;&lt; 8 =
        /// 256, and Scenes puts every ground, obstacle and ceiling box on it.
        /// </summary>
        public const int GroundLayer = 8;
        /// <summary>
        /// Layer given to the root of each skin's player prefab.
        /// </summary>
        public const int PlayerLayer = 9;
        /// <summary>
        /// Samples per second of every synthesized clip. Bands also divides by it to turn a note
        /// frequency into a bin of a 1024-wide spectrum.
        /// </summary>
        const int SampleRate = 8000;

        /// <summary>
        /// These fields are null until Make runs, and they point to new objects after each run.
        /// Scenes and Program read them while building scenes and handling commands.
        /// </summary>
        public static PlayerSetting playerSetting;
        public static ScaleJuicySetting juicySetting;
        public static ColorChangeInfo defaultColor;
        public static ColorChangeInfo disabledColor;
        public static ColorChangeInfo flashColor;
        public static FontSettings normalFont;
        public static FontSettings warnFont;
        public static ResetCenter resetCenter;
        public static LevelInfo[] levels;
        public static SkinInfo[] skins;
        public static AppManager appManager;
        public static AudioClip silence;
        public static AudioClip clickSound;
        public static AudioClip shineLongSound;
        public static AudioClip shineShortSound;
        public static GameObject skinButtonPrefab;
        public static GameObject fireballPrefab;
        public static GameObject markerPrefab;

        /// <summary>Makes every asset anew; call it after Host.Reset, which destroys the prefabs.</summary>
        public static void Make()
        {
            // Only colliders on the ground layer pass this filter, and trigger colliders are
            // skipped. PlayerSuperMode on each player prefab gets this same filter.
            playerSetting = Asset<PlayerSetting>("PlayerSetting", new
            {
                groundContactFilter = new ContactFilter2D { useLayerMask = true, layerMask = 1 << GroundLayer, useTriggers = false }
            });
            // A null field object leaves every serialized field at its default.
            juicySetting = Asset<ScaleJuicySetting>("ScaleJuicySetting", null);
            // The two menu colours have zero duration, while the flash colour used by the level's
            // lamp has 0.5 s.
            defaultColor = Color("Default", 0f);
            disabledColor = Color("Disabled", 0f);
            flashColor = Color("Flash", 0.5f);
            normalFont = Asset<FontSettings>("Normal", new { font = new Font { name = "Regular" }, fontSize = 40, color = UnityEngine.Color.white });
            warnFont = Asset<FontSettings>("Warning", new { font = new Font { name = "Regular" }, fontSize = 40, color = UnityEngine.Color.red });
            resetCenter = ScriptableObject.CreateInstance<ResetCenter>();
            // A single note of 0 Hz gives sin(0) = 0 for every sample, so this is one second (8000
            // samples) of silence, used as the menu music clip.
            silence = Tones("Silence", 1f, new float[] { 0f });
            // 0.1 s gives 800 samples at 1200 Hz. Since the fade runs over a 0.5 s beat, the clip
            // ends at 0.8 of full amplitude, not at zero.
            clickSound = Tones("Click", 0.1f, new float[] { 1200f });
            shineLongSound = Tones("ShineLong", 1f, new float[] { 2400f });
            shineShortSound = Tones("ShineShort", 0.3f, new float[] { 2400f });

            // Order matters: Scenes gives the authoring tools only to levels[0] and points the
            // menu tutorial at the first level button. Each entry passes the same seconds and
            // notes to both the clip and the band data.
            levels = new[]
            {
                Level("Desert", 3, 0, 9f, new float[] { 150f, 300f, 600f, 1200f }, "Music: the Desert theme, made of four tones."),
                Level("BarnDance", 2, 0, 7f, new float[] { 300f, 2400f }, ""),
                Level("Volcano", 2, 100, 8f, new float[] { 150f, 1200f, 600f }, "Music: the Volcano theme.")
            };
            // Only the gold skin costs crystals, and only it moves its eye with MoveByBody.
            skins = new[] { Skin("DefaultSkin", 0, false), Skin("GoldSkin", 100, true) };

            // The three bonus rates add up to 100, and extraBonusFall is a separate 20-crystal
            // bonus. allLevels and allSkins are the arrays built above, so they must exist before
            // this call.
            appManager = Asset<AppManager>("AppManager", new
            {
                clearReward = 50,
                extraBonusRates = new[]
                {
                    new ExtraBonusRate { rate = 50f, bonus = new ExtraBonus { bonusType = ExtraBonus.BonusType.Crystal, crystal = 100 } },
                    new ExtraBonusRate { rate = 25f, bonus = new ExtraBonus { bonusType = ExtraBonus.BonusType.Level } },
                    new ExtraBonusRate { rate = 25f, bonus = new ExtraBonus { bonusType = ExtraBonus.BonusType.Skin } }
                },
                extraBonusFall = new ExtraBonus { bonusType = ExtraBonus.BonusType.Crystal, crystal = 20 },
                allLevels = levels,
                allSkins = skins,
                teamInfo = "Made by the JumpingCube team."
            });

            // The root Image doubles as skinImage, and the Button's click is a persistent listener
            // that calls SkinButton.OnClick.
            skinButtonPrefab = Host.MakePrefab("SkinButton", root =>
            {
                Image image = Scenes.Image(root);
                Button button = root.AddComponent<Button>();
                root.Add<PlaySound>();
                // bottomGroup is both a field of SkinButton and the parent of its price label.
                GameObject bottomGroup = Scenes.UI("Price", root.transform);
                var skinButton = root.Add<SkinButton>(new
                {
                    skinImage = image,
                    lockIcon = Scenes.UI("Lock", root.transform),
                    checkedIcon = Scenes.UI("Checked", root.transform),
                    newTag = Scenes.UI("New", root.transform),
                    bottomGroup,
                    bottomText = Scenes.Label("PriceText", bottomGroup.transform),
                    normalFontSetting = normalFont,
                    notEnoughFontSetting = warnFont
                });
                Host.Listen(button.onClick, skinButton, "OnClick");
            });
            // The prefab that DragonFireController receives as fireballPrefab, with liveTime 3 and
            // dieOnHit set.
            fireballPrefab = Host.MakePrefab("Fireball", root =>
            {
                root.Add<Projectile>(new { liveTime = 3f, dieOnHit = true, colliderRadious = 1f });
                Scenes.Child(root, "Flame").AddComponent<ParticleSystem>();
            });
            // Marker prefab handed to the level-authoring tools in Scenes.
            markerPrefab = Host.MakePrefab("Marker", root => root.AddComponent<SpriteRenderer>());
        }

        public static T Asset<T>(string name, object fields) where T : ScriptableObject
        {
            // The name matters wherever objects are found by it, as Program.InspectorButton does
            // with playerSetting.
            T asset = ScriptableObject.CreateInstance<T>();
            asset.name = name;
            return Scenes.Fill(asset, fields);
        }

        static ColorChangeInfo Color(string name, float duration)
        {
            // The texture is named after the colour asset.
            return Asset<ColorChangeInfo>(name, new { targetTexture = new Texture { name = name }, duration });
        }

        /// <summary>One sine tone a beat of half a second, cycling through the notes, fading within the beat.</summary>
        static AudioClip Tones(string name, float seconds, float[] notes)
        {
            // The sample count is truncated: Desert's 9 s gives 72000 samples.
            int count = (int)(seconds * SampleRate);
            var data = new float[count];
            for (int i = 0; i < count; i++)
            {
                float t = i / (float)SampleRate;
                // Beats are 0.5 s long and the notes cycle by beat. At t = 1.2 s the beat is 2, so
                // Desert plays notes[2] = 600 Hz.
                int beat = (int)(t / 0.5f);
                // The envelope falls linearly from 1 at each beat's start to 0 at its end, scaled
                // to a 0.5 peak. At t = 1.2 s it is 1 - 0.2 / 0.5 = 0.6.
                data[i] = 0.5f * Mathf.Sin(2f * Mathf.PI * notes[beat % notes.Length] * t) * (1f - (t - beat * 0.5f) / 0.5f);
            }
            // The clip is mono, not streamed, and has exactly count samples, which SetData fills
            // from offset 0.
            AudioClip clip = AudioClip.Create(name, count, 1, SampleRate, false);
            clip.SetData(data, 0);
            return clip;
        }

        /// <summary>Band values every 1/60 s: the band of each beat's note, fading within the beat.</summary>
        static AudioData Bands(string name, float seconds, float[] notes)
        {
            // One frame per 1/60 s, truncated: 9 s gives 540 frames, and times holds one entry per
            // frame.
            int frames = (int)(seconds * 60f);
            AudioData data = Asset<AudioData>(name, new { totalSeconds = seconds, frames, times = new float[frames], highest = new float[8] });
            // The loop indexes data.bands[band][f] and data.freqs[band][f] up to frames - 1, so
            // these two calls must run first with the frame count.
            data.SetBandSize(frames);
            data.CreateBands();
            for (int f = 0; f < frames; f++)
            {
                float t = f / 60f;
                int beat = (int)(t / 0.5f);
                // A note's bin in a 1024-wide spectrum: 600 Hz gives 600 * 1024 / 8000 = 76.8.
                float bin = notes[beat % notes.Length] * 1024f / SampleRate;
                // The band is floor(log2(bin + 2)) - 1, kept within 0..7. A bin of 76.8 gives
                // floor(6.3) - 1 = 5. Desert's 150, 300, 600 and 1200 Hz land in bands 3, 4, 5 and
                // 6, and 2400 Hz lands in band 7.
                int band = Mathf.Clamp((int)Math.Log2(bin + 2f) - 1, 0, 7);
                data.times[f] = t;
                // Only the band of this frame's note is written. It gets the same envelope as
                // Tones, taken at frame time.
                data.bands[band][f] = 1f - (t - beat * 0.5f) / 0.5f;
                // freqs is the band value times 10, so its peak is 10. highest keeps the largest
                // freqs value seen in each band.
                data.freqs[band][f] = data.bands[band][f] * 10f;
                data.highest[band] = Math.Max(data.highest[band], data.freqs[band][f]);
            }
            return data;
        }

        /// <summary>
        /// Because the clip and band data come from the same seconds and notes, their beats line
        /// up. The volume curve rises over the first tenth, holds until 0.9 and falls back to 0.
        /// The demo runs from 1 s to 5 s.
        /// </summary>
        static LevelInfo Level(string levelName, int crystals, int price, float seconds, float[] notes, string author)
        {
            return Asset<LevelInfo>(levelName, new
            {
                levelName,
                totalCrystalNum = crystals,
                unlockRequire = price,
                levelSprite = new Sprite { name = levelName },
                levelSpriteLocked = new Sprite { name = levelName + "Locked" },
                demoAudioClip = Tones(levelName, seconds, notes),
                demoAudioData = Bands(levelName, seconds, notes),
                volumeCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.1f, 1f), new Keyframe(0.9f, 1f), new Keyframe(1f, 0f)),
                demoStartSecond = 1f,
                demoEndSecond = 5f,
                colorInfo = Color(levelName, 0.5f),
                musicAuthorInfo = author
            });
        }

        /// <summary>A skin: the player prefab with its body parts, a tail and a hit-ground effect.</summary>
        static SkinInfo Skin(string skinName, int price, bool moveByBody)
        {
            // Player is added before ScaleJuicy, which takes it as its player field. The root sits
            // on the player layer with a trigger box collider and a kinematic Rigidbody2D.
            GameObject player = Host.MakePrefab(skinName + "Player", root =>
            {
                root.layer = PlayerLayer;
                var runner = root.Add<Player>(new { playerSetting });
                root.Add<PlayerInput>();
                root.Add<DieEffect>();
                root.Add<PlayerSuperMode>(new { filter = playerSetting.groundContactFilter });
                root.AddComponent<BoxCollider2D>().isTrigger = true;
                root.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
                GameObject body = Scenes.Child(root, "Body");
                var sprite = Scenes.Child(body, "Sprite").AddComponent<SpriteRenderer>();
                body.Add<ScaleJuicy>(new { setting = juicySetting, player = runner, spriteRender = sprite });
                GameObject eye = Scenes.Child(body, "Eye", new Vector3(0.2f, 0.2f, 0f));
                eye.AddComponent<SpriteRenderer>();
                // The skin's flag chooses the eye's follow component: MoveByBody with lerpSpeed 10
                // when set, ScaleByBody otherwise.
                if (moveByBody)
                {
                    eye.Add<MoveByBody>(new { lerpSpeed = 10f });
                }
                else
                {
                    eye.Add<ScaleByBody>();
                }
            });
            GameObject tail = Host.MakePrefab(skinName + "Tail", root =>
            {
                root.Add<DefaultParticleTailEffect>(new { stopWhenJump = true });
                root.AddComponent<ParticleSystem>();
            });
            GameObject hitGround = Host.MakePrefab(skinName + "HitGround", root =>
            {
                root.Add<DefaultHitGroundEffect>(new { emissionCount = 6, velocityThreshold = 10f, showWhenInverse = true });
                root.AddComponent<ParticleSystem>();
            });
            // SkinInfo holds the effect components that GetComponent finds on the tail and
            // hit-ground prefabs, not the prefab objects themselves.
            return Asset<SkinInfo>(skinName, new
            {
                skinName,
                unlockRequire = price,
                previewSprite = new Sprite { name = skinName },
                playerPrefab = player,
                tailEffect = tail.GetComponent<TailEffect>(),
                hitGroundEffect = hitGround.GetComponent<HitGroundEffect>()
            });
        }
    }
}
