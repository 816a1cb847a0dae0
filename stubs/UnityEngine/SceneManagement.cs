// Stand-in for the Unity engine (not the engine itself): scene 0 is the scene the host registered.
namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        string sceneName;

        internal Scene(string name)
        {
            sceneName = name;
        }

        public string name
        {
            get { return sceneName; }
        }
    }

    public class SceneManager
    {
        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            return buildIndex == 0 ? new Scene(EngineHost.sceneName) : new Scene(null);
        }

        // Deferred to the end of the current frame (EngineHost.Step).
        public static void LoadScene(string sceneName)
        {
            if (EngineHost.sceneName != null && sceneName == EngineHost.sceneName)
            {
                EngineHost.loadPending = true;
            }
            else
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
            }
        }
    }
}
