using System;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Program.Tests
{
    /// <summary>Each test starts from an empty engine, fresh player prefs and a desktop device.</summary>
    public abstract class EngineTest : IDisposable
    {
        protected EngineTest()
        {
            EngineHost.Reset();
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "program-tests", Guid.NewGuid().ToString("N"));
            SystemInfo.deviceType = DeviceType.Desktop;
            Screen.fullScreen = false;
        }

        public virtual void Dispose()
        {
            EngineHost.Reset();
            try { Directory.Delete(Application.persistentDataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>Makes a GameObject holding T, with fields set before Awake as a scene would.</summary>
        protected static T Make<T>(Action<T> setup = null, string name = null) where T : Component
        {
            var go = new GameObject(name ?? typeof(T).Name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }
    }
}
