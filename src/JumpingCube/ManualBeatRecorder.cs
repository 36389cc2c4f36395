/*
 * Holds inspector settings for an audio source, player settings, a target transform, a prefab, a
 * music start second and a clearOld flag, plus a private recording flag and start time. The
 * component also runs in edit mode.
 */
using UnityEngine;

namespace JumpingCube
{
    [ExecuteInEditMode]
    public class ManualBeatRecorder : MonoBehaviour
    {
        [BitStrap.HelpBox("Do this in editor mode", BitStrap.HelpBoxAttribute.MessageType.Warning)]
        [SerializeField]
        private AudioSource audioSource;
        [SerializeField]
        private PlayerSetting playerSetting;
        [SerializeField]
        private Transform targetTransform;
        [SerializeField]
        private GameObject prefab;
        [SerializeField]
        private float musicStartSecond;

        [SerializeField]
        private bool clearOld = true;

        private bool isRecording = false;
        private double startTime;
    }
}
