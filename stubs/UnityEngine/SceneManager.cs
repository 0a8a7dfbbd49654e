// Stand-in for UnityEngine.SceneManagement: scenes are built by the builders that the host registers with Engine.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }

        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.ActiveScene, buildIndex = Engine.SceneIndex(Engine.ActiveScene) };
        }

        public static void LoadScene(string sceneName)
        {
            Engine.RequestScene(sceneName, false);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.RequestScene(sceneName, true);
        }
    }
}
