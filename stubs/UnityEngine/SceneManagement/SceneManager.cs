// Stand-in for Unity's SceneManagement (engine not rebuilt): Scene and SceneManager; loading drops the old scene's objects and runs the builder
// EngineHost.RegisterScene holds; a name with no builder is an error and loads nothing.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() =>
            new Scene { name = EngineHost.activeScene, buildIndex = EngineHost.SceneIndex(EngineHost.activeScene) };

        public static void LoadScene(string sceneName)
        {
            if (Known(sceneName))
                EngineHost.RequestLoad(sceneName, null);
        }

        // As Unity: a scene not in the build is an error, LoadSceneAsync gives nothing and nothing loads.
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (!Known(sceneName))
                return null;
            AsyncOperation op = new AsyncOperation();
            EngineHost.RequestLoad(sceneName, op);
            return op;
        }
    
        static bool Known(string sceneName)
        {
            if (EngineHost.HasScene(sceneName))
                return true;
            Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            return false;
        }
    }
}
