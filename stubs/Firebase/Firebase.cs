/*
 * Replacement of Firebase for Unity: an analytics service stand-in. The dependency check answers
 * Available on a later frame, as the real check completes asynchronously; each analytics event is
 * written to the log as one line with its parameters, e.g.
 * "Analytics event: finish_level_Desert crystal_collected=3 collect_rate=0.5".
 */
using System.Globalization;
using UnityEngine;

namespace Firebase
{
    public enum DependencyStatus
    {
        Available,
        UnavailableOther
    }

    public sealed class FirebaseApp
    {
        FirebaseApp() { }

        /// <summary>Completes on a later frame: the stand-in needs nothing, so everything is available.</summary>
        public static Task<DependencyStatus> CheckAndFixDependenciesAsync()
        {
            var completion = new TaskCompletionSource<DependencyStatus>();
            Engine.Later(0f, () => completion.SetResult(DependencyStatus.Available));
            return completion.Task;
        }
    }
}

namespace Firebase.Analytics
{
    public class Parameter
    {
        internal readonly string name;
        internal readonly object value;

        public Parameter(string parameterName, long parameterValue) : this(parameterName, (object)parameterValue) { }

        public Parameter(string parameterName, double parameterValue) : this(parameterName, (object)parameterValue) { }

        Parameter(string name, object value)
        {
            this.name = name;
            this.value = value;
        }

        public override string ToString() => name + "=" + Convert.ToString(value, CultureInfo.InvariantCulture);
    }

    public static class FirebaseAnalytics
    {
        public static void LogEvent(string name) => LogEvent(name, Array.Empty<Parameter>());

        public static void LogEvent(string name, string parameterName, long parameterValue) => LogEvent(name, new Parameter(parameterName, parameterValue));

        public static void LogEvent(string name, params Parameter[] parameters)
        {
            Debug.Log(string.Join(" ", new[] { "Analytics event: " + name }.Concat(parameters.Select(p => p.ToString()))));
        }
    }
}
