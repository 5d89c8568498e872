/*
 * Builds and drives a horizontal scrolling menu of item panels for one decoration slot, in this
 * order: the equipped item, other owned items, wishlist items with a preview-then-buy flow, and a
 * panel that opens the full catalog. Every apply, preview or purchase rebuilds the whole panel
 * list through RefreshMenu, so no panel is patched in place. Preview state lives in
 * previewDecoration and previewDecorationItem and is cleared on equip and on close. Any equip sets
 * decorationsDirty, and Close then saves equipped decorations. Prev and Next animate the content
 * by whole item widths plus spacing, and Update keeps the spacing even while
 * automaticallySpaceContent is set.
 */
using UnityEngine;
using System.Collections.Generic;
using PlayFab.ClientModels;
using System;
using UnityEngine.UI;
using System.Collections;

public class DecorationContextMenu : MonoBehaviour
{
    public enum ScrollDirection { Left, Right }
    [HideInInspector]
    public Catalog catalog;
    public DecorationContextMenuPurchaseModal purchaseModal;
    public DecorationContextMenuPurchaseHandler purchaseHandler;
    public GameObject inputBlocker;
    public DecorationContextMenuItem itemPrefab;
    /// <summary>
    /// -1 marks the width as not yet read; Awake fills it from the item prefab's LayoutElement
    /// minimum width, and both the spacing and the scroll distances are computed from it.
    /// </summary>
    private float itemWidth = -1f;
    public ContextMenuScrollSettings scrollSettings;
    public GameObject[] menuObjects;

    public RectTransform contextMenuRectTransform;
    public ScrollRect scrollRect;
    public HorizontalLayoutGroup scrollRectHorizontalLayout;
    public Button prevButton, nextButton;
    public Button closeButton;

    private Decoration previewDecoration;
    private CatalogItem previewDecorationItem;
    /// <summary>
    /// Handle of the running scroll animation, so Prev and Next can stop it before starting
    /// another.
    /// </summary>
    Coroutine scrollingCoroutine;
    /// <summary>
    /// Value of scrollRect.horizontal captured before an animation disables dragging; it is
    /// restored when the animation ends or is stopped.
    /// </summary>
    bool prevHorizontal;
    /// <summary>
    /// Set by every equip; Close checks it to decide whether to save equipped decorations.
    /// </summary>
    private bool decorationsDirty = false;

    public bool automaticallySpaceContent = true;
 

    void Awake()
    {
        // Closing first hides the menu objects, ends any preview and re-enables scene navigation,
        // so the menu starts hidden.
        Close();

        if (itemWidth < 0 && itemPrefab != null)
        {
            itemWidth = itemPrefab.GetComponent<LayoutElement>().minWidth;
        }

        // A catalog assigned elsewhere is kept; otherwise the first Catalog found in the scene is
        // used, and the field stays null if there is none.
        if (catalog == null)
        {
            var cat = FindObjectOfType<Catalog>();
            if (cat != null)
            {
                catalog = cat;
            }
        }
    }

    void Update()
    {
        if (automaticallySpaceContent)
        {
            SetEqualSpacingForContentItems();
        }
    }

    private void SetEqualSpacingForContentItems()
    {
        float viewportWidth = scrollRect.viewport.rect.width;
        // Spreads the leftover width evenly. A 1000-wide viewport with 300-wide items fits 3 and
        // leaves 100, so the spacing is 33.3 and the left padding is (int)33.3 / 2 = 16.
        int itemsThatCanFitInView = Mathf.FloorToInt(viewportWidth / itemWidth);
        // A viewport narrower than one item (e.g. before layout) leaves the spacing as it is.
        if (itemsThatCanFitInView == 0) return;
        scrollRectHorizontalLayout.spacing = (viewportWidth - itemsThatCanFitInView * itemWidth) / itemsThatCanFitInView;
        scrollRectHorizontalLayout.padding.left = (int)scrollRectHorizontalLayout.spacing / 2;
    }

    public void ClearButtons()
    {
        HelperMethods.DestroyAllChildren(scrollRect.content);
    }

    public void CreateButtonsForItemClass(string itemClass, Decoration decoration)
    {
        // Panels are created as children in order (equipped, other owned, wishlist, catalog), and
        // the HorizontalLayoutGroup lays them out left to right in that order.
        ClearButtons();
        string equippedItemID;
        // When nothing of this class is equipped, equippedItemID stays null, so the owned-items
        // pass skips nothing.
        if (SaveData.equippedDecorations.TryGetValue(itemClass, out equippedItemID))
        {
            CreateMenuPanelForEquippedItem(equippedItemID);
        }

        CreateMenuPanelsForOwnedItems(itemClass, decoration, equippedItemID);
        CreateMenuPanelsForWishlistItems(itemClass, decoration);

        CreateCatalogMenuPanel(itemClass);
    }

