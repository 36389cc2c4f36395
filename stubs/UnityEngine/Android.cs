/*
 * Stand-in for the Unity engine: the bridge to Java on an Android device. There is no device, so a
 * static field read or a method call writes a log line of the call and answers true for a bool, a
 * new object standing for the result for an AndroidJavaObject, and the default otherwise. Dispose
 * has no Java reference to release.
 */
namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        /// <summary>What this object stands for, as written in the log: a class name or the call that gave it.</summary>
        readonly string description;

        internal AndroidJavaObject(string description)
        {
            this.description = description;
        }

        public void Dispose() { }

        public T GetStatic<T>(string fieldName) => Answer<T>(description + "." + fieldName);

        public T Call<T>(string methodName, params object[] args)
        {
            return Answer<T>(description + "." + methodName + "(" + string.Join(", ", args) + ")");
        }

        static T Answer<T>(string call)
        {
            Debug.Log("Android: " + call);
            if (typeof(T) == typeof(bool))
            {
                return (T)(object)true;
            }
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(call) : default;
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
