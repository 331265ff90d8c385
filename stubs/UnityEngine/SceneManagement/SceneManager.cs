// Stand-in for UnityEngine.SceneManagement's SceneManager (engine is absent): levels are the builders the host registered.
namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // Unloads every object not kept by DontDestroyOnLoad, then builds the level (at the end of the current frame).
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadLevel(sceneBuildIndex); }
    }
}
