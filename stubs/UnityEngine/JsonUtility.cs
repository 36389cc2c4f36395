/*
 * Stand-in for the Unity engine: JsonUtility, with the engine's rules on top of Newtonsoft.Json.
 * Only the serialized fields are written (public and not [NonSerialized], or [SerializeField]; no
 * properties), with nested [Serializable] classes, arrays and lists; a null string is written as ""
 * and a null array or list as []. ISerializationCallbackReceiver is called before writing and after
 * reading, nested objects too. Reading replaces collections, makes a type without a parameterless
 * constructor all the same, and leaves no serialized field null (missing or null in the text: an
 * empty string or collection, a new nested object). Empty or bad JSON throws an ArgumentException.
 */
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new EngineContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace
        };

        public static string ToJson(object obj) => obj is null ? "" : JsonConvert.SerializeObject(obj, Settings);

        public static T FromJson<T>(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                throw new ArgumentException("JSON parse error: The document is empty.");
            }
            try
            {
                return JsonConvert.DeserializeObject<T>(json, Settings);
            }
            catch (JsonException e)
            {
                throw new ArgumentException("JSON parse error: " + e.Message, e);
            }
        }

        /// <summary>Which members are written, how objects are made, and the callbacks around them.</summary>
        sealed class EngineContractResolver : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type objectType)
            {
                return SerializedFields.Of(objectType).Cast<MemberInfo>().ToList();
            }

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                JsonProperty property = base.CreateProperty(member, memberSerialization);
                property.Readable = property.Writable = true;
                property.Ignored = false;
                property.ValueProvider = new EmptyForNull(property.ValueProvider, ((FieldInfo)member).FieldType);
                return property;
            }

            protected override JsonObjectContract CreateObjectContract(Type objectType)
            {
                JsonObjectContract contract = base.CreateObjectContract(objectType);
                contract.CreatorParameters.Clear();
                contract.OverrideCreator = _ => SerializedFields.New(objectType);
                contract.OnDeserializedCallbacks.Add((target, context) => SerializedFields.FillNulls(target));
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(objectType))
                {
                    contract.OnSerializingCallbacks.Add((target, context) => ((ISerializationCallbackReceiver)target).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((target, context) => ((ISerializationCallbackReceiver)target).OnAfterDeserialize());
                }
                return contract;
            }
        }

        /// <summary>Reads a field as the engine writes it: a null string as "", a null array or list as empty.</summary>
        sealed class EmptyForNull : IValueProvider
        {
            readonly IValueProvider inner;
            readonly Type type;

            internal EmptyForNull(IValueProvider inner, Type type)
            {
                this.inner = inner;
                this.type = type;
            }

            public void SetValue(object target, object value) => inner.SetValue(target, value);

            public object GetValue(object target)
            {
                return inner.GetValue(target) ?? (type == typeof(string) ? ""
                    : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0)
                    : type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>) ? Activator.CreateInstance(type)
                    : null);
            }
        }
    }
}
