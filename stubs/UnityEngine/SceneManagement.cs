// Stand-in for UnityEngine.SceneManagement: scenes are host-registered builders loaded through EngineHost.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex { get; internal set; }
        public string name { get; internal set; }
        /// <summary>
        /// Unlike Unity's load-state flag, this checks only that the index is not negative.
        /// </summary>
        public bool isLoaded => buildIndex >= 0;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new() { buildIndex = EngineHost.sceneIndex, name = EngineHost.sceneName };
        public static void LoadScene(int sceneBuildIndex) => EngineHost.RequestLoad(sceneBuildIndex, null);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            var op = new AsyncOperation();
            EngineHost.RequestLoad(sceneBuildIndex, op);
            return op;
        }
    }
}
