/*
 * Tests of the level-authoring tools and the other inspector buttons on the example's scenes, and
 * of the BitStrap examples. Then the rules they rest on:
 * the analyst's time window, kept markers and config index; interpolation with too few targets or
 * more per gap; sorting by index or without renaming; a jump without gravity; a graph with nothing
 * or bad text stored.
 */
using AudioVisualizer;
using BitStrap.Examples;
using Example;
using UnityEngine;
using Xunit;

namespace JumpingCube.Tests
{
    public class ToolTests : GameTest
    {
        /// <summary>
        /// Collects the direct children of the named object in sibling order, so the name and
        /// position checks below also test the order the tools leave them in.
        /// </summary>
        static Transform[] Children(string name) => Enumerable.Range(0, Find(name).transform.childCount).Select(Find(name).transform.GetChild).ToArray();

        static string[] Names(string name) => Children(name).Select(t => t.name).ToArray();

        /// <summary>
        /// Loads the Desert scene before each lookup, so every analyst test starts from the scene's
        /// own settings rather than from changes made by an earlier test.
        /// </summary>
        static AudioDataAnalyst Analyst()
        {
            Host.LoadScene("Desert");
            return Find<AudioDataAnalyst>("Analyst");
        }

        [Fact]
        public void GenerateCubePlacesMarkersOnBandBeats()
        {
            AudioDataAnalyst analyst = Analyst();
            // Generating twice still yields four markers, so a second run with default settings
            // replaces the first run's markers instead of adding to them.
            Call(analyst, "GenerateCube");
            Call(analyst, "GenerateCube");
            Assert.Equal(new[] { "120:2", "240:4", "360:6", "480:8" }, Names("Markers"));
            Assert.Equal(new Vector3(40f, 9f, 0f), Children("Markers")[1].position);
            // Both the analyst's flag and the first config's flag are set, so the gizmo colour
            // assertion shows that the first config's band colour reaches Gizmos.color.
            analyst.drawDebug = analyst.configs[0].drawDebug = true;
            analyst.configs[0].bandValueColor = Color.red;
            Call(analyst, "OnDrawGizmos");
            Assert.Equal(Color.red, Gizmos.color);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void AnalystKeepsWindowOldMarkersAndConfigIndex()
        {
            AudioDataAnalyst analyst = Analyst();
            AudioDataAnalyst.Config config = analyst.configs[0];
            // With startTime at 5 only the last two markers of the full run remain; then, with
            // clearOld off and endTime at 7, only one more marker is appended after the kept two.
            config.startTime = 5f;
            Call(analyst, "GenerateCube");
            Host.Set(analyst, "clearOld", false);
            config.endTime = 7f;
            Call(analyst, "GenerateCube");
            Assert.Equal(new[] { "360:6", "480:8", "360:6" }, Names("Markers"));
            // After switching to config index 1, the marker count stays at three.
            Host.Set(analyst, "configIndexToGenerate", 1);
            Call(analyst, "GenerateCube");
            Assert.Equal(3, Names("Markers").Length);
        }

        [Fact]
        public void GenerateFillsBetweenBeats()
        {
            Host.LoadScene("Desert");
            var tool = Find<GenerateInterpolation>("Interpolation");
            // Calling Generate twice gives one child per gap, not two, so old fills are cleared
            // first. The expected x values 15 and 25 sit midway in each gap, consistent with beats
            // at 10, 20 and 30.
            Call(tool, "Generate");
            Call(tool, "Generate");
            Assert.Equal(new[] { "0:1.5", "1:2.5" }, Names("Between"));
            Assert.Equal(new[] { 15f, 25f }, Children("Between").Select(t => t.localPosition.x));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void InterpolationWithMoreOrTooFewTargets()
        {
            Host.LoadScene("Desert");
            var tool = Find<GenerateInterpolation>("Interpolation");
            // With two points per gap each interval is split into thirds. For the 10 to 20 gap
            // that gives 13.333 and 16.667, and for 20 to 30 it gives 23.333 and 26.667. Rounding
            // to three places absorbs float error.
            tool.num = 2;
            Call(tool, "Generate");
            Assert.Equal(new[] { 13.333, 16.667, 23.333, 26.667 }, Children("Between").Select(t => Math.Round(t.localPosition.x, 3)));
            // Removing two beats leaves too few targets to form a gap. The child list ends up
            // empty, so the earlier fills are still cleared.
            UnityEngine.Object.DestroyImmediate(Find("Beat10"));
            UnityEngine.Object.DestroyImmediate(Find("Beat20"));
            Call(tool, "Generate");
            Assert.Empty(Children("Between"));
        }

        [Fact]
        public void SortOrdersChildrenAndRenamesByTime()
        {
            Host.LoadScene("Desert");
            // Default sorting orders children by local x, which becomes 1, 2 and 3, and renames
            // each one with the Beat prefix and a time-based suffix.
            Call(Find<SortChildTransform>("Sorter"), "Sort");
            Assert.Equal(new[] { "Beat0.10", "Beat0.20", "Beat0.30" }, Names("Sorter"));
            Assert.Equal(new[] { 1f, 2f, 3f }, Children("Sorter").Select(t => t.localPosition.x));
        }

        [Fact]
        public void SortRenamesByIndexOrNotAtAll()
        {
            Host.LoadScene("Desert");
            var sorter = Find<SortChildTransform>("Sorter");
            // With RenameMethod.None the children are reordered but keep their original "Note"
            // names.
            sorter.renameMethod = SortChildTransform.RenameMethod.None;
            Call(sorter, "Sort");
            Assert.Equal(new[] { "Note 0.10", "Note 0.20", "Note 0.30" }, Names("Sorter"));
            sorter.renameMethod = SortChildTransform.RenameMethod.Index;
            // The prefix is null and the first child is moved to x = 5. The index names 0, 1, 2
            // then carry no prefix, and the moved child ends up last.
            sorter.namePrefix = null;
            Children("Sorter")[0].localPosition = new Vector3(5f, 0f, 0f);
            Call(sorter, "Sort");
            Assert.Equal(new[] { "0", "1", "2" }, Names("Sorter"));
            Assert.Equal(5f, Children("Sorter")[2].localPosition.x);
        }

        [Fact]
        public void CalculateMovingInfoFillsJump()
        {
            PlayerSetting setting = Assets.playerSetting;
            // Worked values from the asserts: jumpTime is 0.5 + 1/60, about 0.5167, and
            // jumpDistance is ten times that, about 5.167. jumpHeight is 30t − 60t² at t = 7/30,
            // which is 7 − 3.267, about 3.733.
            Call(setting, "CalculateMovingInfo");
            Assert.Equal(0.5f + 1f / 60f, setting.jumpTime, 4);
            Assert.Equal(10f * (0.5f + 1f / 60f), setting.jumpDistance, 4);
            Assert.Equal(30f * (7f / 30f) - 60f * (7f / 30f) * (7f / 30f), setting.jumpHeight, 4);
            // With gravity at zero, the recalculation must still finish without logging errors,
            // giving a distance of 0 and a height of −0.5.
            setting.gravity = 0f;
            Call(setting, "CalculateMovingInfo");
            Assert.Equal(0f, setting.jumpDistance);
            Assert.Equal(-0.5f, setting.jumpHeight, 4);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void MenuButtonsSetBarHeightsAndPlaySounds()
        {
            StartMenu();
            var bar = Find<FreqBandHeight>("BarHeight");
            var renderer = bar.GetComponent<SpriteRenderer>();
            // Each button copies the renderer's current height into the bar, so 2.5 becomes
            // minHeight and 6 becomes maxHeight.
            renderer.size = new Vector2(1f, 2.5f);
            Press("BarHeight", "SetCurrentSizeToMinHeight");
            renderer.size = new Vector2(1f, 6f);
            Press("BarHeight", "SetCurrentSizeToMaxHeight");
            Assert.Equal((2.5f, 6f), (bar.minHeight, bar.maxHeight));

            var sound = Find<SoundManager>("Sound");
            var source = sound.GetComponent<AudioSource>();
            // The one-shot record is cleared first, so the assertion sees only the three presses,
            // in press order.
            source.oneShots.Clear();
            Press("Sound", "PlayClick");
            Press("Sound", "PlayShineLong");
            Press("Sound", "PlayShineShort");
            Assert.Equal(new[] { Assets.clickSound, Assets.shineLongSound, Assets.shineShortSound }, source.oneShots);
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void LevelButtonsResetTriggerAndPlay()
        {
            Host.LoadScene("Desert");
            var bonus = Find<Bonus>("Crystal1");
            var sprite = bonus.GetComponentInChildren<SpriteRenderer>();
            // The disappear effect hides the sprite and swaps the Idle particles for Pickup; the
            // idle effect reverses both.
            Press("Crystal1", "ShowDisappearEffect");
            Assert.True(!sprite.enabled && Find<ParticleSystem>("Pickup").isPlaying && !Find<ParticleSystem>("Idle").isPlaying);
            Press("Crystal1", "ShowIdleEffect");
            Assert.True(sprite.enabled && Find<ParticleSystem>("Idle").isPlaying && !Find<ParticleSystem>("Pickup").isPlaying);

            // Clearing the shader globals first makes the assertions depend on the Reset buttons:
            // the overlay must come back as the first level's target texture, and the gray values
            // as 0.2 and 0.1.
            Shader.SetGlobalTexture("_overlay", null);
            Shader.SetGlobalFloat("_grayStart", 0f);
            Press("ColorOverlay", "Reset");
            Press("Gray", "Reset");
            Assert.Same(Assets.levels[0].colorInfo.targetTexture, Shader.GetGlobalTexture("_overlay"));
            Assert.Equal((0.2f, 0.1f), (Shader.GetGlobalFloat("_grayStart"), Shader.GetGlobalFloat("_grayOffset")));

            var drum = Find<PlayAnimation>("Drum");
            Press("Drum", "Trigger");
            Press("Drum", "Reset");
            // Only the last two triggers are checked, since the animator may already hold triggers
            // from loading the scene.
            Assert.Equal(new[] { "Play", "Reset" }, drum.GetComponent<Animator>().triggers.TakeLast(2));

            var trigger = Find<TriggerByPlayerPosition>("SignTrigger");
            // CopyPosition switches the trigger to UseTargetPosition and stores (14, 0, 0) as its
            // target.
            Press("SignTrigger", "CopyPosition");
            Assert.Equal((TriggerByPlayerPosition.Method.UseTargetPosition, new Vector3(14f, 0f, 0f)), (trigger.method, trigger.targetPosition));

            var source = Find<AudioSource>("Music");
            Press("Music", "StartSampling");
            Assert.True(source.isPlaying);
            // The source is stopped after the sampling check, so the next assertion shows that
            // Play starts it again.
            source.Stop();
            var player = Find<AudioDataPlayer>("Music");
            Press("Music", "Play");
            Assert.True(source.isPlaying && player.IsPlaying());
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void DragonButtonAddsTargetBeat()
        {
            Host.LoadScene("Volcano");
            var fire = Find<DragonFireController>("Dragon");
            // A press appends a third entry whose transform is the newly created "NewBeat" object.
            // With beatTransform null, a second press leaves the array at three entries.
            Press("Dragon", "AddTargetBeat");
            var beats = Field<DragonFireController.FireData[]>(fire, "targetBeats");
            Assert.Equal(3, beats.Length);
            Assert.Same(Find("NewBeat").transform, beats[2].targetTransform);
            Host.Set(fire, "beatTransform", null);
            Press("Dragon", "AddTargetBeat");
            Assert.Equal(3, Field<DragonFireController.FireData[]>(fire, "targetBeats").Length);
        }

        [Fact]
        public void ProbeLogsHitsToTheRight()
        {
            Host.LoadScene("Examples");
            // Two steps are enough for the probe to log both hits with their indices.
            Host.Step(2);
            Assert.True(Logged("[0] Box (UnityEngine.Transform) (-1.00, 0.00) (0.30, -0.45)"));
            Assert.True(Logged("[1] Box (UnityEngine.Transform) (-1.00, 0.00) (0.30, 0.45)"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void GetALotOfCrystalButtonGivesAndShowsCrystals()
        {
            StartMenu();
            Click("GetALotOfCrystal");
            // The total is shown with a thousands separator. Starting a new session and reading
            // 10000 back shows the amount was stored, not only displayed.
            Assert.Equal("10,000", Find<UnityEngine.UI.Text>("TotalCrystal").text);
            NewSession();
            Assert.Equal(10000, PlayerData.GetTotalCrystal());
        }

        [Fact]
        public void GetComponentInParentIncludingInactiveLogsRigidbody()
        {
            Host.LoadScene("Examples");
            Press("ComponentExample", "GetComponentInParentIncludingInactive");
            Press("GameObjectExample", "GetComponentInParentIncludingInactive");
            // Each of the two buttons logs the Rigidbody found once. Afterwards neither parent
            // object can be found in the scene.
            Assert.Equal(2, Host.Log.Count(line => line.Contains("Found component 'Body (UnityEngine.Rigidbody)'")));
            Assert.Null(Host.Find("ComponentParent") ?? Host.Find("GameObjectParent"));
            Assert.Equal(0, Host.Errors);
        }

        [Fact]
        public void GraphKeepsSharedAndCircularLinksThroughCopy()
        {
            var graph = ScriptableObject.CreateInstance<MyGraph>();
            var a = new MyGraphNode { x = 1, y = 2, value = 3 };
            var b = new MyGraphNode { value = 4, input = a };
            a.input = b;
            // a and b point at each other, and the third node shares b as its input, so the copy
            // must keep both a cycle and a shared link.
            graph.nodes.AddRange(new[] { a, b, new MyGraphNode { input = b } });
            List<MyGraphNode> nodes = UnityEngine.Object.Instantiate(graph).nodes;
            Assert.Equal(3, nodes.Count);
            // The copy holds new node objects, yet its links point at the copy's own nodes in the
            // same pattern as the original.
            Assert.NotSame(a, nodes[0]);
            Assert.Equal((1, 2, 3, 4), (nodes[0].x, nodes[0].y, nodes[0].value, nodes[1].value));
            Assert.Same(nodes[1], nodes[0].input);
            Assert.Same(nodes[0], nodes[1].input);
            Assert.Same(nodes[1], nodes[2].input);
        }

        [Fact]
        public void GraphWithNothingOrBadTextStoredIsEmpty()
        {
            var graph = ScriptableObject.CreateInstance<MyGraph>();
            foreach (string stored in new[] { null, "not json" })
            {
                // nodes is set to null before each round, so the empty list seen afterwards must
                // come from deserialization, for both a null and an unparsable stored string.
                graph.nodes = null;
                Host.Set(graph, "serialized", stored);
                ((ISerializationCallbackReceiver)graph).OnAfterDeserialize();
                Assert.Empty(graph.nodes);
            }
        }
    }
}
