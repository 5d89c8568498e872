/*
 * Swaps the sprites of several renderers that together form one decoration. Each part is loaded
 * through Addressables under a key built from the catalog item and a per-part suffix.
 * setDecoration equips an item and records a snapshot of the resulting sprites. Preview loads
 * another item's parts on top, and EndPreview puts the snapshot back. Both loaders count finished
 * loads across their callbacks and run the positioning step once every part has reported.
 */
using PlayFab.ClientModels;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

public class MultiDecoration : Decoration
{

    [System.Serializable]
    public struct SubdecorationEntry
    {
        public string subItemSuffix;
        public SpriteRenderer subItemRenderer;
    }

    public SubdecorationEntry[] subDecorations;

    /// <summary>
    /// Sprites per subDecorations index as they were before a preview. It is filled after
    /// setDecoration finishes or by the first Preview, and it is kept after EndPreview.
    /// </summary>
    private List<Sprite> spritesBeforePreview = new List<Sprite>();


    public override void setDecoration(CatalogItem decoration)
    {


        SaveData.equippedDecorations[decoration.ItemClass] = decoration.ItemId;

        int loadedSprites = 0;
        
        foreach (SubdecorationEntry entry in subDecorations)
        {
            Addressables.LoadAssetAsync<Sprite> ( decoration.ItemClass + "[" + decoration.ItemId + entry.subItemSuffix + "]" ).Completed += obj =>
            {
                if (obj.Result != null)
                {
                    entry.subItemRenderer.sprite = obj.Result;
                }

                // Failed loads are counted too, so the completion step still runs when a part
                // keeps its old sprite.
                loadedSprites++;
                if (loadedSprites == subDecorations.Length)
                {
                    // Snapshot of the equipped sprites, which EndPreview restores.
                    spritesBeforePreview.Clear();
                    foreach (SubdecorationEntry loaded in subDecorations)
                    {
                        spritesBeforePreview.Add(loaded.subItemRenderer.sprite);
                    }
                    setDynamicPositioning(decoration);
                    EventManager.instance.DispatchEvent("decorationAddressableLoaded", new EmptyEvent());
                }
            };
        }
    }

    public override void Preview(CatalogItem previewDecoration)
    {
        // The snapshot is taken only when the list is empty, so a second preview does not
        // overwrite the pre-preview sprites with previewed ones.
        if (spritesBeforePreview.Count == 0)
        {
            spritesBeforePreview.Clear();
            foreach (SubdecorationEntry entry in subDecorations)
            {
                spritesBeforePreview.Add(entry.subItemRenderer.sprite);
            }
        }

        int loadedSprites = 0;
        foreach (SubdecorationEntry entry in subDecorations)
        {
            Addressables.LoadAssetAsync<Sprite>(previewDecoration.ItemClass + "[" + previewDecoration.ItemId + entry.subItemSuffix + "]").Completed += obj =>
            {
                if (obj.Result != null)
                {
                    entry.subItemRenderer.sprite = obj.Result;
                }

                loadedSprites++;
                if (loadedSprites == subDecorations.Length)
                {
                    setPreviewDynamicPositioning(previewDecoration);
                }

            };
        }
    }

    public override void EndPreview()
    {
        for ( int index = 0; index < spritesBeforePreview.Count; index++ )
        {
            subDecorations[index].subItemRenderer.sprite = spritesBeforePreview[index];
        }
        endPreviewDynamicPositioning();
    }
}
