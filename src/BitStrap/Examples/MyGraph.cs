/*
 * Example asset that stores its node list by hand. Before saving, it writes the nodes into the
 * serialized string through EditorGraphSerializer, and after loading it reads them back.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Serialization;

#pragma warning disable 618

namespace BitStrap.Examples
{
    public sealed class MyGraph : ScriptableObject, ISerializationCallbackReceiver
    {
        [SerializeField, HideInInspector] string serialized;

        public List<MyGraphNode> nodes = new List<MyGraphNode>();

        void ISerializationCallbackReceiver.OnAfterDeserialize()
        {
            // If deserialization yields nothing, the graph starts as an empty list.
            nodes = EditorGraphSerializer.Deserialize<MyGraphNode[]>(serialized)
                                         .Match(t => t.ToList(),
                                                () => new List<MyGraphNode>());
        }

        void ISerializationCallbackReceiver.OnBeforeSerialize()
        {
            serialized = EditorGraphSerializer.Serialize(nodes.ToArray());
        }
    }

    /// <summary>
    /// Plain class with no Serializable attribute; it reaches disk through the serialized string.
    /// </summary>
    public sealed class MyGraphNode
    {
        public int x;
        public int y;
        public int value;
        public MyGraphNode input;
    }
}
