/*
 * The tests' shared start: each test runs alone in a fresh engine world, with a fresh save folder
 * and the example's assets and scenes registered, as the program joins them.
 */
using System.Reflection;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace JumpingCube.Tests
{
    public abstract class GameTest : IDisposable
    {
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        protected readonly string dataPath = Directory.CreateTempSubdirectory("jc").FullName;

        protected GameTest()
        {
            Environment.SetEnvironmentVariable("PERSISTENT_DATA_PATH", dataPath);
            Host.Reset();
            NewSession();
            Scenes.Register();
        }

        public void Dispose()
        {
            Host.Reset();
            Directory.Delete(dataPath, true);
        }

        /// <summary>A new start of the app: PlayerData forgets what it read and reads the save again.</summary>
        protected static void NewSession() => typeof(PlayerData).GetField("_data", Any).SetValue(null, null);

        /// <summary>Boots as the player does and waits until the menu is open and analytics is ready.</summary>
        protected static void StartMenu()
        {
            Host.LoadScene("Boot");
            Host.Wait(2.5f);
            Assert.True(SpinWait.SpinUntil(() => Field<Firebase.DependencyStatus>(FirebaseManager.Instance, "dependencyStatus") == Firebase.DependencyStatus.Available, 5000));
        }

        /// <summary>The active object of that name in the loaded scenes (the nth one of that name).</summary>
        protected static GameObject Find(string name, int nth = 1)
        {
            return Host.FindAll<Transform>().Select(t => t.gameObject).Where(go => go.name == name).ElementAtOrDefault(nth - 1)
                ?? throw new ArgumentException("no active object named " + name);
        }

        protected static T Find<T>(string name) => Find(name).GetComponent<T>();

        /// <summary>A pointer click on the named object, delivered on the next frame.</summary>
        protected static void Click(string name, int nth = 1)
        {
            Host.Click(Find(name, nth));
            Host.Step();
        }

        protected static void Tap()
        {
            Host.Tap();
            Host.Step();
        }

        /// <summary>Steps frames until the condition holds, failing after the given seconds of game time.</summary>
        protected static void WaitFor(Func<bool> condition, float seconds = 10f)
        {
            for (int frame = 0; !condition(); frame++)
            {
                Assert.True(frame < seconds * 60f, "condition not met in " + seconds + " s");
                Host.Step();
            }
        }

        protected static bool Logged(string text) => Host.Log.Any(line => line.Contains(text));

        /// <summary>Reads a field of any visibility, declared on the type or a base type.</summary>
        protected static T Field<T>(object target, string name)
        {
            for (Type type = target.GetType(); type is not null; type = type.BaseType)
            {
                FieldInfo field = type.GetField(name, Any);
                if (field is not null)
                {
                    return (T)field.GetValue(target);
                }
            }
            throw new ArgumentException("no field " + name);
        }

        /// <summary>Presses an inspector button of the named object, as the example's `button` command does.</summary>
        protected static void Press(string name, string method) => Program.InspectorButton(name, method)();

        /// <summary>Calls a method of any visibility, as an inspector button or the engine would.</summary>
        protected static object Call(object target, string name, params object[] args)
        {
            return target.GetType().GetMethods(Any).First(m => m.Name == name && m.GetParameters().Length == args.Length).Invoke(target, args);
        }
    }
}
