/*
 * Drives the cottage catalog book, the wishlist, purchases and decorate mode through the engine
 * host, from login to the buttons a player presses. Each test goes through Enter, which logs a
 * player in, lets the test seed that player's PlayFab data, registers a builder for the target
 * scene and runs the loader until its transition reaches End. The builders use MakeCatalog and
 * MakeDecorationManager to create the scene objects the scripts need. Shown, Panels, Display and
 * WishlistOnServer turn what the book, the menu and the player's data then hold into strings or
 * components to assert on. Tests act by invoking onClick events and running frames between steps,
 * and any exception the host records fails the test.
 */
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
        /// <summary>
        /// Set by Enter and read by the tests to check the player's currency, inventory and saved
        /// data after each step.
        /// </summary>
        PlayFabPlayer player;
        /// <summary>
        /// The loader of the persistent objects Enter gets from Persistent; the
        /// equipped-decorations test calls it again for a second scene load.
        /// </summary>
        LoaderManager loader;

        /// <summary>
        /// xUnit builds a new instance for each test, so this runs before every test and clears the
        /// static wishlist that an earlier test left. A test that sets the wishlist after this, as
        /// the last one does, keeps its value into Enter.
        /// </summary>
        public CatalogDecorateTests()
        {
            WishlistManager.wishlistData = new WishlistData();
            WishlistManager.wishlistDirty = false;
        }

        /// <summary>Every job here must run clean.</summary>
        public override void Dispose()
        {
            Assert.Empty(EngineHost.exceptions);
            base.Dispose();
        }

        /// <summary>A new player, given state by setup, goes through the loader's PlayFab steps into the
        /// cottage scene that build makes.</summary>
        void Enter(string scene, Action build, Action<PlayFabPlayer> setup, bool sceneDependentLoad = false)
        {
            // The order matters: a logged-in player first, one frame, then the data writes, then
            // the load that reads them.
            loader = Persistent().loader;
            player = LoggedIn("p");
            EngineHost.RunFrame();
            // Written before setup, so a test's setup can still replace this read-only entry.
            player.ReadOnlyData["PlayerFixStatus"] = "{\"Cottage\":true}";
            setup(player);
            // Registered before the load because SceneManager.Load runs the builder for the
            // scene's name while it loads that scene.
            SceneManager.sceneBuilders[scene] = build;
            // sceneDependentLoad stays false unless a test asks for it; only the
            // equipped-decorations test turns it on.
            loader.Load(new LoaderSettings
            {
                loaderPreset = LoaderPreset.COTTAGE, nextScenes = new[] { scene }, sceneDependentLoad = sceneDependentLoad,
                loaderFunctionsAsync = { LoaderManager.getUserReadOnlyData },
                loaderFunctionsSync = { LoaderManager.getItemCatalog, LoaderManager.getUserInventory, LoaderManager.getRemoteWishlist },
            });
            // RunUntil gives false if the loader never fires End, so a stuck load fails here
            // rather than in a later assertion.
            Assert.True(EngineHost.RunUntil(() => loader.loaderTransition.triggers.Contains("End")));
            // Three more frames pass after End before any test checks the scene.
            EngineHost.RunFrames(3);
        }

        /// <summary>
        /// Adds each id as an owned item whose class is the id up to its last underscore:
        /// "ext_door_2" gets class "ext_door". Every id needs an underscore, since a LastIndexOf
        /// result of -1 would make the range throw.
        /// </summary>
        static void Own(PlayFabPlayer p, params string[] ids) =>
            p.Inventory.AddRange(ids.Select(id => new ItemInstance { ItemId = id, ItemClass = id[..id.LastIndexOf('_')], ItemInstanceId = id }));

        /// <summary>
        /// Every page gets its own RectTransform before the caller's setup runs, so setup can
        /// already use it.
        /// </summary>
        static T Page<T>(Action<T> setup = null) where T : CatalogPage =>
            Make<T>(p => { p.rectTransform = p.gameObject.AddComponent<RectTransform>(); setup?.Invoke(p); });

        /// <summary>
        /// An item page with the given number of item displays, each with its own RectTransform and
        /// made with the page's transform; Shown prints this slot count before the titles.
        /// </summary>
        static CatalogItemPage ItemPage(int slots) => Page<CatalogItemPage>(p => p.itemDisplays = Enumerable.Range(0, slots)
            .Select(_ => Make<CatalogItemDisplay>(d => d.rectTransform = d.gameObject.AddComponent<RectTransform>(), p.transform)).ToArray());

        /// <summary>The scene's catalog: the page prefabs in its manager, its sprites and its paging buttons.</summary>
        static Catalog MakeCatalog() => Make<Catalog>(c =>
        {
            c.storeId = "cottage_store";
            c.catalogThumbnailPath = "Catalog";
            // One four-slot page serves as both the default item page and the FourItemPage prefab.
            // A class whose pattern names a page that is not an item page ends up on this default,
            // as the second test checks.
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
            // Each button sprite gets a name that the tests compare: buy, own, add and remove.
            var ui = c.catalogUI;
            (ui.buyItemButtonSprite, ui.ownItemButtonSprite) = (new Sprite { name = "buy" }, new Sprite { name = "own" });
            (ui.AddToWishlistButtonSprite, ui.RemoveFromWishlistButtonSprite) = (new Sprite { name = "add" }, new Sprite { name = "remove" });
            // The paging listeners are added here, so invoking the buttons' onClick pages the book
            // the way a press would.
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

        /// <summary>
        /// A saved wishlist with one class, ext_roof, whose only entry is ext_roof_2. Tests put it
        /// in the player's Wishlist data or straight into WishlistManager.
        /// </summary>
        const string RoofWishlist = "{\"keys\":[\"ext_roof\"],\"values\":[{\"entries\":[{\"itemID\":\"ext_roof_2\"}]}]}";

        /// <summary>
        /// Searches inactive objects too, so a display on a page that is not on screen is still
        /// found; First throws if no display shows that id.
        /// </summary>
        static CatalogItemDisplay Display(Catalog c, string itemId) =>
            c.GetComponentsInChildren<CatalogItemDisplay>(true).First(d => d.associatedItemID == itemId);

        /// <summary>
        /// Joins the item ids of every wishlist entry in the player's Wishlist data, separated by
        /// commas; an empty wishlist gives an empty string.
        /// </summary>
        static string WishlistOnServer(PlayFabPlayer p) => string.Join(",",
            WishlistDataSerializer.Deserialize(p.Data["Wishlist"]).wishlistTable.Values.SelectMany(w => w.entries).Select(e => e.itemID));

        [Fact]
        public void CatalogBookBuildsItsPagesFromTheStoreAndPages()
        {
            Catalog catalog = null;
            GlobalUIManager ui = null;
            Enter("HomeExterior", () => { catalog = MakeCatalog(); ui = Make<GlobalUIManager>(); }, p => { });
            // The book stays closed after the load until the currency button opens the cover.
            Assert.False(catalog.catalogUI.catalogBookGameObject.activeSelf);

            ui.ClickCurrencyButton();
            Assert.True(catalog.catalogUI.catalogCoverPage.gameObject.activeSelf);
            catalog.ExitCoverPage();
            Assert.True(catalog.catalogUI.catalogBookGameObject.activeSelf);
            // Spread 0 is the first spread shown after the cover, followed by one more spread for
            // each next press.
            var spreads = new List<string[]> { Shown(catalog) };
            // Seven presses: six reach the fireplace spread, and a seventh checks that next stops
            // there.
            for (int i = 0; i < 7; i++) { catalog.catalogUI.nextButton.onClick.Invoke(); spreads.Add(Shown(catalog)); }
            // Thirteen strings come from seven spreads. The first spread shows only the table of
            // contents, and each later spread shows a section page and then its item page. "4:Blue
            // Door" is a four-slot page with one visible item, and "2:Thatched Roof,Slate Roof" is
            // a two-slot page with both slots filled.
            Assert.Equal(new[]
            {
                "Everything for a cottage.|Front Door|Roof|Windows|Table|Writing Desk|Fireplace", "FRONT DOOR", "4:Blue Door", "ROOF",
                "2:Thatched Roof,Slate Roof", "WINDOWS", "4:Lace Curtains", "TABLE", "4:Tea Table", "WRITING DESK",
                "4:Writing Chair,Desk and Chair", "FIREPLACE", "1:Brick Fireplace",
            }, spreads.Take(7).SelectMany(s => s));
            // The seventh press leaves the last spread as it was and hides the next button.
            Assert.Equal(spreads[7], spreads[6]);
            Assert.False(catalog.catalogUI.nextButton.gameObject.activeSelf);
            // One press back shows the writing-desk item page and then the fireplace section.
            catalog.catalogUI.prevButton.onClick.Invoke();
            Assert.Equal(new[] { "4:Writing Chair,Desk and Chair", "FIREPLACE" }, Shown(catalog));

            // After GoToPage(0), the contents page sits under the left position, where its first
            // chapter button is looked up.
            catalog.GoToPage(0);
            // The first chapter is Front Door, and its button brings up the door items followed by
            // the roof section.
            catalog.catalogUI.leftPagePosition.GetComponentInChildren<CatalogTableOfContentsPage>().buttonParent.GetChild(0).GetComponent<CatalogChapterPanel>().button.onClick.Invoke();
            Assert.Equal(new[] { "4:Blue Door", "ROOF" }, Shown(catalog));
            // A second currency press closes both the book and the cover.
            ui.ClickCurrencyButton();
            Assert.False(catalog.catalogUI.catalogBookGameObject.activeSelf || catalog.catalogUI.catalogCoverPage.gameObject.activeSelf);
        }

        [Fact]
        public void CatalogBookPutsAClassWhosePatternNamesNoItemPageOnTheDefaultPage()
        {
            Catalog catalog = null;
            Enter("HomeExterior", () =>
            {
                catalog = MakeCatalog(); // the store's roof pattern names TwoItemPage, here a section page
                catalog.pagePrefabManager.pagePrefabs.Find(p => p.pageType == CatalogPagePrefabID.TwoItemPage).pagePrefab = Page<CatalogSectionPage>();
            }, p => { });
            // With no two-slot page, both roofs land on the default four-slot page, which is still
            // followed by the windows section.
            catalog.GoToSectionID("ext_roof");
            Assert.Equal(new[] { "4:Thatched Roof,Slate Roof", "WINDOWS" }, Shown(catalog));
        }

        [Fact]
        public void BuyingInTheCatalogTakesCoinsShowsOwnedAndLeavesTheWishlistElseOpensInsufficientFunds()
        {
            Catalog catalog = null;
            Enter("HomeExterior", () => catalog = MakeCatalog(), p => p.Data["Wishlist"] = RoofWishlist);
            // ext_roof_2 is on the saved wishlist, so its display starts with the remove sprite.
            var roof = Display(catalog, "ext_roof_2");
            Assert.Equal("remove", roof.wishlistButtonSprite.sprite.name);
            roof.buyButton.onClick.Invoke();
            // Coins are checked two frames after the press; the same 238 must show in the local
            // SaveData count and in the player's CC currency.
            EngineHost.RunFrames(2);
            Assert.Equal((238, 238), (SaveData.fentetiaCoins, player.VirtualCurrency["CC"]));
            Assert.False(roof.buyButton.gameObject.activeSelf);
            Assert.Equal("own", roof.wishlistButtonSprite.sprite.name);
            Assert.Contains(player.Inventory, i => i.ItemId == "ext_roof_2");
            // Buying also takes the item off the wishlist, and the emptied list is saved to the
            // player's data.
            Assert.Equal("", WishlistOnServer(player));

            // This purchase is expected to fail for lack of coins: the modal popup opens with
            // "budget" in its text.
            var fireplace = Display(catalog, "int_fireplace_2");
            fireplace.buyButton.onClick.Invoke();
            EngineHost.RunFrames(2);
            var modal = GlobalPopUpWindows.instance.modalPopup;
            Assert.True(modal.window.gameObject.activeSelf);
            Assert.Contains("budget", modal.message.text);
            // Closing the popup restores the fireplace's buy button, active and interactable, and
            // no coins have moved.
            modal.button.onClick.Invoke();
            Assert.True(fireplace.buyButton.interactable && fireplace.buyButton.gameObject.activeSelf);
            Assert.Equal((238, 238), (SaveData.fentetiaCoins, player.VirtualCurrency["CC"]));
        }

        [Fact]
        public void WishlistIsLoadedWithoutOwnedItemsChangedInTheCatalogAndUploadedOnClose()
        {
            Catalog catalog = null;
            const string saved = "{\"keys\":[\"ext_roof\",\"ext_door\"],\"values\":[{\"entries\":[{\"itemID\":\"ext_roof_1\"}]},{\"entries\":[{\"itemID\":\"ext_door_2\"}]}]}";
            // The saved wishlist holds ext_roof_1 and ext_door_2, but the player already owns
            // ext_door_2.
            Enter("HomeExterior", () => catalog = MakeCatalog(), p => { p.Data["Wishlist"] = saved; Own(p, "ext_door_2"); });
            // Loading drops the owned door from the wishlist, and its display shows the own
            // sprite.
            Assert.False(WishlistManager.ContainsItem("ext_door_2"));
            Assert.Equal("own", Display(catalog, "ext_door_2").wishlistButtonSprite.sprite.name);
            var roof = Display(catalog, "ext_roof_1");
            var fireplace = Display(catalog, "int_fireplace_2");
            Assert.Equal(("remove", "add"), (roof.wishlistButtonSprite.sprite.name, fireplace.wishlistButtonSprite.sprite.name));

            // Both toggles flip the sprites at once, but the upload waits. After two frames the
            // player's data still holds only ext_roof_1, and only Close saves the new list, which
            // has the fireplace and no roof.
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

        /// <summary>The scene's decoration manager: a button per decoration, and its context menu.</summary>
        static DecorationManager MakeDecorationManager(params Decoration[] decorations) => Make<DecorationManager>(m =>
        {
            // One DecorationButton for each decoration, in order. A null decoration still gets a
            // button, as the scene-load test relies on.
            m.decorationButtons = decorations.Select(d => Make<DecorationButton>(b => b.decoration = d)).ToList();
            var menu = m.contextMenu;
            UnityEngine.Object.Destroy(menu.catalog.gameObject); // hidden in the inspector: Awake finds the scene's catalog
            menu.catalog = null;
            // The panel prefab is 300 wide through its LayoutElement, and the spacing and scroll
            // numbers in the decorate-mode test follow from that width.
            menu.itemPrefab = Make<DecorationContextMenuItem>(i =>
            {
                i.buttonAssets = new DecorationContextMenuItem.ButtonAssets();
                i.gameObject.AddComponent<LayoutElement>().minWidth = 300;
            });
            // The decorate-mode test reads this object's active state to see whether the menu is
            // open.
            menu.menuObjects = new[] { new GameObject("menu") };
            // The new content and viewport start at a size of 100 by 100, which is narrower than
            // one panel.
            menu.scrollRect.content = new GameObject("content").AddComponent<RectTransform>();
            menu.scrollRect.viewport = new GameObject("viewport").AddComponent<RectTransform>();
            menu.scrollSettings = new ContextMenuScrollSettings();
            // These listeners are added so that invoking the arrow buttons' onClick scrolls the
            // menu.
            menu.nextButton.onClick.AddListener(menu.Next);
            menu.prevButton.onClick.AddListener(menu.Prev);
        });

        /// <summary>
        /// Gives each panel as its object name, plus its action button's text when that button is
        /// active; "Equipped Item (ext_roof_1)" has no visible action.
        /// </summary>
        static string[] Panels(DecorationContextMenu m) => m.scrollRect.content.Cast<Transform>().Select(t => t.GetComponent<DecorationContextMenuItem>())
            .Select(p => p.name + (p.actionButton.gameObject.activeSelf ? " " + p.actionButtonText.text : "")).ToArray();

        /// <summary>
        /// Presses a panel's action button, found by its position under the content, then runs two
        /// frames so that the work the press starts can complete.
        /// </summary>
        static void Press(DecorationContextMenu m, int panel)
        {
            m.scrollRect.content.GetChild(panel).GetComponent<DecorationContextMenuItem>().actionButton.onClick.Invoke();
            EngineHost.RunFrames(2);
        }

        [Fact]
        public void DecorateModeMenuAppliesPreviewsBuysAndSavesTheEquippedSet()
        {
            Catalog catalog = null;
            Decoration roof = null;
            DecorationManager manager = null;
            Button modeButton = null;
            Enter("HomeExterior", () =>
            {
                catalog = MakeCatalog();
                roof = Make<Decoration>(d => { d.itemClass = "ext_roof"; d.gameObject.AddComponent<SpriteRenderer>(); });
                manager = MakeDecorationManager(roof);
                // The mode button is a DecorateModeButton with an Image child for its icon, plus a
                // Button whose onClick the test invokes.
                modeButton = Make<DecorateModeButton>(b => new GameObject("icon").AddComponent<Image>().transform.SetParent(b.transform)).gameObject.AddComponent<Button>();
            }, p => { Own(p, "ext_roof_1"); p.Data["Wishlist"] = RoofWishlist; });

            var (button, menu) = (manager.decorationButtons[0], manager.contextMenu);
            // The decoration buttons stay hidden until decorate mode is on, and each press of the
            // mode button toggles them.
            Assert.False(button.gameObject.activeSelf);
            modeButton.onClick.Invoke();
            Assert.True(button.gameObject.activeSelf);
            modeButton.onClick.Invoke();
            Assert.False(button.gameObject.activeSelf);
            // The third press turns the mode back on before a decoration is picked.
            modeButton.onClick.Invoke();
            button.SelectDecoration();
            Assert.True(menu.menuObjects[0].activeSelf);
            // The owned roof offers Apply, the wishlisted roof offers Preview, and the last panel
            // opens the catalogue.
            Assert.Equal(new[] { "Item Panel (Owned ext_roof_1) Apply", "Wishlist Panel (ext_roof_2) Preview", "Catalog Panel Catalogue" }, Panels(menu));
            var (layout, content) = (menu.scrollRectHorizontalLayout, menu.scrollRect.content);
            Assert.Equal((0f, 0), (layout.spacing, layout.padding.left));         // a viewport narrower than a panel spaces nothing
            // With a 1000 wide viewport, three 300 wide panels leave 100 spare. The expected
            // spacing of 33.3 is 100/3, and the padding of 16 is half of that with the fraction
            // dropped.
            menu.scrollRect.viewport.sizeDelta = new Vector2(1000, 100);
            EngineHost.RunFrame();
            Assert.Equal((33.3f, 16), (MathF.Round(layout.spacing, 1), layout.padding.left));
            (menu.scrollRect.viewport.sizeDelta, content.sizeDelta) = (new Vector2(600, 100), new Vector2(900, 100)); // two of the three panels in view
            // Next is pressed, then prev one frame later while the first scroll is still running.
            // Once both settle, the content is back at 0 and horizontal is true.
            menu.nextButton.onClick.Invoke();
            EngineHost.RunFrame();
            menu.prevButton.onClick.Invoke();                                    // pressed again while it scrolls
            EngineHost.RunFrames(20);
            Assert.True(content.anchoredPosition.x == 0 && menu.scrollRect.horizontal);
            // Content 900 wide in a 600 wide viewport can move at most 900 - 600 = 300 to the
            // left.
            menu.nextButton.onClick.Invoke();
            EngineHost.RunFrames(20);
            Assert.Equal(-300f, content.anchoredPosition.x);                     // the last panel at the right edge

            // Apply equips the owned roof: the renderer shows its sprite, and the first panel
            // becomes the equipped item with no action.
            Press(menu, 0);
            Assert.Equal("ext_roof[ext_roof_1]", roof.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal(new[] { "Equipped Item (ext_roof_1)", "Wishlist Panel (ext_roof_2) Preview", "Catalog Panel Catalogue" }, Panels(menu));
            // Preview swaps the sprite to the unowned wishlisted roof and turns its action into
            // Buy Now.
            Press(menu, 1);
            Assert.Equal("ext_roof[ext_roof_2]", roof.GetComponent<SpriteRenderer>().sprite.name);
            Assert.Equal("Wishlist Panel (ext_roof_2) Buy Now", Panels(menu)[1]);
            // Buy Now buys the roof. The bought roof becomes the equipped item, the owned
            // ext_roof_1 returns as an Apply panel, and the wishlist panel is gone.
            Press(menu, 1);
            EngineHost.RunFrames(2);
            Assert.Equal(new[] { "Equipped Item (ext_roof_2)", "Item Panel (Owned ext_roof_1) Apply", "Catalog Panel Catalogue" }, Panels(menu));
            // Coins drop to 238, as in the catalog purchase, but the equipped set has not been
            // saved yet.
            Assert.Equal(238, player.VirtualCurrency["CC"]);
            Assert.False(player.ReadOnlyData.ContainsKey("EquippedDecorations"));

            // The catalogue panel closes the menu and opens the book at the roof section; only at
            // this point is ext_roof_2 saved as the equipped roof.
            Press(menu, 2);
            Assert.False(menu.menuObjects[0].activeSelf);
            Assert.Equal(new[] { "2:Thatched Roof,Slate Roof", "WINDOWS" }, Shown(catalog));
            Assert.Equal("ext_roof_2", JSONUtils.FromJSON(player.ReadOnlyData["EquippedDecorations"])["ext_roof"]);
        }

        [Fact]
        public void EquippedDecorationsAreDrawnAndPlacedAtSceneLoadThenTheLoaderCloses()
        {
            Decoration table = null;
            MultiDecoration window = null;
            PrefabDecoration desk = null;
            Transform top = null;
            Enter("HomeInterior_Art", () =>
            {
                // A table top at (0, 2, 3), which the table's DynamicallyPositionedTransform moves
                // when the table is drawn.
                top = new GameObject("table top").transform;
                top.position = new Vector3(0, 2, 3);
                table = Make<Decoration>(d =>
                {
                    d.itemClass = "int_fgtable";
                    d.gameObject.AddComponent<SpriteRenderer>();
                    d.dynamicallyPositionedObjects = new[] { Make<DynamicallyPositionedTransform>(t => t.myTransform = top) };
                });
                window = Make<MultiDecoration>(d =>
                {
                    d.itemClass = "int_window";
                    d.subDecorations = new[] { "_l", "_r" }.Select(x => new MultiDecoration.SubdecorationEntry
                        { subItemSuffix = x, subItemRenderer = new GameObject(x).AddComponent<SpriteRenderer>() }).ToArray();
                });
                // The desk starts with an old child that the equipped prefab must replace.
                desk = Make<PrefabDecoration>(d => { d.itemClass = "int_deskchair"; new GameObject("old desk").transform.SetParent(d.transform); });
                MakeDecorationManager(table, window, desk, null).decorationButtons.Add(null); // a button without a decoration, an empty slot
            }, p => p.ReadOnlyData["EquippedDecorations"] = JSONUtils.ToJSON(new Dictionary<string, string>
            {
                ["int_fgtable"] = "int_fgtable_2", ["int_window"] = "int_window_2", ["int_deskchair"] = "int_deskchair_3", ["ext_roof"] = "ext_roof_2",
            }), sceneDependentLoad: true);

            // One Start and one End: the load finishes despite the null decoration, the empty
            // button slot and ext_roof, which has no decoration in this scene.
            Assert.Equal(new[] { "Start", "End" }, loader.loaderTransition.triggers);
            Assert.Equal("int_fgtable[int_fgtable_2]", table.GetComponent<SpriteRenderer>().sprite.name);
            // Only x changes: the top moves from 0 to 1.5 and keeps y at 2 and z at 3.
            Assert.Equal(new Vector3(1.5f, 2, 3), top.position);
            // Each sub renderer gets the equipped item id plus its own suffix.
            Assert.Equal(new[] { "int_window[int_window_2_l]", "int_window[int_window_2_r]" }, window.subDecorations.Select(e => e.subItemRenderer.sprite.name));
            // The old desk is gone, and the only child is the instantiated int_deskchair_3 prefab.
            Assert.Equal("int_deskchair_3(Clone)", desk.transform.Cast<Transform>().Single().name);

            // A visit with no equipped decoration of this scene's waits for none.
            player.ReadOnlyData["EquippedDecorations"] = JSONUtils.ToJSON(new Dictionary<string, string> { ["ext_roof"] = "ext_roof_2" });
            // Cleared so that RunUntil waits for this second load's End and not the first one's.
            loader.loaderTransition.triggers.Clear();
            loader.Load(new LoaderSettings { loaderPreset = LoaderPreset.COTTAGE, nextScenes = new[] { "HomeInterior_Art" }, sceneDependentLoad = true,
                loaderFunctionsSync = { LoaderManager.getUserReadOnlyData } });
            Assert.True(EngineHost.RunUntil(() => loader.loaderTransition.triggers.Contains("End")));
        }

        [Fact]
        public void EndingAPreviewOnAMultiDecorationShowsTheEquippedItemAgain()
        {
            Persistent();
            // No load runs in this test, so SaveData is given an empty equipped set here.
            SaveData.equippedDecorations = new Dictionary<string, string>();
            var window = Make<MultiDecoration>(d => d.subDecorations = new[] { "_l", "_r" }.Select(x => new MultiDecoration.SubdecorationEntry
                { subItemSuffix = x, subItemRenderer = new GameObject(x).AddComponent<SpriteRenderer>() }).ToArray());
            // The window has no itemClass of its own; the items passed in carry int_window as
            // their class.
            window.setDecoration(new CatalogItem { ItemId = "int_window_2", ItemClass = "int_window" });
            EngineHost.RunFrames(2);
            // Two frames after Preview, the sub renderers show int_window_1.
            window.Preview(new CatalogItem { ItemId = "int_window_1", ItemClass = "int_window" });
            EngineHost.RunFrames(2);
            Assert.Equal("int_window[int_window_1_l]", window.subDecorations[0].subItemRenderer.sprite.name);
            // EndPreview restores both sides to the equipped int_window_2 without any further
            // frame running.
            window.EndPreview();
            Assert.Equal(new[] { "int_window[int_window_2_l]", "int_window[int_window_2_r]" }, window.subDecorations.Select(e => e.subItemRenderer.sprite.name));
        }

        [Fact]
        public void APlayerWithoutASavedWishlistGetsNoneOfThePreviousPlayersWishlist()
        {
            WishlistManager.wishlistData = WishlistDataSerializer.Deserialize(RoofWishlist); // left by the player before a logout
            Catalog catalog = null;
            Enter("HomeExterior", () => catalog = MakeCatalog(), p => { });
            // Enter's setup saves no wishlist, so the roof must show the add sprite rather than
            // the remove sprite from the list left in WishlistManager.
            Assert.Equal("add", Display(catalog, "ext_roof_2").wishlistButtonSprite.sprite.name);
        }
    }
}
