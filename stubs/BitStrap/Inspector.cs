/*
 * Replacement of BitStrap: the inspector attributes and the animation parameter fields. Without an
 * editor the attributes only mark members (a [Button] method is what the host's inspector buttons
 * may call); the parameter fields hold the name of an animator parameter.
 */
namespace BitStrap
{
    /// <summary>Marks a method that the inspector offers as a button.</summary>
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class ButtonAttribute : Attribute { }

    /// <summary>Marks a field that the inspector shows but does not let edit.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class ReadOnlyAttribute : Attribute { }

    /// <summary>A message box that the inspector shows above the field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HelpBoxAttribute : Attribute
    {
        public enum MessageType
        {
            Warning
        }

        public readonly string message;
        public readonly MessageType type;

        public HelpBoxAttribute(string message, MessageType type)
        {
            this.message = message;
            this.type = type;
        }
    }

    /// <summary>Names the Animator field whose parameters the inspector lists for this field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AnimatorFieldAttribute : Attribute
    {
        public readonly string animatorFieldName;

        public AnimatorFieldAttribute(string animatorFieldName)
        {
            this.animatorFieldName = animatorFieldName;
        }
    }

    [Serializable]
    public class BoolAnimationParameter
    {
        public string name;
    }

    [Serializable]
    public class IntAnimationParameter
    {
        public string name;
    }

    [Serializable]
    public class FloatAnimationParameter
    {
        public string name;
    }

    [Serializable]
    public class TriggerAnimationParameter
    {
        public string name;
    }
}
