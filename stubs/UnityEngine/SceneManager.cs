// Stand-in for UnityEngine.SceneManagement: a load unloads the current scene's objects (all but those
// kept with DontDestroyOnLoad) at the end of the frame and builds the named scene, which the host
// registers with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            Engine.LoadScene(sceneName, null);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.LoadScene(sceneName, op);
            return op;
        }
    }
}