    void CreateMenuPanelsForWishlistItems(string itemClass, Decoration decoration)
    {
        Wishlist wl = WishlistManager.GetWishlistForItemClass(itemClass);
        if (wl != null)
        {
            foreach (WishlistEntry item in wl.entries)
            {
                CatalogItem catalogItem = CottageData.itemCatalog[item.itemID];

                //Exclude catalog items that are bundles or catalog objects.
                if (catalogItem.Bundle == null && catalogItem.Container == null)
                {
                    StoreItem itemInStore = catalog.GetStoreItemByID(catalogItem.ItemId);
                    // The price shown is the store price in the game's virtual currency, as a
                    // plain number.
                    uint cost = itemInStore.VirtualCurrencyPrices[CottageData.virtualCurrency];
                    string costString = string.Format("{0}", cost);
                    // A reference comparison with the currently previewed item picks the mode: a
                    // wishlist item not yet previewed gets Preview, and the previewed one gets Buy
                    // Now.
                    string buttonText = (previewDecorationItem != catalogItem) ? "Preview" : "Buy Now";
                    DecorationContextMenuItem panel
                        = CreateItemPanel()
                        .SetThumbnailSprite(GetCatalogThumbnail(catalogItem))
                        .ShowSmallThumbnail()
                        .ShowAndSetCurrencyText(costString);
                    panel.name = "Wishlist Panel (" + catalogItem.ItemId + ")";

                    //Preview
                    if (previewDecorationItem != catalogItem)
                    {
                        panel.MakeOutlineButton(buttonText,
                        delegate
                        {
                            // Records this item as the preview, then rebuilds so this same panel
                            // comes back with a Buy Now button.
                            PreviewItem(decoration, catalogItem);
                            RefreshMenu(itemClass, decoration);
                        }).ToggleSmallThumbnailButton(true);
                    }
                    //Purchase
                    else
                    {
                        panel.MakeBlackButton(buttonText,
                        delegate
                        {
                            // The handler's lock is checked here as well, so a click while a
                            // purchase is in flight does nothing and does not raise the input
                            // blocker again.
                            if (purchaseHandler.purchaseLock == true)
                            {
                                Debug.LogWarning("Context menu purchase locked");
                                return;
                            }
                            // The blocker stays up until either the success callback or the
                            // failure callback lowers it.
                            inputBlocker.SetActive(true);
                            
                            purchaseHandler.PurchaseItem(itemInStore, catalog, 
                            delegate 
                            {
                                // On success the bought item is equipped at once, which ends the
                                // preview and marks decorations for saving.
                                EquipItem(itemClass, decoration, catalogItem);
                                RefreshMenu(itemClass, decoration);
                                inputBlocker.SetActive(false);
                            },
                            () => { inputBlocker.SetActive(false); });
                        });
                    }
                }
            }
        }
    }

    void CreateMenuPanelsForOwnedItems(string itemClass, Decoration decoration, string equippedItemID)
    {
        // The inventory can hold several instances of one item. loadedItems keeps one panel per
        // item ID, and the equipped item is skipped because it already has its own panel.
        List<ItemInstance> items = SaveData.userInventory.FindAll(x => x.ItemClass == itemClass);
        HashSet<string> loadedItems = new HashSet<string>();
        foreach (ItemInstance item in items)
        {
            if (item.ItemId == equippedItemID)
                continue;

            CatalogItem catalogItem = CottageData.itemCatalog[item.ItemId];

            //Exclude catalog items that are bundles or catalog objects.
            if (catalogItem.Bundle == null && catalogItem.Container == null && !loadedItems.Contains(catalogItem.ItemId))
            {
                CreateItemPanel()
                    .SetThumbnailSprite(GetCatalogThumbnail(catalogItem))
                    .ShowSmallThumbnail()
                    .ShowAndSetSubtitleText("You own this")
                    .MakeBlackButton("Apply",
                    delegate 
                    { 
                        EquipItem(itemClass, decoration, catalogItem);
                        RefreshMenu(itemClass, decoration);
                    })
                    .ToggleSmallThumbnailButton(true)
                    .name = "Item Panel (Owned " + item.ItemId + ")";

                loadedItems.Add(catalogItem.ItemId);
            }
        }
    }

