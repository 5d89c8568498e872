// Stand-in for UnityEngine.SceneManagement: the build's scene list (set by the host), scene loads
// by name or index that replace the old scene's objects (DontDestroyOnLoad ones stay), and
// sceneLoaded. Engine scenes are not written: a loaded scene holds what the host or a test puts
// in it through SceneManager.sceneBuilders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool IsValid() => name != null;
        public static bool operator ==(Scene a, Scene b) => a.name == b.name;
        public static bool operator !=(Scene a, Scene b) => a.name != b.name;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
    }

    public static class SceneManager
    {
        internal static List<string> buildScenes = new List<string>();
        static Scene active = new Scene { name = "", buildIndex = -1 };
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> pending = new List<(string, LoadSceneMode, AsyncOperation)>();
        internal static readonly Scene DontDestroyOnLoadScene = new Scene { name = "DontDestroyOnLoad", buildIndex = -1 };

        /// <summary>Host side: what each scene holds, made when the scene loads (not Unity API).</summary>
        public static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        /// <summary>Host side: every scene loaded so far, in order (not Unity API).</summary>
        public static readonly List<string> loadedSceneNames = new List<string>();

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>Host side: sets the build's scene list, as the build settings do (not Unity API).</summary>
        public static void SetBuildScenes(params string[] names) => buildScenes = names.ToList();

        public static int sceneCountInBuildSettings => buildScenes.Count;
        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex) => LoadScene(buildScenes[sceneBuildIndex]);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Queue(sceneName, mode);

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Queue(sceneName, mode);

        static AsyncOperation Queue(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            pending.Add((sceneName, mode, op));
            return op;
        }

        /// <summary>Loads the scenes asked for during the last frame, as Unity does at the next frame.</summary>
        internal static void ApplyPendingLoad()
        {
            while (pending.Count > 0)
            {
                var (name, mode, op) = pending[0];
                pending.RemoveAt(0);
                if (!op.allowSceneActivation) { pending.Add((name, mode, op)); return; }
                Load(name, mode);
                op.Complete();
            }
        }

        internal static void Load(string name, LoadSceneMode mode)
        {
            var scene = new Scene { name = name, buildIndex = buildScenes.IndexOf(name) };
            if (mode == LoadSceneMode.Single)
                foreach (var go in GameObject.live.ToList())
                    if (go.transform.parent == null && go.scene != DontDestroyOnLoadScene) Object.Destroy(go);
            Debug.Log("Scene loaded: " + name);
            loadedSceneNames.Add(name);
            var before = active;
            active = scene;
            if (sceneBuilders.TryGetValue(name, out var build)) build();
            if (mode == LoadSceneMode.Additive) active = before;
            sceneLoaded?.Invoke(scene, mode);
        }

        internal static void ResetState()
        {
            pending.Clear();
            loadedSceneNames.Clear();
            sceneBuilders.Clear();
            sceneLoaded = null;
            active = new Scene { name = "", buildIndex = -1 };
        }
    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) =>
            buildIndex >= 0 && buildIndex < SceneManager.sceneCountInBuildSettings
                ? "Assets/Scenes/" + SceneManager.buildScenes[buildIndex] + ".unity" : "";
    }
}
