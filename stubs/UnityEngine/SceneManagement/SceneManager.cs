// Stand-in for Unity's SceneManagement (engine not rebuilt): Scene and SceneManager; loading drops the old scene's objects and runs the builder EngineHost.RegisterScene holds.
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

        public static void LoadScene(string sceneName) => EngineHost.RequestLoad(sceneName, null);

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            EngineHost.RequestLoad(sceneName, op);
            return op;
        }
    }
}
