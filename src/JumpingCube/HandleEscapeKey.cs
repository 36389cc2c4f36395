using UnityEngine;
using UnityEngine.Events;

namespace JumpingCube
{
    public class HandleEscapeKey : MonoBehaviour
    {
        public UnityEvent callbacks;
        private void Update()
        {
            if(Input.GetKey(KeyCode.Escape))
            {
                callbacks.Invoke();
            }
        }

        public void MoveAppToBack()
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
            jo.Call<bool>("moveTaskToBack",true);
        }
    }
}
