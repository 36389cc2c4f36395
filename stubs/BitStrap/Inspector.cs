/*
 * Replacement of BitStrap: the inspector attributes and the animation parameter fields. Without an
 * editor the attributes only mark members (a [Button] method is what the host's inspector buttons
 * may call); the animation parameter types are empty, as nothing reads their parameter's name.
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

        public HelpBoxAttribute(string message, MessageType type) { }
    }

    /// <summary>Names the Animator field whose parameters the inspector lists for this field.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    public sealed class AnimatorFieldAttribute : Attribute
    {
        public AnimatorFieldAttribute(string animatorFieldName) { }
    }

    [Serializable]
    public class BoolAnimationParameter { }

    [Serializable]
    public class IntAnimationParameter { }

    [Serializable]
    public class FloatAnimationParameter { }

    [Serializable]
    public class TriggerAnimationParameter { }
}
