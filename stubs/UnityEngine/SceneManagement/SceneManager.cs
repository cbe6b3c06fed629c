// Stand-in for the Unity engine: UnityEngine.SceneManagement. Scenes are the ones the host program
// registered with Host.RegisterScene; a load completes at the start of the next frame.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;
        readonly int index;

        internal Scene(string name, int buildIndex) { sceneName = name; index = buildIndex; }

        public string name { get { return sceneName; } }
        public int buildIndex { get { return index; } }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() { return Host.ActiveScene; }

        public static void LoadScene(string sceneName) { Host.RequestScene(sceneName, -1, false); }
        public static void LoadScene(int sceneBuildIndex) { Host.RequestScene(null, sceneBuildIndex, false); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Host.RequestScene(sceneName, -1, true); }
    }
}