    void CreateMenuPanelForEquippedItem(string equippedItemID)
    {
        // This panel gets no action button, since Reset leaves the button inactive and nothing
        // here turns it on.
        CatalogItem catalogItem = CottageData.itemCatalog[equippedItemID];
        CreateItemPanel()
            .SetThumbnailSprite(GetCatalogThumbnail(catalogItem))
            .ShowSmallThumbnail()
            .HighlightSmallThumbnail()
            .ShowAndSetSubtitleText("You own this")
            .ShowDecorationAppliedMessage()
            .name = "Equipped Item (" + equippedItemID + ")";
    }

    void CreateCatalogMenuPanel(string itemClass)
    {
        // The catalog panel appears only when a catalog was assigned or found in Awake.
        if (catalog != null)
        {
            CreateItemPanel()
                .SetThumbnailSprite(catalog.coverSprite)
                .ShowBigThumbnail()
                .MakeOutlineButton("Catalogue",
                delegate { OpenSceneCatalog(itemClass); })
                .ToggleBigThumbnailButton(true)
                .name = "Catalog Panel";
        }
    }

    void OpenSceneCatalog(string itemClass)
    {
        if (catalog != null)
        {
            // Closing first ends any preview and saves pending decorations; the catalog then opens
            // at the section named by the item class.
            Close();
            catalog.Open();
            catalog.GoToSectionID(itemClass);
        }
    }

    void EquipItem(string itemClass, Decoration decoration, CatalogItem item)
    {
        // The preview is ended before the chosen item is set, and previewDecorationItem is cleared
        // so no wishlist panel stays in Buy Now mode after the rebuild.
        EndPreview();
        decoration.setDecoration(item);
        decorationsDirty = true;
    }

    void RefreshMenu(string itemClass, Decoration decoration)
    {
        ClearButtons();
        CreateButtonsForItemClass(itemClass, decoration);
    }

    public DecorationContextMenuItem CreateItemPanel()
    {
        // Each panel is a new copy of the prefab under the scroll content, returned to a blank
        // state by Reset before the caller styles it.
        return Instantiate(itemPrefab, scrollRect.content).Reset();
    }

    /// <summary>
    /// Tries three sources in order: a Resources texture named after the item ID with a _context
    /// suffix under the catalog thumbnail path, then one with a _catalog suffix, then the item's
    /// image URL used as a Resources path. It returns null if none loads, and each hit creates a
    /// new Sprite pivoted at its centre.
    /// </summary>
    public Sprite GetCatalogThumbnail(CatalogItem catalogItem)
    {
        if (catalogItem == null)
            return null;

        //Search for the context thumbnail
        string imagePath = catalogItem.ItemId + "_context";
        string tex2DPath = System.IO.Path.Combine(catalog.catalogThumbnailPath, imagePath);
        Sprite thumbnail = loadSpriteFromTextureInResources(tex2DPath);
        if (thumbnail != null)
            return thumbnail;

        //If the context thumbnail doesn't exist, use the catalog thumbnail.
        imagePath = catalogItem.ItemId + "_catalog";
        tex2DPath = System.IO.Path.Combine(catalog.catalogThumbnailPath, imagePath);
        thumbnail = loadSpriteFromTextureInResources(tex2DPath);
        if (thumbnail != null)
            return thumbnail;

        //It looks like Unity strips file extensions from item image url's.
        Texture2D tex = Resources.Load(catalogItem.ItemImageUrl) as Texture2D;
        if (tex != null)
        {
            return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one / 2f);
        }

