/*
 * Stand-in for the Unity engine: scene management. A scene is what the host registered under its
 * name; LoadScene takes effect at the end of the frame, LoadSceneAsync is done on a later frame.
 */
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal readonly SceneData data;

        internal Scene(SceneData data)
        {
            this.data = data;
        }

        public string name => data?.name;
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.RequestLoad(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.RequestLoad(sceneName);

        public static Scene GetActiveScene() => new Scene(Engine.activeScene);

        public static Scene GetSceneByName(string name) => new Scene(Engine.FindScene(name));

        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data is null || !scene.data.loaded)
            {
                return false;
            }
            Engine.activeScene = scene.data;
            return true;
        }

        /// <summary>A scene that is no longer loaded is left alone and null is returned.</summary>
        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (scene.data is null || !scene.data.loaded)
            {
                return null;
            }
            Engine.Unload(scene.data);
            return new AsyncOperation { isDone = true };
        }
    }
}
