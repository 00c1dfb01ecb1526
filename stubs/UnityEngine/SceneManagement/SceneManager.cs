// Stand-in for UnityEngine.SceneManagement.SceneManager (Unity engine): no scene files; the host builds a scene's objects in sceneLoaded.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single = 0,
        Additive = 1
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => new Scene { _handle = Engine.ActiveScene, _name = Engine.ActiveSceneName };

        // The active scene's objects (not DontDestroyOnLoad ones) are unloaded at the end of the frame.
        public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.LoadScene(sceneName, op);
            return op;
        }

        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void ClearSceneLoaded() => sceneLoaded = null;
    }
}
