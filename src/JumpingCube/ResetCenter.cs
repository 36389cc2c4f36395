/*
 * Shared asset that objects register with, so ResetAll can send a "Reset" message to every
 * registered GameObject; the list starts empty whenever the asset is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

namespace JumpingCube
{
    [CreateAssetMenu(fileName = "ResetCenter", menuName = "JumpingCube/ResetCenter")]
    public class ResetCenter : ScriptableObject
    {
        private List<GameObject> targets;

        private void OnEnable()
        {
            targets = new List<GameObject>();
        }

        public void Register(GameObject target)
        {
            if (!targets.Contains(target))
            { targets.Add(target); }
        }

        public void UnRegister(GameObject target)
        {
            targets.Remove(target);
        }

        public void ResetAll()
        {
            // Walks backwards so destroyed objects, which compare equal to null, can be removed
            // without skipping entries.
            for (int i = targets.Count - 1; i >= 0; --i)
            {
                if (targets[i] == null)
                { targets.RemoveAt(i); }
                else
                { targets[i].SendMessage("Reset", SendMessageOptions.DontRequireReceiver); }
            }
        }
    }
}
