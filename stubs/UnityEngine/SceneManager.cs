// Stand-in for Unity's SceneManager: scenes are not loaded here; it records which scene was asked for last and
// reports it as the active scene. The host may react to it.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene { name = "" };

        public static Scene GetActiveScene() => active;
        public static void LoadScene(string sceneName) => active = new Scene { name = sceneName };
        public static AsyncOperation LoadSceneAsync(string sceneName) => new AsyncOperation { scene = sceneName };
    }
}
