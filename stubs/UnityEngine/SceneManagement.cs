// Stand-in for Unity's engine (UnityEngine.SceneManagement): scenes by name, loaded by the
// builders that the host registers. Not Unity's code.
namespace UnityEngine
{
    // A scene load that activates once allowSceneActivation is true.
    public class AsyncOperation : YieldInstruction
    {
        internal readonly string sceneName;
        public bool allowSceneActivation = true;
        public bool isDone { get; internal set; }

        internal AsyncOperation(string sceneName)
        {
            this.sceneName = sceneName;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene()
        {
            return new Scene { name = Engine.activeScene };
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return Engine.LoadSceneAsync(sceneName);
        }
    }
}
