/*
 * Waits a configured delay and then loads another scene in the background. The loaded scene
 * becomes the active one and the scene that held this component is unloaded. An empty scene name
 * disables it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace JumpingCube
{
    public class AutoLoadScene : MonoBehaviour
    {
        [SerializeField] string sceneName = default;
        [SerializeField] float delaySeconds = 1f;

        /// <summary>
        /// The current scene is captured before loading so the right one can be unloaded after
        /// SetActiveScene has switched away from it.
        /// </summary>
        IEnumerator Start()
        {
            if (string.IsNullOrEmpty(sceneName))
            {
                yield break;
            }

            yield return new WaitForSeconds(delaySeconds);

            Scene currentScene = SceneManager.GetActiveScene();

            AsyncOperation oper = SceneManager.LoadSceneAsync(sceneName);

            while (!oper.isDone)
            {
                yield return null;
            }

            // LoadSceneAsync in single mode already replaces loaded scenes; the explicit activate
            // and unload steps follow the sequence used for additive loading.
            Scene nextScene = SceneManager.GetSceneByName(sceneName);
            SceneManager.SetActiveScene(nextScene);

            SceneManager.UnloadSceneAsync(currentScene);
        }
    }
}
