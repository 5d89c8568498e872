// Stand-in for Unity Addressables: scene loads go through SceneManager, assets come back as blank
// placeholders named by their key, and labels resolve to keys listed in the shipped data file
// Resources/addressables-labels.json ({"labels": {label: [keys]}, "downloadSizes": {label: bytes}}).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.AddressableAssets
{
    [Serializable]
    public class AssetLabelReference
    {
        public string labelString;
        public object RuntimeKey => labelString;
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID;
        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        internal string Key => m_AssetGUID;
    }

    public static class Addressables
    {
        static GameObject templates;

        static string KeyOf(object key) => key switch
        {
            AssetLabelReference l => l.labelString,
            AssetReference r => r.Key,
            _ => key?.ToString(),
        };

        static JObject Data()
        {
            string path = Path.Combine(AppContext.BaseDirectory, "Resources", "addressables-labels.json");
            return File.Exists(path) ? JObject.Parse(File.ReadAllText(path)) : new JObject();
        }

        /// <summary>Starts an operation that finishes at the next frame with what make returns.</summary>
        static Operation Start(string name, Func<(object result, bool ok)> make)
        {
            var op = new Operation(name);
            EngineHost.Post(() => { var (result, ok) = make(); op.Finish(result, ok); });
            return op;
        }

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            // Any non-empty key succeeds here, while Unity fails a key that matches no location.
            string name = KeyOf(key);
            return new AsyncOperationHandle<TObject>(Start(name, () =>
                string.IsNullOrEmpty(name) ? (null, false) : (Placeholder(typeof(TObject), name), true)));
        }

        static object Placeholder(Type type, string name)
        {
            if (type == typeof(GameObject))
            {
                // Prefab templates sit under an inactive holder, so they stay out of the scene.
                if (templates == null)
                {
                    templates = new GameObject("[Addressables]");
                    templates.SetActive(false);
                    Object.DontDestroyOnLoad(templates);
                }
                var go = new GameObject(name);
                go.transform.SetParent(templates.transform, false);
                return go;
            }
            if (!typeof(Object).IsAssignableFrom(type)) return null;
            var asset = (Object)Activator.CreateInstance(type, true);
            asset.name = name;
            return asset;
        }

        /// <summary>
        /// The type argument is ignored here, while Unity returns only locations of that type.
        /// </summary>
        public static AsyncOperationHandle<IList<IResourceLocation>> LoadResourceLocationsAsync(object key, Type type = null)
        {
            string label = KeyOf(key);
            return new AsyncOperationHandle<IList<IResourceLocation>>(Start(label, () =>
            {
                var keys = Data()["labels"]?[label ?? ""]?.Values<string>() ?? Enumerable.Empty<string>();
                return (keys.Select(k => (IResourceLocation)new ResourceLocation(k)).ToList(), true);
            }));
        }

        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key)
        {
            string label = KeyOf(key);
            return new AsyncOperationHandle<long>(Start(label, () => ((long?)Data()["downloadSizes"]?[label ?? ""] ?? 0L, true)));
        }

        /// <summary>
        /// autoReleaseHandle is ignored, while Unity releases the handle once the download
        /// completes.
        /// </summary>
        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false)
        {
            return new AsyncOperationHandle(Start(KeyOf(key), () => (null, true)));
        }

        public static void Release<TObject>(AsyncOperationHandle<TObject> handle)
        {
            if (handle.Result is Object asset) Object.Destroy(asset);
        }

        /// <summary>
        /// The key goes to SceneManager as a scene name, so only build-settings scenes load, unlike
        /// Unity; priority is ignored.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            string name = KeyOf(key);
            var load = SceneManager.LoadSceneAsync(name, loadMode);
            load.allowSceneActivation = activateOnLoad;
            var op = new Operation(name) { progress = () => load.progress };
            // When held back, the operation finishes a frame later whatever the progress, where
            // Unity waits for the load to reach 0.9.
            var instance = new SceneInstance(load);
            // A held-back scene counts as loaded before it is activated, as in Unity.
            if (activateOnLoad) load.completed += _ => op.Finish(instance, true);
            else EngineHost.Post(() => op.Finish(instance, true));
            return new AsyncOperationHandle<SceneInstance>(op);
        }
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation
    {
        string PrimaryKey { get; }
    }

    internal sealed class ResourceLocation : IResourceLocation
    {
        public string PrimaryKey { get; }
        internal ResourceLocation(string key) { PrimaryKey = key; }
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        readonly AsyncOperation load;
        internal SceneInstance(AsyncOperation load) { this.load = load; }

        public AsyncOperation ActivateAsync()
        {
            load.allowSceneActivation = true;
            return load;
        }
    }
}
