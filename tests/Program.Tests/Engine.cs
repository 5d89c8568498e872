using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using CardService;
using PlayFab;
using PlayFab.ClientModels;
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
            Screen.SetResolution(1920, 1080, false);
            Screen.dpi = 96;
        }

        public virtual void Dispose()
        {
            cards?.Stop();
            EngineHost.Reset();
            try { Directory.Delete(Application.persistentDataPath, true); } catch (IOException) { } catch (UnauthorizedAccessException) { }
        }

        /// <summary>Makes a GameObject holding T, its empty inspector fields filled with child objects
        /// (see Wire), then the test's own settings, all before Awake, as a scene would.</summary>
        protected static T Make<T>(Action<T> setup = null, Transform parent = null) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            go.transform.SetParent(parent);
            var c = go.AddComponent<T>();
            Wire(c, 2);
            setup?.Invoke(c);
            go.SetActive(true);
            return c;
        }

        /// <summary>Fills each empty inspector field that holds a component or GameObject with a new
        /// child object, as the scene's prefab holds them; the game's own components are wired too.</summary>
        protected static void Wire(Component c, int depth)
        {
            for (var t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool inspector = f.IsPublic || f.GetCustomAttribute<SerializeField>() != null;
                    if (!inspector || f.GetValue(c) is UnityEngine.Object o && o) continue;
                    if (f.FieldType == typeof(GameObject))
                        f.SetValue(c, Child(c, f.Name));
                    else if (typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType != typeof(Transform) && depth > 0)
                    {
                        var child = Child(c, f.Name);
                        var added = child.AddComponent(f.FieldType);
                        if (f.FieldType.Assembly == typeof(PreloadManager).Assembly) Wire(added, depth - 1);
                        f.SetValue(c, added);
                    }
                }
        }

        /// <summary>The persistent objects of the game's first scenes: the event bus, the global popups
        /// and the loader (its canvas with a setup per LoaderPreset).</summary>
        protected static (EventManager events, GlobalPopUpWindows popups, LoaderManager loader) Persistent()
        {
            var events = Make<EventManager>();
            var popups = Make<GlobalPopUpWindows>();
            var loader = Make<LoaderManager>(l => l.loaderCanvas.setups = new LoaderGraphics[3].Select(_ => new LoaderGraphics()).ToArray());
            return (events, popups, loader);
        }

        /// <summary>Starts the card service stand-in on a free port of 127.0.0.1 and points the game's
        /// card-service URLs at it (stage and production alike).</summary>
        protected CardServiceServer StartCardService()
        {
            cards = new CardServiceServer(FreePort());
            cards.Start();
            LoginConfig.stageLoginRequest = LoginConfig.productionLoginRequest = cards.BaseUrl + "/oauth?client_id=";
            LoginConfig.stageRegisterRequest = LoginConfig.productionRegisterRequest = cards.BaseUrl + "/register?client_id=";
            LoginConfig.stageAnonymousStatusRequest = LoginConfig.productionAnonymousStatusRequest = cards.BaseUrl + "/user/anonymous?client_id=";
            LoginConfig.stageDomain = LoginConfig.productionDomain = cards.BaseUrl;
            return cards;
        }
        CardServiceServer cards;

        /// <summary>A port of 127.0.0.1 that nothing listens on.</summary>
        protected static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        /// <summary>A player of the PlayFab stand-in, made by the login a first start does; its
        /// (empty) callbacks come at the next frame.</summary>
        protected static PlayFabPlayer LoggedIn(string customId)
        {
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = customId, CreateAccount = true }, null, null);
            return PlayFabServer.Player(customId);
        }

        /// <summary>Sets or reads an inspector field, private or inherited ones too, as the scene does.</summary>
        protected static void Set(object o, string field, object value) => FieldOf(o, field).SetValue(o, value);
        protected static T Get<T>(object o, string field) => (T)FieldOf(o, field).GetValue(o);

        static FieldInfo FieldOf(object o, string name)
        {
            for (var t = o.GetType(); ; t = t.BaseType)
                if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
        }

        static GameObject Child(Component c, string name)
        {
            var go = new GameObject(name);
            go.transform.SetParent(c.transform);
            return go;
        }
    }
}
