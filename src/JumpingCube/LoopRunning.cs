/*
 * Wraps a running object from past the right screen edge back to the left edge: once its x passes
 * the right limit, it is moved through three fixed points on three consecutive frames, and then
 * left to move on by itself.
 */
using UnityEngine;

namespace JumpingCube {
    public class LoopRunning : MonoBehaviour {
        private float left;
        private float right;
        private Vector3[] steps;
        private int stepIndex;

        // Use this for initialization
        void Start() {
            left = ScreenManager.GetBottomLeft(10).x - 3;
            right = ScreenManager.GetTopRight(10).x + 3;
            // The first two points sit 50 units below the starting height, and the last one
            // restores the height recorded here in Start.
            steps = new Vector3[3] { 
                new Vector3(right, transform.position.y - 50, transform.position.z),
                new Vector3(left, transform.position.y - 50, transform.position.z), 
                new Vector3(left, transform.position.y, transform.position.z) 
            };
            stepIndex = -1;
        }

        // Update is called once per frame
        void Update() {
            if (transform.position.x > right && stepIndex < 0) {
                stepIndex = 0;
            } else if (stepIndex >= 0) {
                Step();
            }
        }

        private void Step() {
            transform.position = steps[stepIndex];
            stepIndex += 1;
            if (stepIndex >= steps.Length) {
                stepIndex = -1;
            }
        }
    }
}
