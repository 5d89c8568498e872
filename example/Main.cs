// The host's part: what the Unity player does at start. It sets the build's scene list, runs the
// [RuntimeInitializeOnLoadMethod] methods, makes the first scene's object with PreloadManager,
// then runs frames for a bounded time while the game's own code loads the next scenes.
using UnityEngine;
using UnityEngine.SceneManagement;

static class Host
{
    static void Main(string[] args)
    {
        SceneManager.SetBuildScenes("Preload", "SplashScreen", "UpdateScene", "LoginScene", "Portal", "HomeExterior", "HomeInterior_Art", "SummerGarden", "WritingDesk", "DebugScene", "TriPeaks");
        SceneManager.sceneBuilders["SplashScreen"] = () => new GameObject("SplashScreen").AddComponent<SplashScreen>();
        EngineHost.RunInitializeOnLoadMethods(typeof(PreloadManager).Assembly);
        SceneManager.sceneBuilders["Preload"] = () => new GameObject("Preload").AddComponent<PreloadManager>();
        SceneManager.LoadScene("Preload");
        float seconds = args.Length > 0 ? float.Parse(args[0]) : 5f;
        while (Time.time < seconds) EngineHost.RunFrame();
    }
}
