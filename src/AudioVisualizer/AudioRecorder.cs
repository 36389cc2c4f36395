/*
 * Empty component with no fields or behaviour.
 */
using UnityEngine;

namespace AudioVisualizer
{
    public class AudioRecorder : MonoBehaviour 
    {
    }
}
