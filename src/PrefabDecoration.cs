/*
 * Swaps a decoration's child prefab for ones loaded through Addressables, both for the equipped
 * choice and for temporary previews. The equipped instance is tracked in prefabBeforePreview and a
 * preview in previewedPrefab, each with the load handle it came from. A handle is released when
 * its instance is replaced. A preview hides the equipped instance, and EndPreview destroys the
 * preview and shows the equipped one again.
 */
using System.Collections;
using UnityEngine;
using PlayFab.CloudScriptModels;
using PlayFab.ClientModels;
using TMPro;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class PrefabDecoration : Decoration
{
    private GameObject prefabBeforePreview;
    private GameObject previewedPrefab;
    private AsyncOperationHandle<GameObject> prefabHandle;
    private AsyncOperationHandle<GameObject> previewedPrefabHandle;

    void Start()
    {
        // Takes the first child as the equipped instance, so the decoration object needs at least
        // one child before Start runs.
        prefabBeforePreview = getCurrentPrefab();
    }

    public override IEnumerator setDecorationSpriteAndDynamicPositions(PlayFab.ClientModels.CatalogItem decoration)
    {
        // The save entry is set before loading, so it changes even when the asset fails to load.
        SaveData.equippedDecorations[decoration.ItemClass] = decoration.ItemId;

        var handle = Addressables.LoadAssetAsync<GameObject>(decoration.ItemId);
        yield return handle;
      
        if (handle.Result != null)
        {
            Destroy(prefabBeforePreview);
            // Passing true keeps the asset's stored position as a world position rather than
            // placing it relative to this transform.
            prefabBeforePreview = Instantiate(handle.Result, transform, true);
            // The replaced object's handle is released; the shown one's is kept.
            if (prefabHandle.IsValid())
            {
                Addressables.Release(prefabHandle);
            }
            prefabHandle = handle;
        }

        setDynamicPositioning(decoration);
        EventManager.instance.DispatchEvent("decorationAddressableLoaded", new { });
    }

    public override IEnumerator setPreviewDecorationSpriteAndDynamicPositions(PlayFab.ClientModels.CatalogItem previewDecoration)
    {
        var handle = Addressables.LoadAssetAsync<GameObject>(previewDecoration.ItemId);
        yield return handle;

        prefabBeforePreview = getCurrentPrefab();

        if (previewedPrefab)
        {
            Destroy(previewedPrefab);   
        }
        // A new preview replaces the previous one and frees its handle. The new handle is kept
        // even if its load returned nothing.
        if (previewedPrefabHandle.IsValid())
        {
            Addressables.Release(previewedPrefabHandle);
        }
        previewedPrefabHandle = handle;
        
        if (handle.Result != null)
        {
            prefabBeforePreview.SetActive(false);
            previewedPrefab = Instantiate(handle.Result, transform, true);
        }

        setPreviewDynamicPositioning(previewDecoration);
    }

    public override void EndPreview()
    {
        Destroy(previewedPrefab);
        previewedPrefab = null;
        if (previewedPrefabHandle.IsValid())
        {
            Addressables.Release(previewedPrefabHandle);
            previewedPrefabHandle = default;
        }
        // Shows the equipped instance again after the preview hid it.
        prefabBeforePreview.SetActive(true);
        endPreviewDynamicPositioning();
    }

    private GameObject getCurrentPrefab()
    {
        return transform.GetChild(0).gameObject;
    }
}
