/*
 * Shows the four BitStrap animation parameter field types as they appear in the inspector.
 */
using BitStrap;
using UnityEngine;

namespace BitStrap.Examples
{
    public class AnimationParametersExample : MonoBehaviour
    {
        public BoolAnimationParameter boolParameter;
        public IntAnimationParameter intParameter;
        public FloatAnimationParameter floatParameter;
        public TriggerAnimationParameter trigger;
    }
}
