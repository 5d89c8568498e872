/*
 * Loads a decoration sprite through Addressables and shows it on the attached SpriteRenderer, then
 * moves the attached positioned objects using the item's JSON custom data. Equipping records the
 * item in SaveData.equippedDecorations, shows the sprite, remembers it as the sprite to return to,
 * and dispatches "decorationAddressableLoaded". Previewing shows another item's sprite and
 * positions without recording anything, and EndPreview puts the remembered sprite and the
 * committed positions back. Equipped and preview assets use separate handles, so each can be
 * released without touching the other.
 */
using System.Collections;
using System.Collections.Generic;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;



public class Decoration : MonoBehaviour
{
    public string itemClass;
    /// <summary>
    /// Paired by index with customData.dynamicPositionalData, so the JSON array needs at least as
    /// many entries as this array has objects.
    /// </summary>
    public DynamicallyPositionedObject[] dynamicallyPositionedObjects;
    private SpriteRenderer spriteRenderer;
    /// <summary>
    /// Sprite that EndPreview restores; each equip refreshes it, and a preview fills it only while
    /// it is still null.
    /// </summary>
    private Sprite spriteBeforePreview;
    private AsyncOperationHandle<Sprite> equippedHandle;
    private AsyncOperationHandle<Sprite> previewHandle;

    void Start()
    {
        // The renderer is only fetched here, so equip or preview calls made before Start run would
        // find no renderer.
        spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
    }

    public virtual void setDecoration(CatalogItem decoration)
    {
        StartCoroutine(setDecorationSpriteAndDynamicPositions(decoration));
    }

    public virtual IEnumerator setDecorationSpriteAndDynamicPositions(CatalogItem decoration)
    {
        // The equipped record changes before the load finishes, and it still changes if the load
        // yields no sprite.
        SaveData.equippedDecorations[decoration.ItemClass] = decoration.ItemId;
        // The Addressables key is the class followed by the id in square brackets, e.g. class
        // "Rug" and id "r1" give "Rug[r1]".
        AsyncOperationHandle<Sprite> handle = Addressables.LoadAssetAsync<Sprite>(decoration.ItemClass + "[" + decoration.ItemId + "]");

        yield return handle;
        
        // With no sprite loaded, the current sprite stays and the new handle is not stored, so
        // equippedHandle still owns the sprite on show.
        if(handle.Result != null)
        {
            spriteRenderer.sprite = handle.Result;
            // The replaced sprite's handle is released; the shown one's is kept.
            if (equippedHandle.IsValid())
            {
                Addressables.Release(equippedHandle);
            }
            equippedHandle = handle;
        }

        // Runs even when the load failed, so a later EndPreview returns to whatever sprite is
        // showing now.
        spriteBeforePreview = spriteRenderer.sprite;
        setDynamicPositioning(decoration);
        EventManager.instance.DispatchEvent("decorationAddressableLoaded", new { });
    }

    public virtual void Preview(CatalogItem previewDecoration)
    {
        StartCoroutine(setPreviewDecorationSpriteAndDynamicPositions(previewDecoration));
    }

    public virtual IEnumerator setPreviewDecorationSpriteAndDynamicPositions(CatalogItem previewDecoration)
    {
        AsyncOperationHandle<Sprite> handle = Addressables.LoadAssetAsync<Sprite>(previewDecoration.ItemClass + "[" + previewDecoration.ItemId + "]");

        yield return handle;

        // Keeps the pre-preview sprite when previews are chained, so EndPreview goes back to the
        // equipped sprite and not to an earlier preview.
        if(spriteBeforePreview == null)
        {
            spriteBeforePreview = spriteRenderer.sprite;
        }

        if (handle.Result != null)
        {
            spriteRenderer.sprite = handle.Result;
            if (previewHandle.IsValid())
            {
                Addressables.Release(previewHandle);
            }
            previewHandle = handle;
        } 

        setPreviewDynamicPositioning(previewDecoration);
    }

    public virtual void EndPreview()
    {
        // Restores the sprite kept at the last equip or first preview.
        spriteRenderer.sprite = spriteBeforePreview;
        if (previewHandle.IsValid())
        {
            Addressables.Release(previewHandle);
            // Resetting to default makes IsValid false, so a second EndPreview or a later preview
            // does not release this handle again.
            previewHandle = default;
        }
        endPreviewDynamicPositioning();
    }

    public virtual void setDynamicPositioning(CatalogItem decoration)
    {
        if (decoration.CustomData != null && dynamicallyPositionedObjects != null)
        {
            // Both positioning methods parse the JSON the same way and differ only in the call
            // made on each object.
            DecorationCustomData customData = JsonUtility.FromJson<DecorationCustomData>(decoration.CustomData);
            for (int i = 0; i < dynamicallyPositionedObjects.Length; i++)
            {
                dynamicallyPositionedObjects[i].setPosition(customData.dynamicPositionalData[i]);
            }
        }
    }

    public virtual void setPreviewDynamicPositioning(CatalogItem previewDecoration)
    {
        if (previewDecoration.CustomData != null && dynamicallyPositionedObjects != null)
        {
            DecorationCustomData customData = JsonUtility.FromJson<DecorationCustomData>(previewDecoration.CustomData);
            for (int i = 0; i < dynamicallyPositionedObjects.Length; i++)
            {
                dynamicallyPositionedObjects[i].previewPosition(customData.dynamicPositionalData[i]);
            }
        }
    }

    public virtual void endPreviewDynamicPositioning()
    {
        // Unlike the two methods above, this needs no custom data, since each object goes back to
        // its own stored position.
        if (dynamicallyPositionedObjects != null)
        {
            for (int i = 0; i < dynamicallyPositionedObjects.Length; i++)
            {
                dynamicallyPositionedObjects[i].endPreview();
            }
        }
    }
}