        return null;
    }

    Sprite loadSpriteFromTextureInResources(string tex2DPath)
    {
        Texture2D tex = Resources.Load(tex2DPath) as Texture2D;
        if (tex == null)
            return null;

        return Sprite.Create(tex, new Rect(0f, 0f, tex.width, tex.height), Vector2.one / 2f);
    }

    /// <summary>
    /// Only the latest previewed decoration is remembered, and EndPreview later ends the preview on
    /// that one.
    /// </summary>
    public void PreviewItem(Decoration decoration, CatalogItem previewItem)
    {
        previewDecoration = decoration;
        previewDecorationItem = previewItem;
        previewDecoration.Preview(previewItem);
        Debug.Log("Previewing " + decoration.itemClass + " with " + previewItem.ItemId);
    }

    public void EndPreview()
    {
        // Does nothing when no preview is active, so Close and EquipItem can call it
        // unconditionally.
        if (previewDecoration != null)
        {
            previewDecoration.EndPreview();
            previewDecoration = null;
            previewDecorationItem = null;
        }
    }

    public void Open()
    {
        foreach (var obj in menuObjects)
        {
            obj.SetActive(true);
        }
        // Each opening starts scrolled back to the first panel; navigation is disabled here and
        // re-enabled by Close.
        scrollRect.content.anchoredPosition = Vector2.zero;
        purchaseModal.Close();

        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, false));
    }

    public void Close()
    {
        EndPreview();
        foreach (var obj in menuObjects)
        {
            obj.SetActive(false);
        }

        if (decorationsDirty)
        {
            Debug.Log("Catalog Closed. Decorations saved.");
            PlayfabUtils.saveEquippedDecorations();
        }

        purchaseModal.Close();
        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, true));
    }

    /// <summary>
    /// Unlike Close, this and MakeVisible only toggle the menu objects: no preview is ended,
    /// nothing is saved and no navigation event is sent.
    /// </summary>
    public void MakeInvisible()
    {
        foreach (var obj in menuObjects)
        {
            obj.SetActive(false);
        }
    }

    public void MakeVisible()
    {
        foreach (var obj in menuObjects)
        {
            obj.SetActive(true);
        }
    }

    public void Prev()
    {
        // A stopped animation never reaches its own restore of horizontal dragging, so it is
        // restored here before the next animation captures it again.
        if (scrollingCoroutine != null)
        {
            StopCoroutine(scrollingCoroutine);
            scrollRect.horizontal = prevHorizontal;
        }
        scrollingCoroutine = StartCoroutine(scrollByItemCount(ScrollDirection.Left, scrollSettings.scrollTime, scrollSettings.scrollItemCount));
    }

    public void Next()
    {
        if (scrollingCoroutine != null)
        {
            StopCoroutine(scrollingCoroutine);
            scrollRect.horizontal = prevHorizontal;
        }
        scrollingCoroutine = StartCoroutine(scrollByItemCount(ScrollDirection.Right, scrollSettings.scrollTime, scrollSettings.scrollItemCount));
    }

    public IEnumerator scrollByItemCount(ScrollDirection scrollDirection, float time, int itemCount = 1)
    {
        // There is no animation when the content is narrower than the viewport, since there is
        // nothing to scroll.
        if (scrollRect.content.sizeDelta.x < (
            scrollRect.viewport.sizeDelta.x))
        {
            yield break;
        }
        int multiplier = (scrollDirection) == ScrollDirection.Left ? -1 : 1;
        // Right gives a positive distance, which moves the content towards more negative x. With
        // 300-wide items, 33.3 spacing and a count of 3, the move is about 1000 units.
        float totalDistance = ((itemWidth + scrollRectHorizontalLayout.spacing) * itemCount) * multiplier;
        Vector2 pos = scrollRect.content.anchoredPosition;
        Vector2 newPos = new Vector2(pos.x - totalDistance, pos.y);
        prevHorizontal = scrollRect.horizontal;
        // Manual dragging is switched off during the animation and restored on every exit path,
        // and by Prev and Next when they stop it.
        scrollRect.horizontal = false;
        float timer = 0;
        while (timer < time)
        {
            timer += Time.deltaTime;
            // timer / time can exceed 1 on the last frame; Vector2.Lerp clamps it, so the content
            // never passes newPos.
            scrollRect.content.anchoredPosition = Vector2.Lerp(pos, newPos, timer / time);
            // Clamps at the ends: x = 0 is the first panel and the last panel at the viewport's
            // right edge is the far limit; a clamp stops the animation early.
            float farLimit = scrollRect.viewport.rect.width - scrollRect.content.sizeDelta.x;
            if (scrollRect.content.anchoredPosition.x <= farLimit)
            {
                scrollRect.content.anchoredPosition = new Vector2(farLimit, pos.y);
                scrollRect.velocity = Vector2.zero;
                scrollRect.horizontal = prevHorizontal;
                yield break;
            }
            if (scrollRect.content.anchoredPosition.x >= 0)
            {
                scrollRect.content.anchoredPosition = new Vector2(0, pos.y);
                scrollRect.velocity = Vector2.zero;
                scrollRect.horizontal = prevHorizontal;
                yield break;
            }
            // Waiting for the end of the frame makes each step use the next frame's deltaTime.
            yield return new WaitForEndOfFrame();
        }
        // With a time of zero or less the loop is skipped and the content jumps straight to the
        // target here.
        scrollRect.content.anchoredPosition = newPos;
        scrollRect.horizontal = prevHorizontal;
    }
}

[System.Serializable]
public class ContextMenuScrollSettings
{
    /// <summary>
    /// Seconds for one Prev or Next animation, and the number of item widths it moves.
    /// </summary>
    public float scrollTime = 0.2f;
    public int scrollItemCount = 3;

}
