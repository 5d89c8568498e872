/*
 * Runs the update scene against an HttpListener on a free local port that serves files from a
 * temporary site folder. A second temporary folder serves as the game's working directory. The
 * constructor writes Game.x86 there, copies the patcher from the nearest stubs folder above the
 * test binary, starts the listener loop on a background thread and hides both popups. Serve fills
 * the site with dead.json, the files and a v2 list of path and MD5 pairs, and StartUpdate creates
 * an UpdateOperator pointed at them. Dispose closes the listener, restores the working directory
 * and deletes both folders.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Program.Tests
{
    /// <summary>The update scene against a static update server on 127.0.0.1; the game's folder is the
    /// working directory, holding Game.x86 and the patcher stand-in (stubs/Patcher).</summary>
    public class UpdateTests : EngineTest
    {
        /// <summary>
        /// game and site are fresh temp folders for each test instance; cwd is saved before the
        /// constructor switches into game so Dispose can restore it.
        /// </summary>
        readonly string game = Folder(), site = Folder(), cwd = Environment.CurrentDirectory, url;
        readonly HttpListener server = new HttpListener();
        readonly GlobalPopUpWindows popups;

        public UpdateTests()
        {
            // The game folder becomes the working directory, so relative exe paths in the settings
            // and the paths of updated files resolve inside it.
            Directory.SetCurrentDirectory(game);
            Write(game, "Game.x86", "game");
            var patcher = Path.Combine(game, "Patcher", "Patcher.x86");
            Directory.CreateDirectory(Path.GetDirectoryName(patcher));
            // Walks up from the test binary's folder until one holds stubs/Patcher/Patcher.x86; if
            // none does, dir becomes null and the loop throws.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "stubs/Patcher/Patcher.x86"))) dir = dir.Parent;
            File.Copy(Path.Combine(dir.FullName, "stubs/Patcher/Patcher.x86"), patcher);

            // HttpListener prefixes must end with '/', which the URL also supplies for the paths
            // appended later.
            url = $"http://127.0.0.1:{FreePort()}/";
            server.Prefixes.Add(url);
            server.Start();
            // Requests are served one at a time, each path as a file under site or as a 404; the
            // loop ends when GetContext throws after server.Close, the empty catch swallows that,
            // and IsBackground keeps the thread from holding the process open.
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var c = server.GetContext();
                        var f = Path.Combine(site, c.Request.Url.AbsolutePath.TrimStart('/'));
                        if (File.Exists(f)) c.Response.OutputStream.Write(File.ReadAllBytes(f));
                        else c.Response.StatusCode = 404;
                        c.Response.Close();
                    }
                }
                catch { }
            }) { IsBackground = true }.Start();

            SceneManager.SetBuildScenes("UpdateScene", "LoginScene");
            popups = Persistent().popups;
            // Both modals start hidden, so a test can wait for activeSelf to turn true to know one
            // was opened.
            popups.modalPopup.window.gameObject.SetActive(false);
            popups.modalTwoOptionPopup.window.gameObject.SetActive(false);
        }

        public override void Dispose()
        {
            server.Close();
            base.Dispose();
            Directory.SetCurrentDirectory(cwd);
            foreach (var d in new[] { game, site }) Directory.Delete(d, true);
        }

        static string Folder() => Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "update-tests", Guid.NewGuid().ToString("N"))).FullName;

        static void Write(string root, string rel, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(root, rel)));
            File.WriteAllText(Path.Combine(root, rel), text);
        }

        /// <summary>
        /// Lowercase hex of the MD5 of the UTF-8 text, the same form written into the file list and
        /// expected in filelistChecksum.
        /// </summary>
        static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

        /// <summary>Serves dead.json and a file list of the given (path, server content) entries.</summary>
        string Serve(string deadVersion, params (string path, string text)[] files)
        {
            // dead.json lists one dead version and an installer link on the same server; the
            // doubled braces produce literal braces in the interpolated string.
            Write(site, "dead.json", $"{{\"windowsGameDeadVersions\":[\"{deadVersion}\"],\"downloadLink\":\"{url}installer\"}}");
            foreach (var (path, text) in files) Write(site, path, text);
            // The list starts with "v2", then one path, tab and MD5 line per file; it is returned
            // so a test can compare its hash with the checksum the update saves.
            var list = "v2\n" + string.Concat(files.Select(f => $"{f.path}\t{Md5(f.text)}\n"));
            Write(site, "fileList.txt", list);
            return list;
        }

        /// <summary>
        /// By default the settings point at the served list and dead.json; passing a path that does
        /// not exist lets a test prove the URLs came from elsewhere.
        /// </summary>
        UpdateOperator StartUpdate(string listPath = "fileList.txt") => Make<UpdateOperator>(u =>
        {
            var s = ScriptableObject.CreateInstance<UpdateOperatorSettings>();
            s.serverFileListURL = url + listPath;
            s.serverDeadVersionListURL = url + "dead.json";
            s.gameFullExe = "Game.x86";
            s.patcherFullExe = "Patcher/Patcher.x86";
            u.windowsUpdateOperatorSettings = s;
            u.nextSceneAfterUpdate = "LoginScene";
            u.downloadTimeOutTime = 60f; // frames run faster than real time here
        });

        bool LoggedIn() => SceneManager.loadedSceneNames.Contains("LoginScene");

        [Fact]
        public void ChangedFilesAreDownloadedThenTheNextSceneLoads()
        {
            Write(game, "Patcher/patcher.cfg", "old");
            var list = Serve("0.9", ("Game.x86", "game"), ("Patcher/patcher.cfg", "new"));
            // /bin/sleep is copied under the name Patcher so the running process carries that
            // name, which ties this test to a host that has /bin/sleep.
            var running = Path.Combine(Directory.CreateDirectory(Path.Combine(site, "bin")).FullName, "Patcher");
            File.Copy("/bin/sleep", running);
            using var patcher = Process.Start(running, "20"); // the patcher, still running
            var update = StartUpdate();
            Assert.True(EngineHost.RunUntil(LoggedIn));
            Assert.True(patcher.WaitForExit(5000)); // ended before its files are written
            // Only patcher.cfg differed from the server, since the local Game.x86 already holds
            // "game"; filelistChecksum then holds the MD5 of the whole list text.
            Assert.Equal("new", File.ReadAllText(Path.Combine(game, "Patcher/patcher.cfg")));
            Assert.Equal(Md5(list), File.ReadAllText(Path.Combine(game, "filelistChecksum")));
            Assert.Equal("Update Complete!", update.updateStatusText.text);
            // A spinner rotated away from identity shows it was animated during the update.
            Assert.NotEqual(Quaternion.identity, update.ActivitySpinner.rotation);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void ExternalConfigFileOverridesTheServerUrlsWhenEnabled()
        {
            Serve("0.9", ("Game.x86", "game"));
            Write(game, "pconfig.txt", $"# local server\nfileListURL:={url}fileList.txt\ndeadVersionListURL:={url}dead.json\n");
            // The private static field s_commandLineArgs of Environment is swapped for a list
            // carrying --enable-external-config and put back in finally.
            var args = typeof(Environment).GetField("s_commandLineArgs", BindingFlags.Static | BindingFlags.NonPublic);
            var saved = args.GetValue(null);
            args.SetValue(null, new[] { "Game.x86", "--enable-external-config" });
            try
            {
                // The settings point at a missing list, so reaching the login scene proves the
                // fileListURL:= and deadVersionListURL:= lines of pconfig.txt were used.
                StartUpdate("missing/fileList.txt");
                Assert.True(EngineHost.RunUntil(LoggedIn));
            }
            finally { args.SetValue(null, saved); }
        }

        [Fact]
        public void MacBuildUpdatesFromTheMacSettings()
        {
            Serve("0.9", ("Game.x86", "game"));
            // The platform is switched to macOS and set back to LinuxPlayer in finally; the
            // Windows settings keep the missing list, so only the mac settings' URL can succeed.
            Application.platform = RuntimePlatform.OSXPlayer;
            try
            {
                var update = StartUpdate("missing/fileList.txt");
                update.macUpdateOperatorSettings = ScriptableObject.CreateInstance<UpdateOperatorSettings>();
                update.macUpdateOperatorSettings.serverFileListURL = url + "fileList.txt";
                update.macUpdateOperatorSettings.gameFullExe = "Game.app";
                update.macUpdateOperatorSettings.patcherFullExe = "Patcher.app";
                Assert.True(EngineHost.RunUntil(LoggedIn));
                Assert.Equal("Update Complete!", update.updateStatusText.text);
            }
            finally { Application.platform = RuntimePlatform.LinuxPlayer; }
        }

        [Fact]
        public void DeadVersionAsksForAReinstall()
        {
            // The dead list holds the running Application.version, so the modal asks for a
            // reinstall; its button opens the downloadLink and quits, with no checksum written and
            // no login loaded.
            Serve(Application.version, ("Game.x86", "game"));
            StartUpdate();
            var modal = popups.modalPopup;
            Assert.True(EngineHost.RunUntil(() => modal.window.gameObject.activeSelf));
            Assert.Contains("re-install", modal.message.text);
            Assert.Equal("Reinstall", modal.buttonText.text);
            modal.button.onClick.Invoke();
            Assert.Equal(new[] { url + "installer" }, Application.openedURLs);
            Assert.True(Application.quitRequested);
            Assert.False(File.Exists(Path.Combine(game, "filelistChecksum")));
            Assert.False(LoggedIn());
        }

        [Fact]
        public void GameUpdateStartsThePatcherWithItsArgumentsAndQuits()
        {
            // level0 differs from the server copy, so the update offers the patcher in the
            // two-option modal instead of writing the file.
            Write(game, "Game_Data/level0", "old");
            Serve("0.9", ("Game.x86", "game"), ("Game_Data/level0", "new"));
            StartUpdate();
            var modal = popups.modalTwoOptionPopup;
            Assert.True(EngineHost.RunUntil(() => modal.window.gameObject.activeSelf));
            Assert.Equal(("Close", "Update"), (modal.leftButtonText.text, modal.rightButtonText.text));
            modal.rightButton.onClick.Invoke();
            var started = Path.Combine(game, "Patcher", "started.txt");
            // The test waits until started.txt names Game.x86; its two lines are the file list URL
            // and the game exe, the arguments the patcher was started with.
            Assert.True(EngineHost.RunUntil(() => File.Exists(started) && File.ReadAllText(started).Contains("Game.x86")));
            Assert.Equal(new[] { url + "fileList.txt", "Game.x86" }, File.ReadAllLines(started));
            Assert.True(Application.quitRequested);
            // level0 still holds "old", so the game left that file for the patcher.
            Assert.Equal("old", File.ReadAllText(Path.Combine(game, "Game_Data/level0")));
            Assert.False(LoggedIn());
        }

        [Fact]
        public void NoServerShowsTheConnectionModal()
        {
            // Closing the listener before the update starts makes every request fail, which brings
            // up the connection modal; Quit then requests quitting without loading the login
            // scene.
            server.Close();
            StartUpdate();
            var modal = popups.modalTwoOptionPopup;
            Assert.True(EngineHost.RunUntil(() => modal.window.gameObject.activeSelf));
            Assert.Equal("Please check your internet connection and try again.", modal.message.text);
            Assert.Equal(("Quit", "Retry"), (modal.leftButtonText.text, modal.rightButtonText.text));
            modal.leftButton.onClick.Invoke();
            Assert.True(Application.quitRequested);
            Assert.False(LoggedIn());
        }
    }
}
