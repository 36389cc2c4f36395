/*
 * Stand-in for the Unity engine: the serialized fields and Instantiate. A field is serialized as
 * the engine does it: public and not [NonSerialized], or [SerializeField], in the class and every
 * base class, of a type the engine can store. Instantiate copies a whole hierarchy: each
 * component is a new instance whose serialized fields are copied, references into the copied
 * hierarchy point at their copies, assets are shared, and the copy gets its messages once whole.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    internal static class SerializedFields
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> cache = new Dictionary<Type, FieldInfo[]>();

        internal static FieldInfo[] Of(Type type)
        {
            lock (cache)
            {
                if (!cache.TryGetValue(type, out FieldInfo[] fields))
                {
                    var list = new List<FieldInfo>();
                    for (Type t = type; t is not null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                    {
                        list.InsertRange(0, t.GetFields(Members).Where(IsSerialized));
                    }
                    cache[type] = fields = list.ToArray();
                }
                return fields;
            }
        }

        static bool IsSerialized(FieldInfo field)
        {
            bool marked = field.IsPublic ? !field.IsDefined(typeof(NonSerializedAttribute), false) : field.IsDefined(typeof(SerializeField), true);
            return marked && !field.IsInitOnly && !field.IsLiteral && CanStore(field.FieldType, true);
        }

        internal static bool CanStore(Type type, bool allowCollection)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }
            if (type.IsArray)
            {
                return allowCollection && type.GetArrayRank() == 1 && CanStore(type.GetElementType(), false);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return allowCollection && CanStore(type.GetGenericArguments()[0], false);
            }
            return type.IsDefined(typeof(SerializableAttribute), false) && !type.IsAbstract && !type.IsInterface
                && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System");
        }

        /// <summary>
        /// Gives null serialized fields what the engine's serializer gives them: an empty string,
        /// array or list, or a new instance of a plain [Serializable] class.
        /// </summary>
        internal static void FillNulls(object target, int depth = 0)
        {
            foreach (FieldInfo field in Of(target.GetType()))
            {
                Type type = field.FieldType;
                if (depth > 7 || type.IsValueType || typeof(Object).IsAssignableFrom(type) || field.GetValue(target) is not null)
                {
                    continue;
                }
                object value = type == typeof(string) ? "" : type.IsArray ? Array.CreateInstance(type.GetElementType(), 0) : New(type);
                if (!type.IsArray && !type.IsGenericType && type != typeof(string))
                {
                    FillNulls(value, depth + 1);
                }
                field.SetValue(target, value);
            }
        }

        /// <summary>A new instance as the serializer makes one: by the parameterless constructor if there is one, else uninitialized.</summary>
        internal static object New(Type type)
        {
            return type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) is not null
                ? Activator.CreateInstance(type, true) : RuntimeHelpers.GetUninitializedObject(type);
        }

        /// <summary>Finds a field of any visibility by name, in the class or a base class.</summary>
        internal static FieldInfo Find(Type type, string name)
        {
            for (Type t = type; t is not null; t = t.BaseType)
            {
                FieldInfo field = t.GetField(name, Members);
                if (field is not null)
                {
                    return field;
                }
            }
            throw new ArgumentException("No field '" + name + "' in " + type.Name);
        }
    }

    internal static class Cloner
    {
        internal static T Instantiate<T>(T original, Transform parent, bool placed, (Vector3 position, Quaternion rotation)? pose) where T : Object
        {
            if (original is ScriptableObject asset)
            {
                var copy = (ScriptableObject)CopyObject(asset, new Dictionary<object, object>(ReferenceEqualityComparer.Instance));
                copy.name = asset.name + "(Clone)";
                Engine.Send(copy, "Awake");
                Engine.Send(copy, "OnEnable");
                return (T)(object)copy;
            }
            // A null original fails here with a NullReferenceException from the cast; Unity's
            // Instantiate throws an ArgumentException for a null original.
            GameObject source = original as GameObject ?? ((Component)(object)original).gameObject;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject root;
            Engine.suspended++;
            try
            {
                root = CopyTree(source, map);
                root.name = source.name + "(Clone)";
                root.transform.SetParent(parent, false);
                if (placed)
                {
                    root.transform.position = pose.Value.position;
                    root.transform.rotation = pose.Value.rotation;
                }
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from && from is not Transform)
                    {
                        CopyFields(from, pair.Value, map);
                    }
                }
            }
            finally
            {
                Engine.suspended--;
            }
            Engine.Refresh(root);
            return (T)map[original];
        }

        static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer };
            copy.SetActive(source.activeSelf);
            map[source] = copy;
            Transform from = source.transform;
            // Only the local position, rotation and scale are copied to the new transform in this
            // stub; Unity's Instantiate copies every serialized value of the Transform or
            // RectTransform, such as a RectTransform's anchors, pivot and size.
            Transform to = from is RectTransform ? copy.AddComponent<RectTransform>() : copy.transform;
            to.m_LocalPosition = from.m_LocalPosition;
            to.m_LocalRotation = from.m_LocalRotation;
            to.m_LocalScale = from.m_LocalScale;
            map[from] = to;
            foreach (Component c in source.components)
            {
                if (c is not Transform)
                {
                    var component = (Component)Activator.CreateInstance(c.GetType(), true);
                    component.gameObject = copy;
                    copy.components.Add(component);
                    map[c] = component;
                }
            }
            foreach (Transform child in from.m_Children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(to, false);
            }
            return copy;
        }

        static object CopyObject(object source, Dictionary<object, object> map)
        {
            Type type = source.GetType();
            object copy = type.IsValueType ? source : SerializedFields.New(type);
            CopyFields(source, copy, map);
            return copy;
        }

        /// <summary>Copies the serialized fields, with the serialization callbacks around them.</summary>
        internal static void CopyFields(object source, object target, Dictionary<object, object> map)
        {
            (source as ISerializationCallbackReceiver)?.OnBeforeSerialize();
            foreach (FieldInfo field in SerializedFields.Of(source.GetType()))
            {
                field.SetValue(target, CopyValue(field.GetValue(source), map));
            }
            (target as ISerializationCallbackReceiver)?.OnAfterDeserialize();
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                case string:
                    return value;
                case Object reference:
                    return map.TryGetValue(reference, out object copy) ? copy : reference;
                case Array array:
                    var newArray = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(CopyValue(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(CopyValue(item, map));
                    }
                    return newList;
            }
            Type type = value.GetType();
            return type.IsPrimitive || type.IsEnum ? value : CopyObject(value, map);
        }
    }
}
