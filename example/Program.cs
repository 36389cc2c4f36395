/*
 * The example host: makes the game's assets and scenes, starts "Boot" through the engine stand-in
 * and turns the commands read from standard input, one a line, into frames and input. The game's
 * log lines come out as they are written. The commands are listed in README.md.
 */
using System.Globalization;
using System.Reflection;
using JumpingCube;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Reads standard input line by line. It skips blank lines and lines starting with #, and stops
    /// at quit or at the end of input. Every other line is echoed with "&gt; " and its words go to
    /// Run, which matches the first word with guards on word count and arguments. A command that
    /// matches ends with one Host.Step. Wait, show and unmatched commands return without that step.
    /// Find resolves object names with an optional #n suffix, and InspectorButton uses reflection
    /// to press BitStrap button methods.
    /// </summary>
    public static class Program
    {
        public static void Main()
        {
            // Registers the assets and scenes before the first load, since LoadScene looks up
            // "Boot" by name.
            Scenes.Register();
            Host.LoadScene("Boot");
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                // Empty entries are dropped, so leading or repeated spaces produce no empty words.
                string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (words.Length == 0 || words[0].StartsWith("#"))
                {
                    continue;
                }
                if (words[0] == "quit")
                {
                    break;
                }
                // Only lines that reach this point are echoed, trimmed, before they run.
                Console.WriteLine("> " + line.Trim());
                Run(words);
            }
        }

        static void Run(string[] words)
        {
            // The second word is looked up for every command, but only click and drag use the
            // target.
            GameObject target = words.Length > 1 ? Find(words[1]) : null;
            // All the words after the first, rejoined so a gui label with spaces matches as one
            // string.
            string rest = string.Join(' ', words.Skip(1));
            float number = 0f;
            // The last word is parsed with the invariant culture, so "drag Slider 0.5" gives 0.5
            // whatever the system's decimal separator.
            bool numeric = words.Length > 1 && float.TryParse(words[^1], NumberStyles.Float, CultureInfo.InvariantCulture, out number);
            switch (words[0])
            {
                // wait returns here, so the Step at the end does not run.
                case "wait" when words.Length == 2 && numeric:
                    Host.Wait(number);
                    return;
                case "tap" when words.Length == 1:
                    Host.Tap();
                    break;
                case "click" when words.Length == 2 && target is not null:
                    Host.Click(target);
                    break;
                case "drag" when words.Length == 3 && target is not null && numeric:
                    Host.Drag(target, number);
                    break;
                // Escape gets one Step here and another after the switch.
                case "key" when words.Length == 2 && words[1] == "escape":
                    Host.Key(KeyCode.Escape);
                    Host.Step();
                    break;
                case "gui" when words.Length > 1 && Host.GuiButtons.Contains(rest):
                    Host.Gui(rest);
                    break;
                // A null from InspectorButton fails the pattern, so an unknown button falls
                // through to default.
                case "button" when words.Length == 3 && InspectorButton(words[1], words[2]) is Action press:
                    press();
                    break;
                case "load" when words.Length == 2 && Scenes.Names().Contains(words[1]):
                    SceneManager.LoadScene(words[1]);
                    break;
                case "show" when words.Length == 1:
                    Show();
                    return;
                // For commands that take a name, the message quotes the rest of the line: "click
                // Foo" with no Foo prints "nothing named Foo". Any other mismatch prints the whole
                // command.
                default:
                    bool named = words[0] is "click" or "drag" or "button" or "load" or "gui";
                    Console.WriteLine(named && words.Length > 1 ? "nothing named " + rest : "unknown command: " + string.Join(' ', words));
                    return;
            }
            // Every matched command except wait and show ends here with one Step.
            Host.Step();
        }

        /// <summary>The active object of that name; "name#2" is the second one of that name.</summary>
        static GameObject Find(string name)
        {
            string[] parts = name.Split('#');
            // "Level#2" gives index 1. No suffix, or a suffix that is not a number, gives 0. "#0"
            // gives -1, which ElementAtOrDefault turns into null.
            int index = parts.Length == 2 && int.TryParse(parts[1], out int n) ? n - 1 : 0;
            return Host.FindAll<Transform>().Select(t => t.gameObject).Where(go => go.name == parts[0]).ElementAtOrDefault(index);
        }

        /// <summary>Presses the [BitStrap.Button] method of that name of a component of the named object, or of the PlayerSetting asset; null when there is none.</summary>
        public static Action InspectorButton(string name, string method)
        {
            GameObject target = Find(name);
            // An object with that name wins over the asset. With neither, the list is empty and
            // the result is null.
            IEnumerable<object> owners = target is not null ? target.GetComponents()
                : name == Assets.playerSetting.name ? new object[] { Assets.playerSetting } : new object[0];
            // Matches public and non-public instance methods carrying the Button attribute,
            // inherited attributes included. The first match is wrapped in an action that invokes
            // it with no arguments.
            return owners.SelectMany(o => o.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                    .Where(m => m.Name == method && m.IsDefined(typeof(BitStrap.ButtonAttribute), true))
                    .Select(m => (Action)(() => m.Invoke(o, null))))
                .FirstOrDefault();
        }

        /// <summary>
        /// Includes components on inactive objects but drops those of children, leaving only the
        /// object's own.
        /// </summary>
        static IEnumerable<Component> GetComponents(this GameObject go) => go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go);

        static void Show()
        {
            // Prints the scene, the crystal total, every Text and every player with its position
            // and running state.
            Console.WriteLine("scene: " + SceneManager.GetActiveScene().name + ", crystals: " + PlayerData.GetTotalCrystal());
            foreach (Text text in Host.FindAll<Text>())
            {
                Console.WriteLine("  " + text.name + ": " + text.text);
            }
            foreach (Player player in Host.FindAll<Player>())
            {
                Console.WriteLine("  player at " + player.transform.position + (player.IsRunning() ? ", running" : ""));
            }
        }
    }
}
