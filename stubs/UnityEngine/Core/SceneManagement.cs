// Stand-in for UnityEngine.SceneManagement: a load asked for during a frame happens at its end; the
// scenes themselves are the layouts the host registered with Engine.RegisterScene.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public bool isLoaded { get { return true; } }
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static void LoadScene(string sceneName) { Engine.RequestLoadScene(sceneName); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.RequestLoadScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Engine.ActiveScene }; }

        internal static void RaiseSceneLoaded(string name)
        {
            var h = sceneLoaded;
            if (h != null) Engine.Guard(() => h(new Scene { name = name }, LoadSceneMode.Single));
        }
    }
}
