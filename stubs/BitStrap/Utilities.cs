/*
 * Replacement of BitStrap: GetComponentInParent that can include inactive objects, and
 * EditorGraphSerializer, which writes an object graph to text through Newtonsoft.Json keeping shared
 * and circular references, and reads it back as an Option (none for missing or bad text).
 */
using Newtonsoft.Json;
using UnityEngine;

namespace BitStrap
{
    public static class GameObjectExtensions
    {
        /// <summary>The first T on the object itself, then on each parent; inactive objects only when asked.</summary>
        public static T GetComponentInParent<T>(this GameObject gameObject, bool includeInactive)
        {
            for (Transform t = gameObject.transform; t is not null; t = t.parent)
            {
                if ((includeInactive || t.gameObject.activeInHierarchy) && t.gameObject.GetComponent(typeof(T)) is T found)
                {
                    return found;
                }
            }
            return default;
        }
    }

    public static class ComponentExtensions
    {
        public static T GetComponentInParent<T>(this Component component, bool includeInactive)
        {
            return GameObjectExtensions.GetComponentInParent<T>(component.gameObject, includeInactive);
        }
    }

    /// <summary>A value that may be missing.</summary>
    public readonly struct Option<T>
    {
        readonly T value;
        readonly bool hasValue;

        internal Option(T value)
        {
            this.value = value;
            hasValue = value is not null;
        }

        public R Match<R>(Func<T, R> some, Func<R> none) => hasValue ? some(value) : none();
    }

    public static class EditorGraphSerializer
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            PreserveReferencesHandling = PreserveReferencesHandling.Objects
        };

        public static string Serialize<T>(T value) => JsonConvert.SerializeObject(value, Settings);

        public static Option<T> Deserialize<T>(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default;
            }
            try
            {
                return new Option<T>(JsonConvert.DeserializeObject<T>(text, Settings));
            }
            catch (JsonException)
            {
                return default;
            }
        }
    }
}
