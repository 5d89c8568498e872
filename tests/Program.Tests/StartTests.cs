/*
 * Boots the start-up flow under the engine host. Boot sets the build scene list, gives
 * SplashScreen a builder, runs the initialize-on-load methods of the PreloadManager assembly and
 * creates a PreloadManager; each test then runs frames until two scenes are loaded, or checks the
 * window size those methods chose.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    public class StartTests : EngineTest
    {
        void Boot(params string[] scenes)
        {
            SceneManager.SetBuildScenes(scenes);
            SceneManager.sceneBuilders["SplashScreen"] = () => Make<SplashScreen>();
            EngineHost.RunInitializeOnLoadMethods(typeof(PreloadManager).Assembly);
            Make<PreloadManager>();
        }

        [Fact]
        public void DesktopGoesFromSplashToUpdateSceneWhenItIsInTheBuild()
        {
            Boot("Preload", "SplashScreen", "UpdateScene", "LoginScene");
            // The wait ends once the splash and the scene after it are loaded; a Time.time of at
            // least 2 shows the splash was held that long.
            Assert.True(EngineHost.RunUntil(() => SceneManager.loadedSceneNames.Count == 2));
            Assert.Equal(new[] { "SplashScreen", "UpdateScene" }, SceneManager.loadedSceneNames);
            Assert.True(Time.time >= 2f);
        }

        [Fact]
        public void DesktopGoesToLoginSceneWithoutUpdateScene()
        {
            Boot("Preload", "SplashScreen", "LoginScene");
            Assert.True(EngineHost.RunUntil(() => SceneManager.loadedSceneNames.Count == 2));
            Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void WindowOpensAtSavedSizeElseAtSecondAcceptableResolution()
        {
            Boot("Preload", "SplashScreen");
            // With no saved size, the window opens at index 1 of the acceptable resolution list.
            var fallback = ResolutionSettings.pickAcceptableResList()[1];
            Assert.Equal((fallback.width, fallback.height), (Screen.width, Screen.height));

            PlayerPrefs.SetInt("Windowed_size_width", 1280);
            PlayerPrefs.SetInt("Windowed_size_height", 720);
            // Rerunning the load methods after saving 1280x720 shows that saved prefs win over the
            // fallback.
            EngineHost.RunInitializeOnLoadMethods(typeof(PreloadManager).Assembly);
            Assert.Equal((1280, 720), (Screen.width, Screen.height));

            var modes = Screen.resolutions;
            // With one monitor mode and the prefs cleared, the window takes that mode's 1600x900;
            // finally restores the original modes for later tests.
            Screen.resolutions = new[] { new Resolution { width = 1600, height = 900, refreshRate = 60 } }; // a monitor with one mode
            try
            {
                PlayerPrefs.DeleteAll();
                EngineHost.RunInitializeOnLoadMethods(typeof(PreloadManager).Assembly);
                Assert.Equal((1600, 900), (Screen.width, Screen.height));
            }
            finally { Screen.resolutions = modes; }
        }
    }
}
