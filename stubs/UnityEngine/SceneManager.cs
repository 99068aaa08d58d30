// Stand-in for UnityEngine.SceneManagement: LoadScene (in the next frame: unloads all but
// DontDestroyOnLoad, sets the active scene, raises sceneLoaded, then runs the scene's builder if
// the host registered one), LoadSceneAsync, GetActiveScene. Part of the Unity stand-in.
using System;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene : IEquatable<Scene>
    {
        readonly int handle;
        readonly string m_name;

        internal Scene(int handle, string name) { this.handle = handle; m_name = name; }

        public string name => m_name;
        /// <summary>
        /// Here the path is just the scene's name, while Unity gives the scene file's asset path.
        /// </summary>
        public string path => m_name;

        public static bool operator ==(Scene a, Scene b) => a.handle == b.handle;
        public static bool operator !=(Scene a, Scene b) => a.handle != b.handle;
        public bool Equals(Scene other) => handle == other.handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;

        public static Scene GetActiveScene() =>
            new Scene(World.activeSceneHandle, World.sceneNames.TryGetValue(World.activeSceneHandle, out var n) ? n : "");

        public static void LoadScene(string sceneName) => World.QueueSceneLoad(sceneName);

        /// <summary>
        /// The mode is ignored, so an Additive load replaces scenes as Single does, unlike Unity,
        /// where Additive keeps the open scenes loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) => World.QueueSceneLoad(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName) => World.QueueSceneLoad(sceneName);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) => World.QueueSceneLoad(sceneName);

        internal static void RaiseLoaded(Scene scene)
        {
            Time.LevelLoaded();
            if (sceneLoaded == null) return;
            foreach (Action<Scene, LoadSceneMode> handler in sceneLoaded.GetInvocationList())
            {
                try { handler(scene, LoadSceneMode.Single); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }

        internal static void Reset()
        {
            sceneLoaded = null;
            sceneUnloaded = null;
        }
    }
}
