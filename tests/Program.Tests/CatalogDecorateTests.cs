using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class CatalogDecorateTests : EngineTest
    {
        PlayFabPlayer player;
        LoaderManager loader;

        public CatalogDecorateTests()
        {
            WishlistManager.wishlistData = new WishlistData();
            WishlistManager.wishlistDirty = false;
        }

        /// <summary>A new player, given state by setup, goes through the loader's PlayFab steps into the
        /// cottage scene that build makes.</summary>
        void Enter(string scene, Action build, Action<PlayFabPlayer> setup, bool sceneDependentLoad = false)
        {
            loader = Persistent().loader;
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = "p", CreateAccount = true }, null, null);
            EngineHost.RunFrame();
            player = PlayFabServer.Player("p");
            player.ReadOnlyData["PlayerFixStatus"] = "{\"Cottage\":true}";
            setup(player);
            SceneManager.sceneBuilders[scene] = build;
            loader.Load(new LoaderSettings
            {
                loaderPreset = LoaderPreset.COTTAGE, nextScenes = new[] { scene }, sceneDependentLoad = sceneDependentLoad,
                loaderFunctionsAsync = { LoaderManager.getUserReadOnlyData },
                loaderFunctionsSync = { LoaderManager.getItemCatalog, LoaderManager.getUserInventory, LoaderManager.getRemoteWishlist },
            });
            Assert.True(EngineHost.RunUntil(() => loader.loaderTransition.triggers.Contains("End")));
            EngineHost.RunFrames(3);
        }

        static void Own(PlayFabPlayer p, params string[] ids) =>
            p.Inventory.AddRange(ids.Select(id => new ItemInstance { ItemId = id, ItemClass = id[..id.LastIndexOf('_')], ItemInstanceId = id }));

        static T Page<T>(Action<T> setup = null) where T : CatalogPage =>
            Make<T>(p => { p.rectTransform = p.gameObject.AddComponent<RectTransform>(); setup?.Invoke(p); });

        static CatalogItemPage ItemPage(int slots) => Page<CatalogItemPage>(p => p.itemDisplays = Enumerable.Range(0, slots)
            .Select(_ => Make<CatalogItemDisplay>(d => d.rectTransform = d.gameObject.AddComponent<RectTransform>(), p.transform)).ToArray());

        /// <summary>The scene's catalog: the page prefabs in its manager, its sprites and its paging buttons.</summary>
        static Catalog MakeCatalog() => Make<Catalog>(c =>
        {
            c.storeId = "cottage_store";
            c.catalogThumbnailPath = "Catalog";
            var four = ItemPage(4);
            c.defaultCatalogItemPrefab = four;
            c.pagePrefabManager.pagePrefabs = new List<PagePrefab>
            {
                new PagePrefab { pageType = CatalogPagePrefabID.TableOfContentsStart, pagePrefab = Page<CatalogTableOfContentsPage>() },
                new PagePrefab { pageType = CatalogPagePrefabID.TableOfContentsContinue, pagePrefab = Page<CatalogTableOfContentsPage>() },
                new PagePrefab { pageType = CatalogPagePrefabID.Section, pagePrefab = Page<CatalogSectionPage>() },
                new PagePrefab { pageType = CatalogPagePrefabID.OneItemPage, pagePrefab = ItemPage(1) },
                new PagePrefab { pageType = CatalogPagePrefabID.TwoItemPage, pagePrefab = ItemPage(2) },
                new PagePrefab { pageType = CatalogPagePrefabID.FourItemPage, pagePrefab = four },
            };
            var ui = c.catalogUI;
            (ui.buyItemButtonSprite, ui.ownItemButtonSprite) = (new Sprite { name = "buy" }, new Sprite { name = "own" });
            (ui.AddToWishlistButtonSprite, ui.RemoveFromWishlistButtonSprite) = (new Sprite { name = "add" }, new Sprite { name = "remove" });
            ui.nextButton.onClick.AddListener(c.NextPage);
            ui.prevButton.onClick.AddListener(c.PrevPage);
        });

        /// <summary>The pages the book shows, spread by spread: left then right.</summary>
        static string[] Shown(Catalog c) => new[] { c.catalogUI.leftPagePosition, c.catalogUI.rightPagePosition }
            .SelectMany(p => p.Cast<Transform>()).Select(t => t.GetComponent<CatalogPage>()).Where(p => p && p.gameObject.activeSelf)
            .Select(p => p switch
            {
                CatalogSectionPage s => s.title.text,
                CatalogItemPage i => i.itemDisplays.Length + ":" + string.Join(",", i.itemDisplays.Where(d => d.gameObject.activeSelf).Select(d => d.itemTitle.text)),
                CatalogTableOfContentsPage t => t.description.text + string.Concat(t.buttonParent.Cast<Transform>().Select(b => "|" + b.GetComponent<CatalogChapterPanel>().title.text)),
                _ => "?",
            }).ToArray();

        const string RoofWishlist = "{\"keys\":[\"ext_roof\"],\"values\":[{\"entries\":[{\"itemID\":\"ext_roof_2\"}]}]}";

        static CatalogItemDisplay Display(Catalog c, string itemId) =>
            c.GetComponentsInChildren<CatalogItemDisplay>(true).First(d => d.associatedItemID == itemId);

        static string WishlistOnServer(PlayFabPlayer p) => string.Join(",",
            WishlistDataSerializer.Deserialize(p.Data["Wishlist"]).wishlistTable.Values.SelectMany(w => w.entries).Select(e => e.itemID));

        [Fact]
        public void BuyingInTheCatalogTakesCoinsShowsOwnedAndLeavesTheWishlistElseOpensInsufficientFunds()
        {
            Catalog catalog = null;
            Enter("HomeExterior", () => catalog = MakeCatalog(), p => p.Data["Wishlist"] = RoofWishlist);
            var roof = Display(catalog, "ext_roof_2");
            Assert.Equal("remove", roof.wishlistButtonSprite.sprite.name);
            roof.buyButton.onClick.Invoke();
            EngineHost.RunFrames(2);
            Assert.Equal((238, 238), (SaveData.fentetiaCoins, player.VirtualCurrency["CC"]));
            Assert.False(roof.buyButton.gameObject.activeSelf);
            Assert.Equal("own", roof.wishlistButtonSprite.sprite.name);
            Assert.Contains(player.Inventory, i => i.ItemId == "ext_roof_2");
            Assert.Equal("", WishlistOnServer(player));

            var fireplace = Display(catalog, "int_fireplace_2");
            fireplace.buyButton.onClick.Invoke();
            EngineHost.RunFrames(2);
            var modal = GlobalPopUpWindows.instance.modalPopup;
            Assert.True(modal.window.gameObject.activeSelf);
            Assert.Contains("budget", modal.message.text);
            modal.button.onClick.Invoke();
            Assert.True(fireplace.buyButton.interactable && fireplace.buyButton.gameObject.activeSelf);
            Assert.Equal((238, 238), (SaveData.fentetiaCoins, player.VirtualCurrency["CC"]));
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void WishlistIsLoadedWithoutOwnedItemsChangedInTheCatalogAndUploadedOnClose()
        {
            Catalog catalog = null;
            const string saved = "{\"keys\":[\"ext_roof\",\"ext_door\"],\"values\":[{\"entries\":[{\"itemID\":\"ext_roof_1\"}]},{\"entries\":[{\"itemID\":\"ext_door_2\"}]}]}";
            Enter("HomeExterior", () => catalog = MakeCatalog(), p => { p.Data["Wishlist"] = saved; Own(p, "ext_door_2"); });
            Assert.False(WishlistManager.ContainsItem("ext_door_2"));
            Assert.Equal("own", Display(catalog, "ext_door_2").wishlistButtonSprite.sprite.name);
            var roof = Display(catalog, "ext_roof_1");
            var fireplace = Display(catalog, "int_fireplace_2");
            Assert.Equal(("remove", "add"), (roof.wishlistButtonSprite.sprite.name, fireplace.wishlistButtonSprite.sprite.name));

            catalog.Open();
            roof.wishlistButton.onClick.Invoke();
            fireplace.wishlistButton.onClick.Invoke();
            Assert.Equal(("add", "remove"), (roof.wishlistButtonSprite.sprite.name, fireplace.wishlistButtonSprite.sprite.name));
            EngineHost.RunFrames(2);
            Assert.Equal("ext_roof_1", WishlistOnServer(player));
            catalog.Close();
            EngineHost.RunFrames(2);
            Assert.Equal("int_fireplace_2", WishlistOnServer(player));
        }

        [Fact]
        public void CatalogBookBuildsItsPagesFromTheStoreAndPages()
        {
            Catalog catalog = null;
            GlobalUIManager ui = null;
            Enter("HomeExterior", () => { catalog = MakeCatalog(); ui = Make<GlobalUIManager>(); }, p => { });
            Assert.False(catalog.catalogUI.catalogBookGameObject.activeSelf);

            ui.ClickCurrencyButton();
            Assert.True(catalog.catalogUI.catalogCoverPage.gameObject.activeSelf);
            catalog.ExitCoverPage();
            Assert.True(catalog.catalogUI.catalogBookGameObject.activeSelf);
            var spreads = new List<string[]> { Shown(catalog) };
            for (int i = 0; i < 7; i++) { catalog.catalogUI.nextButton.onClick.Invoke(); spreads.Add(Shown(catalog)); }
            Assert.Equal(new[]
            {
                "Everything for a cottage.|Front Door|Roof|Windows|Table|Writing Desk|Fireplace", "FRONT DOOR", "4:Blue Door", "ROOF",
                "2:Thatched Roof,Slate Roof", "WINDOWS", "4:Lace Curtains", "TABLE", "4:Tea Table", "WRITING DESK",
                "4:Writing Chair,Desk and Chair", "FIREPLACE", "1:Brick Fireplace",
            }, spreads.Take(7).SelectMany(s => s));
            Assert.Equal(spreads[7], spreads[6]);
            Assert.False(catalog.catalogUI.nextButton.gameObject.activeSelf);
            catalog.catalogUI.prevButton.onClick.Invoke();
            Assert.Equal(new[] { "4:Writing Chair,Desk and Chair", "FIREPLACE" }, Shown(catalog));

            catalog.GoToPage(0);
            catalog.catalogUI.leftPagePosition.GetComponentInChildren<CatalogTableOfContentsPage>().buttonParent.GetChild(0).GetComponent<CatalogChapterPanel>().button.onClick.Invoke();
            Assert.Equal(new[] { "4:Blue Door", "ROOF" }, Shown(catalog));
            ui.ClickCurrencyButton();
            Assert.False(catalog.catalogUI.catalogBookGameObject.activeSelf || catalog.catalogUI.catalogCoverPage.gameObject.activeSelf);
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
