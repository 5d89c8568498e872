/*
 * Builds and runs an in-game store catalog shown as a two-page book. When the "onLoadingComplete"
 * event fires it requests the store's items from PlayFab. BuildStorePages then turns storeItems
 * into one flat list of page objects: table-of-contents pages first, then, for each item class, a
 * section page followed by item pages laid out by a cycling prefab pattern. Page turns, opening,
 * closing and section jumps all put an even index on the left page and the next index on the
 * right. Purchases and wishlist toggles redraw the affected item displays, and a purchase lock
 * blocks most navigation until the PlayFab request finishes.
 */
using PlayFab;
using PlayFab.ClientModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class Catalog : MonoBehaviour
{
    /// <summary>
    /// PlayFab store ID passed both to the store item request and to each purchase.
    /// </summary>
    public string storeId;
    public Sprite coverSprite;

    /// <summary>
    /// Resources folder searched first for thumbnail textures named "&lt;ItemId&gt;_catalog".
    /// </summary>
    public string catalogThumbnailPath;

    public CatalogUIElements catalogUI;
    public CatalogPagePrefabManager pagePrefabManager;
    public CatalogItemPage defaultCatalogItemPrefab;

    /// <summary>
    /// Index of the left-hand page of the open spread; GoToPage keeps it even.
    /// </summary>
    [HideInInspector]
    public int currentPage;
    [HideInInspector]
    public List<StoreItem> storeItems;

    private StoreCustomData storeCustomData;

    /// <summary>
    /// Every instantiated page in reading order; its indices are the page numbers used by GoToPage
    /// and the paging arithmetic.
    /// </summary>
    List<CatalogPage> storePages = new List<CatalogPage>();

    public bool showDiscounts = true;
    /// <summary>
    /// Map from class name to display name, read from the itemClassNames text resource; it is
    /// static, so one load is shared by every catalog.
    /// </summary>
    private static Dictionary<string, string> itemClassDisplayNames;
    private static bool displayNamesLoaded = false;
    /// <summary>
    /// Text handed to the first table-of-contents page.
    /// </summary>
    string storeDescription = "";
    bool bookOpened = false;

    /// <summary>
    /// Set while a store request is in flight so that repeated loading events don't start a second
    /// request; the error callback clears it.
    /// </summary>
    bool loadingStoreItems = false;

    /// <summary>
    /// Purchase lock read by IsPurchaseLockActive; BuyItem sets it, and it is cleared when the
    /// purchase succeeds or fails.
    /// </summary>
    bool purchasingItem = false;

    /// <summary>
    /// Close hides every book panel first, so the catalog starts shut with scene navigation
    /// enabled; display names load only for the first catalog to wake.
    /// </summary>
    void Awake()
    {
        Close();
        if (!displayNamesLoaded)
        {
            LoadItemDisplayNames();
        }
        catalogUI.catalogCoverPage.sprite = coverSprite;
    }

    /// <summary>
    /// The object-typed overloads adapt LoadStoreItems and Toggle to the event manager's listener
    /// signature; OnDisable removes the same pair.
    /// </summary>
    private void OnEnable()
    {
        EventManager.instance.AddEventListener("onLoadingComplete", LoadStoreItems);
        EventManager.instance.AddEventListener("onCurrencyButtonPressed", Toggle);
    }

    private void OnDisable()
    {
        EventManager.instance.RemoveEventListener("onLoadingComplete", LoadStoreItems);
        EventManager.instance.RemoveEventListener("onCurrencyButtonPressed", Toggle);
    }

    public void GoToCoverPage()
    {
        catalogUI.catalogCoverPage.gameObject.SetActive(true);
        catalogUI.catalogBookGameObject.SetActive(false);
    }

    public void ExitCoverPage()
    {
        catalogUI.catalogCoverPage.gameObject.SetActive(false);
        catalogUI.catalogBookGameObject.SetActive(true);
    }

    /// <summary>
    /// The lock and the disabled button stop a second purchase while one is pending; one of the two
    /// callbacks releases them.
    /// </summary>
    public void BuyItem(StoreItem storeItem, List<ItemInstance> inventory, CatalogItemDisplay itemDisplay)
    {
        if (IsPurchaseLockActive())
        {
            return;
        }

        purchasingItem = true;
        itemDisplay.buyButton.interactable = false;
        PlayfabUtils.PurchaseStoreItem(storeItem, storeId, (result) =>
        {
            OnPurchaseItemSuccess(inventory, itemDisplay, result);
        },
        (error) =>
        {
            OnPurchaseItemFailed(itemDisplay);
        }, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private void OnPurchaseItemFailed(CatalogItemDisplay itemDisplay)
    {
        purchasingItem = false;
        itemDisplay.buyButton.interactable = true;
    }

    /// <summary>
    /// The finally releases the lock and the button even if redrawing the displays throws, so a
    /// successful purchase never leaves the catalog locked.
    /// </summary>
    private void OnPurchaseItemSuccess(List<ItemInstance> inventory, CatalogItemDisplay itemDisplay, PurchaseItemResult result)
    {
        try
        {
            UpdateCatalogWithPurchasedItems(result.Items, inventory);
        }
        finally
        {
            purchasingItem = false;
            itemDisplay.buyButton.interactable = true;
        }
    }

    /// <summary>
    /// Only purchased IDs not already in the inventory are added, removed from the wishlist and
    /// redrawn. A repeated ID in one result is skipped after its first add, because it is then in
    /// the inventory. Inactive displays are included, so pages that are off screen update too, and
    /// the remote wishlist is sent once after the loop.
    /// </summary>
    public void UpdateCatalogWithPurchasedItems(List<ItemInstance> purchasedItems, List<ItemInstance> inventory)
    {
        // Find every CatalogItemDisplay
        var allCatalogItemDisplays = gameObject.GetComponentsInChildren<CatalogItemDisplay>(true);

        foreach (var purchasedItem in purchasedItems)
        {
            if (inventory.Find(x => x.ItemId == purchasedItem.ItemId) == null)
            {
                inventory.Add(purchasedItem);
                WishlistManager.RemoveFromWishlist(purchasedItem.ItemId);

                foreach(var itemDisplay in allCatalogItemDisplays)
                {
                    if (itemDisplay.associatedItemID == purchasedItem.ItemId)
                    {
                        var storeItem = GetStoreItemByID(purchasedItem.ItemId);
                        SetupStoreItemDisplay(itemDisplay, storeItem);
                    }
                }
            }
        }
        WishlistManager.UpdateRemoteWishlist();
    }

    /// <summary>
    /// Redraws every display, inactive ones included, whose item ID appears in
    /// SaveData.userInventory, so owned items get the owned sprite and lose their actions; displays
    /// of unowned items are left untouched.
    /// </summary>
    public void RefreshCatalogDisplaysAccordingToInventory()
    {
        var allCatalogItemDisplays = gameObject.GetComponentsInChildren<CatalogItemDisplay>(true);
        foreach (ItemInstance ownedItem in SaveData.userInventory)
        {
            foreach (var itemDisplay in allCatalogItemDisplays)
            {
                if (itemDisplay.associatedItemID == ownedItem.ItemId)
                {
                    var storeItem = GetStoreItemByID(ownedItem.ItemId);
                    SetupStoreItemDisplay(itemDisplay, storeItem);
                }
            }
        }
    }

    public void LoadStoreItems(object e)
    {
        LoadStoreItems();
    }

    public void Toggle(object e)
    {
        Toggle();
    }

    public void NextPage()
    {
        if (IsPurchaseLockActive())
            return;

        // maxPage is the highest even index, which is the left page of the last spread. With 5
        // pages it is Max(4,0)/2*2 = 4, with 6 pages it is 5/2*2 = 4, and an empty list gives 0.
        // The step of two then clamps: with 5 pages, going next from 2 lands on 4, and from 4 it
        // stays at 4.
        var maxPage = Mathf.Max(storePages.Count - 1, 0) / 2 * 2;
        currentPage = Mathf.Min(currentPage + 2, maxPage);
        TogglePrevNextButtonsBasedOnPage();
        GoToPage(currentPage);
    }

    public void PrevPage()
    {
        if (IsPurchaseLockActive())
            return;

        // Clamps at 0 so the first spread is never passed.
        currentPage = Mathf.Max(currentPage - 2, 0);
        TogglePrevNextButtonsBasedOnPage();
        GoToPage(currentPage);
    }

    /// <summary>
    /// Also sends the wishlist to the server and re-enables scene navigation, so wishlist edits
    /// made while the book was open go out on close.
    /// </summary>
    public void Close()
    {
        if (IsPurchaseLockActive())
            return;

        bookOpened = false;
        catalogUI.catalogBookGameObject.SetActive(false);
        catalogUI.cancelPanel.SetActive(false);
        catalogUI.catalogCoverPage.gameObject.SetActive(false);
        WishlistManager.UpdateRemoteWishlist();
        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, true));
    }

    /// <summary>
    /// Makes the book active, then GoToCoverPage hides it again behind the cover, so the player
    /// sees the cover with spread 0 ready underneath; scene navigation stays disabled while the
    /// book is open.
    /// </summary>
    public void Open()
    {
        if (IsPurchaseLockActive())
            return;

        bookOpened = true;
        catalogUI.catalogBookGameObject.SetActive(true);
        catalogUI.cancelPanel.SetActive(true);
        GoToPage(0);
        GoToCoverPage();
        EventManager.instance.DispatchEvent("setSceneNavigation", new SceneNavEnableEvent(this, false));
    }

    /// <summary>
    /// Negative numbers are ignored. All pages are hidden, and an odd index drops to the even one
    /// before it (3 becomes 2). The page at that index then moves to the left slot, and the next
    /// page, if there is one, to the right slot. An index past the end leaves both slots empty.
    /// </summary>
    public void GoToPage(int pageNumber)
    {
        if (pageNumber < 0)
        {
            return;
        }

        // Hide all catalog pages
        foreach (var page in storePages)
        {
            page.gameObject.SetActive(false);
        }

        if (pageNumber % 2 == 1)
        {
            pageNumber = Mathf.Max(pageNumber - 1, 0);
        }
        currentPage = pageNumber;

        TogglePrevNextButtonsBasedOnPage();

        if (pageNumber < storePages.Count)
        {
            var leftCatalogPage = storePages[currentPage];
            MoveStorePageToPosition(leftCatalogPage, catalogUI.leftPagePosition);
        }

        if (pageNumber + 1 < storePages.Count)
        {
            var rightCatalogPage = storePages[currentPage + 1];
            MoveStorePageToPosition(rightCatalogPage, catalogUI.rightPagePosition);
        }
    }

    private void MoveStorePageToPosition(CatalogPage page, RectTransform pagePosition)
    {
        page.gameObject.SetActive(true);
        page.rectTransform.SetParent(pagePosition);
        page.rectTransform.anchoredPosition = new Vector2(0, 0);
    }

    /// <summary>
    /// Only exact CatalogSectionPage instances match, and letter case of the ID is ignored. An odd
    /// index is rounded up, not down, so the section page opens on the left of the next spread: a
    /// section at index 3 shows at 4. An unknown ID falls back to spread 0.
    /// </summary>
    public void GoToSectionID(string ID)
    {
        for (int i = 0; i < storePages.Count; i++)
        {
            if (storePages[i].GetType() == typeof(CatalogSectionPage) && 
                (storePages[i] as CatalogSectionPage).sectionID.ToUpper() == ID.ToUpper())
            {
                // Get an even page index for the item, so it shows up on the left.
                int evenPageIndex = (i % 2 == 1) ? i + 1 : i;

                ExitCoverPage();
                GoToPage(evenPageIndex);
                return;
            }
        }

        ExitCoverPage();
        GoToPage(0);
    }

    public void Toggle()
    {
        if (bookOpened)
        {
            Close();
        }
        else
        {
            Open();
        }
    }

    /// <summary>
    /// At either end the buttons are hidden, not only disabled. The next button shows whenever
    /// currentPage differs from maxPage, which uses the same even-index formula as NextPage.
    /// </summary>
    void TogglePrevNextButtonsBasedOnPage()
    {
        var maxPage = Mathf.Max(storePages.Count - 1, 0) / 2 * 2;
        catalogUI.nextButton.interactable = currentPage != maxPage;
        catalogUI.prevButton.interactable = currentPage > 0;

        catalogUI.nextButton.gameObject.SetActive(catalogUI.nextButton.interactable);
        catalogUI.prevButton.gameObject.SetActive(catalogUI.prevButton.interactable);
    }

    /// <summary>
    /// Re-entry guard: a call made while loading returns at once. Results arrive through
    /// OnGetStoreItemsSuccess or OnGetStoreItemsError.
    /// </summary>
    public void LoadStoreItems()
    {
        if (loadingStoreItems)
        {
            return;
        }

        loadingStoreItems = true;
        Debug.Log("Updating Store!");
        PlayfabUtils.GetStoreItems(storeId,OnGetStoreItemsSuccess, OnGetStoreItemsError, PlayfabUtils.PlayfabErrorResponseType.OpenModal);
    }

    private void OnGetStoreItemsError(PlayFabError error)
    {
        loadingStoreItems = false;
    }

    /// <summary>
    /// Appends to storePages in reading order: the table of contents, then for each class a section
    /// page and its item pages. It finishes by showing spread 0.
    /// </summary>
    void BuildStorePages()
    {
        var sortedStoreFront = SortedStoreFront.CreateStoreFront(storeItems);

        var tableOfContentsStartPrefab = pagePrefabManager.GetPagePrefab(CatalogPagePrefabID.TableOfContentsStart);
        var instantiatedPage = InstantiatePagePrefab(tableOfContentsStartPrefab) as CatalogTableOfContentsPage;
        storePages.Add(instantiatedPage);

        instantiatedPage.SetDescription(storeDescription);

        // The first contents page holds at most 9 chapter buttons and each continuation page at
        // most 12. With 25 classes the pages get 9, 12 and 4 buttons; with 9 or fewer classes no
        // continuation page is made. Each button's lambda captures its own class string, so it
        // jumps to that class's section.
        int itemClassIndex = 0;
        foreach (var itemClass in sortedStoreFront.itemClassOrder)
        {
            instantiatedPage.AddChapterButton(GetItemClassDisplayNameSingleLine(itemClass), () => { GoToSectionID(itemClass); });
            
            itemClassIndex++;
            if (itemClassIndex >= 9)
            {
                break;
            }
        }

        var tableOfContentsContinuePrefab = pagePrefabManager.GetPagePrefab(CatalogPagePrefabID.TableOfContentsContinue);
        while (itemClassIndex < sortedStoreFront.itemClassOrder.Count)
        {
            instantiatedPage = InstantiatePagePrefab(tableOfContentsContinuePrefab) as CatalogTableOfContentsPage;
            storePages.Add(instantiatedPage);
            for (int chapterSlot = 0; chapterSlot < 12; chapterSlot++)
            {
                string itemClass = sortedStoreFront.itemClassOrder[itemClassIndex];
                instantiatedPage.AddChapterButton(GetItemClassDisplayNameSingleLine(itemClass), () => { GoToSectionID(itemClass); });

                itemClassIndex++;
                if (itemClassIndex >= sortedStoreFront.itemClassOrder.Count)
                {
                    break;
                }
            }
        }

        foreach (var itemClass in sortedStoreFront.itemClassOrder)
        {
            // The section title uses the display name, possibly multi-line, in upper case; the
            // section ID stays the raw class name that GoToSectionID matches.
            CreateSectionPage(itemClass, GetItemClassDisplayName(itemClass).ToUpper());

            var itemsInClass = sortedStoreFront.itemsSortedByClass[itemClass];

            // Add pages based on CatalogItemPage prefabs
            int itemIndex = 0;
            int catalogItemPagePrefabIndex = 0;
            List<CatalogItemPage> listOfCatalogItemPagePrefabs = new List<CatalogItemPage>();
            bool hasCustomLayout = false;
            string[] layoutPatternValues = null;
            // A class uses a custom pattern only when storeCustomData and its pattern table are
            // set and the table has an entry for that class.
            if (storeCustomData != null && storeCustomData.classLayoutPatterns != null)
            {
                hasCustomLayout = storeCustomData.classLayoutPatterns.TryGetValue(itemClass, out layoutPatternValues);
            }

            if (hasCustomLayout)
            {
                // An entry that is not a valid CatalogPagePrefabID, or has no prefab, falls back
                // to the default item page. A valid entry whose prefab is not exactly a
                // CatalogItemPage is dropped silently; a pattern left with no page uses the default.
                foreach (var catalogItemPageIDString in layoutPatternValues)
                {
                    try
                    {
                        // Use the reference for a CatalogItemPage.
                        var catalogPageID = (CatalogPagePrefabID)Enum.Parse(typeof(CatalogPagePrefabID), catalogItemPageIDString);
                        var prefabPageToUse = pagePrefabManager.GetPagePrefab(catalogPageID);
                        if (prefabPageToUse.GetType() == typeof(CatalogItemPage)) 
                        {
                            listOfCatalogItemPagePrefabs.Add(prefabPageToUse as CatalogItemPage);
                        }
                    }
                    catch(Exception)
                    {
                        // Default to just using the itemPrefab
                        listOfCatalogItemPagePrefabs.Add(defaultCatalogItemPrefab);
                    }
                }
            }
            if (listOfCatalogItemPagePrefabs.Count == 0)
            {
                listOfCatalogItemPagePrefabs.Add(defaultCatalogItemPrefab);
            }
            
            // Page prefabs are taken from the pattern in turn, wrapping with modulo. Every display
            // slot on a new page consumes one item index, and slots past the last item are hidden.
            // Example: a pattern of a 4-slot page and a 2-slot page with 7 items gives items 0-3,
            // then items 4-5, then item 6 with three hidden slots.
            while (itemIndex < itemsInClass.Count)
            {
                // Pages are alternated in rows. The sizes of the rows are defined by the list above.
                var catalogPage = listOfCatalogItemPagePrefabs[catalogItemPagePrefabIndex];

                // A non-null hinted prefab replaces the pattern's prefab for this page only. The
                // pattern index still advances below, so the cycle does not shift.
                CatalogItemPage layoutHintPage = SelectHintedPagePrefab(itemsInClass, itemIndex, catalogPage);
                if (layoutHintPage != null)
                {
                    catalogPage = layoutHintPage;
                }

                // The instance is cast to CatalogItemPage so that its itemDisplays can be filled.
                var instantiatedCatalogPage = InstantiatePagePrefab(catalogPage) as CatalogItemPage;
                storePages.Add(instantiatedCatalogPage);

                catalogItemPagePrefabIndex = (catalogItemPagePrefabIndex + 1) % listOfCatalogItemPagePrefabs.Count;

                foreach (var itemDisplay in instantiatedCatalogPage.itemDisplays)
                {
                    if (itemIndex < itemsInClass.Count)
                    {
                        var storeItem = itemsInClass[itemIndex];
                        SetupStoreItemDisplay(itemDisplay, storeItem);
                    }
                    else
                    {
                        // Disable the unused blank item.
                        itemDisplay.rectTransform.gameObject.SetActive(false);
                    }
                    itemIndex++;
                }
            }
        }

        GoToPage(0);
    }

    /// <summary>
    /// SetSectionID stores the raw class name that GoToSectionID compares against.
    /// </summary>
    private void CreateSectionPage(string itemClass, string sectionPageTitle)
    {
        var sectionPagePrefab = pagePrefabManager.GetPagePrefab(CatalogPagePrefabID.Section);
        var instantiatedPage = InstantiatePagePrefab(sectionPagePrefab) as CatalogSectionPage;
        instantiatedPage.SetTitle(sectionPageTitle).SetSectionID(itemClass);
        storePages.Add(instantiatedPage);
    }

    /// <summary>
    /// New pages start under the left page slot, at its origin and with unit scale; GoToPage later
    /// reparents the ones it shows.
    /// </summary>
    private CatalogPage InstantiatePagePrefab(CatalogPage pagePrefab)
    {
        var instantiatedPage = Instantiate(pagePrefab);
        instantiatedPage.rectTransform.SetParent(catalogUI.leftPagePosition);
        instantiatedPage.rectTransform.anchoredPosition = new Vector2(0, 0);
        instantiatedPage.transform.localScale = Vector3.one;

        return instantiatedPage;
    }

    /// <summary>
    /// Ownership is read from SaveData.userInventory and wishlist state from WishlistManager at
    /// call time, then baked into the sprites, the button visibility and the wishlist lambda. That
    /// lambda captures this snapshot of itemInWishlist, so it re-runs this method after each toggle
    /// to let the next press act on fresh state.
    /// </summary>
    private void SetupStoreItemDisplay(CatalogItemDisplay itemDisplay, StoreItem storeItem)
    {
        var catalogItem = CottageData.itemCatalog[storeItem.ItemId];

        var currentInventory = SaveData.userInventory;
        var itemInCollection = currentInventory.Find(x => x.ItemId == storeItem.ItemId) != null;

        var itemInWishlist = WishlistManager.ContainsItem(storeItem.ItemId);

        itemDisplay.SetAssociatedItemID(storeItem.ItemId)
            .SetCategoryTitle(GetItemClassDisplayNameSingleLine(catalogItem.ItemClass).ToUpper())
            .SetTitle(catalogItem.DisplayName)
            .SetDescription(catalogItem.Description)
            .SetThumbnail(LoadCatalogItemThumbnail(catalogItem))
            .SetPriceText(GeneratePriceText(catalogItem, storeItem))
            .SetBuyButtonSprite(GetItemDisplayBuyButtonSprite(itemInCollection))
            .SetWishlistButtonActive(true)
            .SetWishlistButtonSprite(GetItemDisplayWishlistButtonSprite(itemInCollection, itemInWishlist))
            .SetBuyButtonActive(!itemInCollection);

        // Owned items lose their buy and wishlist actions. Their wishlist button shows the owned
        // sprite.
        if (!itemInCollection)
        {
            // The buy action passes SaveData.userInventory itself, so a successful purchase adds
            // items to the shared inventory that ownership checks read.
            itemDisplay.SetBuyButtonAction(() => { BuyItem(storeItem, SaveData.userInventory, itemDisplay); })
            .SetWishlistButtonAction(() =>
            {
                if (IsPurchaseLockActive())
                    return;

                if (!itemInWishlist) 
                {
                    WishlistManager.AddToWishlist(storeItem.ItemId);
                }
                else 
                { 
                    WishlistManager.RemoveFromWishlist(storeItem.ItemId); 
                }

                // Re-setup this item with new information.
                SetupStoreItemDisplay(itemDisplay, storeItem);
            });
        }
        else
        {
            itemDisplay.SetBuyButtonAction(null)
            .SetWishlistButtonAction(null);
        }

        // This is a hacky solution to the issue with bundles and containers: we don't want to set up a wishlist
        // with items that are marked as either "bundle" or "container," so we'll check for that and disable the
        // button if so. We don't want to do this if they actually own the item, which means they can see the bundle
        // and its contents, so we'll first check that they don't own the item.
        if (catalogItem.Bundle != null || catalogItem.Container != null)
        {
            if (!itemInCollection)
            {
                itemDisplay.SetWishlistButtonActive(false)
                .SetWishlistButtonAction(null);
            }
        }
    }

    /// <summary>
    /// First tries the Resources texture at catalogThumbnailPath/&lt;ItemId&gt;_catalog, then
    /// treats ItemImageUrl as a Resources path. Each sprite covers the whole texture with a centred
    /// pivot, and the method returns null when neither texture loads.
    /// </summary>
    private Sprite LoadCatalogItemThumbnail(CatalogItem catalogItem)
    {
        var noExtensionFilename = catalogItem.ItemId + "_catalog";

        var resourcesLoadPath = Path.Combine(catalogThumbnailPath, noExtensionFilename);
        var loadedItemImage = Resources.Load(resourcesLoadPath) as Texture2D;
        if (loadedItemImage != null)
        {
            var thumbnailSprite = Sprite.Create(loadedItemImage,
            new Rect(0, 0, loadedItemImage.width, loadedItemImage.height), Vector2.one / 2);

            if (thumbnailSprite != null)
            {
                return thumbnailSprite;
            }
        }

        // First attempt to find a custom item image for this catalog entry or backup to an image specified in the PlayFab catalog
        var itemImage = Resources.Load(catalogItem.ItemImageUrl) as Texture2D;
        if (itemImage != null)
        {
            return Sprite.Create(itemImage, new Rect(0, 0, itemImage.width, itemImage.height), Vector2.one / 2);
        }

        return null;
    }

    /// <summary>
    /// The store price is read with the dictionary indexer, so it must exist for
    /// CottageData.virtualCurrency; the catalog price, when present, is the full price. With no
    /// reduction, or with showDiscounts off, only the number is shown. Otherwise the float cast
    /// avoids integer division: a store price of 75 against a catalog price of 100 gives 100 -
    /// RoundToInt(75.0) = 25, shown as a bold 75 with a red "-25%".
    /// </summary>
    private string GeneratePriceText(CatalogItem catalogItem, StoreItem storeItem)
    {
        // Calculate the discount to the customer
        var newPrice = storeItem.VirtualCurrencyPrices[CottageData.virtualCurrency];
        var fullPrice = newPrice;
        if (catalogItem.VirtualCurrencyPrices.ContainsKey(CottageData.virtualCurrency))
        {
            fullPrice = catalogItem.VirtualCurrencyPrices[CottageData.virtualCurrency];
        }

        if(fullPrice <= newPrice || showDiscounts == false)
        {
            return string.Format("{0}", newPrice);
        }

        var percentReduced = 100 - Mathf.RoundToInt((float)newPrice / fullPrice * 100);

        return string.Format("<b>{0}</b> <size=18><color=#FF0000>-{1}%</color></size>", newPrice, percentReduced);
    }

    private Sprite GetItemDisplayBuyButtonSprite(bool isItemOwned)
    {
        if (!isItemOwned)
        {
            return catalogUI.buyItemButtonSprite;
        }
        return catalogUI.ownItemButtonSprite;
    }

    /// <summary>
    /// Owned wins over wishlist state: an owned item shows the owned sprite whatever its wishlist
    /// state.
    /// </summary>
    private Sprite GetItemDisplayWishlistButtonSprite(bool storeItemOwned, bool isItemInWishlist)
    {
        if (storeItemOwned)
        {
            return catalogUI.ownItemButtonSprite;
        }
        else if (!isItemInWishlist)
        {
            return catalogUI.AddToWishlistButtonSprite;
        }
        else
        {
            return catalogUI.RemoveFromWishlistButtonSprite;
        }
        
    }

    /// <summary>
    /// Shared guard for purchases, paging, opening, closing and wishlist toggles; it logs a warning
    /// each time it blocks an action.
    /// </summary>
    private bool IsPurchaseLockActive()
    {
        if (purchasingItem)
        {
            Debug.LogWarning("Cannot press this button until purchasing is complete!");
            return true;
        }
        return false;
    }

    /// <summary>
    /// Each line is split at its last '|'. The trimmed left part is the class name and the trimmed
    /// right part is the display name, so "A|B" maps A to B, and a line with no '|' is skipped. A
    /// repeated class name makes Dictionary.Add throw, and every call rebuilds the whole map.
    /// </summary>
    public static void LoadItemDisplayNames()
    {
        string[] fileLines = Resources.Load<TextAsset>("itemClassNames").text.Split('\n');
        itemClassDisplayNames = new Dictionary<string, string>();

        foreach (string line in fileLines)
        {
            int splitIndex = line.LastIndexOf('|');
            if (splitIndex < 0)
            {
                continue;
            }
            string itemClass = line.Substring(0, splitIndex).Trim();
            string itemClassPrettyName = line.Substring(splitIndex + 1).Trim();

            itemClassDisplayNames.Add(itemClass, itemClassPrettyName);
        }

        displayNamesLoaded = true;
    }

    /// <summary>
    /// Regex.Unescape turns escapes written in the text file, such as a literal backslash-n, into
    /// real characters, so a display name can span lines; an unknown class returns the class name
    /// itself.
    /// </summary>
    public static string GetItemClassDisplayName(string itemClass)
    {
        if (itemClassDisplayNames.TryGetValue(itemClass, out string prettyName))
        {
            prettyName = System.Text.RegularExpressions.Regex.Unescape(prettyName);
            return prettyName;
        }
        return itemClass;
    }

    /// <summary>
    /// Newlines in the unescaped name become spaces; this form is used for contents buttons and
    /// item category titles.
    /// </summary>
    public static string GetItemClassDisplayNameSingleLine(string itemClass)
    {
        return Catalog.GetItemClassDisplayName(itemClass).Replace('\n', ' ');
    }

    /// <summary>
    /// Linear search that returns null when the ID is not in storeItems.
    /// </summary>
    public StoreItem GetStoreItemByID(string itemID)
    {
        return storeItems.Find(x => x.ItemId == itemID);
    }

    [System.Serializable]
    struct StoreItemCustomData
    {
        public string layoutHint;
    }

    [System.Serializable]
    private class StoreCustomData
    {
        public LayoutPatterns classLayoutPatterns;
    }

    /// <summary>
    /// Pattern table stored as parallel arrays, with keys[i] paired to values[i].pattern. The
    /// dictionary is built on the first TryGetValue and then kept, so later edits to the arrays are
    /// not seen; a repeated key makes ToDictionary throw.
    /// </summary>
    [System.Serializable]
    public class LayoutPatterns 
    {
        public string[] keys;
        public LayoutPattern[] values;
        private Dictionary<string, string[]> cache;

        public bool TryGetValue(string key, out string[] pattern) {
            if (cache == null) {
                cache = ToDictionary();
            }
            return cache.TryGetValue(key, out pattern);
        }

        public Dictionary<string, string[]> ToDictionary()
        {
            var dictionary = new Dictionary<string, string[]>();

            for (var i = 0; i < keys.Length; i++)
                dictionary.Add(keys[i], values[i].pattern);

            return dictionary;
        }
    }

    [System.Serializable]
    public struct LayoutPattern
    { 
        public string[] pattern;
    }

    /// <summary>
    /// Groups store items by their ItemClass from CottageData.itemCatalog. Classes are ordered by
    /// first appearance, and each class keeps the store's item order: items of classes A, B, A, C
    /// give the order A, B, C, with A holding the first and third items.
    /// </summary>
    private class SortedStoreFront
    {
        public Dictionary<string, List<StoreItem>> itemsSortedByClass = new Dictionary<string, List<StoreItem>>();
        public List<string> itemClassOrder = new List<string>();

        public static SortedStoreFront CreateStoreFront(List<StoreItem> storeItems)
        {
            var itemsSortedByClass = SeparateItemsByClass(storeItems);
            var itemClassOrder = SortItemClassesByInsertionOrder(storeItems);

            var storefront = new SortedStoreFront
            {
                itemsSortedByClass = itemsSortedByClass,
                itemClassOrder = itemClassOrder
            };
            return storefront;

        }

        static List<string> SortItemClassesByInsertionOrder(List<StoreItem> storeItems)
        {
            List<string> sortedClasses = new List<string>();
            HashSet<string> foundClasses = new HashSet<string>();

            foreach (var storeItem in storeItems)
            {
                string itemClass = CottageData.itemCatalog[storeItem.ItemId].ItemClass;
                if (!foundClasses.Contains(itemClass))
                {
                    sortedClasses.Add(itemClass);
                    foundClasses.Add(itemClass);
                }
            }
            return sortedClasses;
        }

        static Dictionary<string, List<StoreItem>> SeparateItemsByClass(List<StoreItem> storeItems)
        {
            var storeFront = new Dictionary<string, List<StoreItem>>();
            foreach (var storeItem in storeItems)
            {
                string itemClass = CottageData.itemCatalog[storeItem.ItemId].ItemClass;
                if (!storeFront.ContainsKey(itemClass))
                {
                    storeFront.Add(itemClass, new List<StoreItem>());
                }
                storeFront[itemClass].Add(storeItem);
            }
            return storeFront;
        }
    }
}
