/*
 * Invokes the inspector-assigned callbacks whenever Escape is pressed, which also covers the
 * Android back button. MoveAppToBack calls moveTaskToBack(true) on the current Android activity to
 * send the app to the background without quitting.
 */
using UnityEngine;
using UnityEngine.Events;

namespace JumpingCube
{
    public class HandleEscapeKey : MonoBehaviour
    {
        public UnityEvent callbacks;
        private void Update()
        {
            if(Input.GetKeyDown(KeyCode.Escape))
            {
                callbacks.Invoke();
            }
        }

        public void MoveAppToBack()
        {
            using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            using (AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                jo.Call<bool>("moveTaskToBack",true);
            }
        }
    }
}
