/*
 * Loads cottage and garden scenes through LoaderManager and drives fix mode, the fix dialog and
 * purchase, the onboarding step rules, scene navigation, the scrolling camera, easter eggs and SWF
 * clip playback, checking both scene objects and the player's data held by PlayFabServer.
 * LoadScene is the shared path: it clears SaveData, logs in, lets a test seed the player's stored
 * data, registers a builder that makes the EventSystem, camera and the test's objects, and waits
 * for onLoadingComplete. Helpers such as FixButton, Fixing, Onboarding and Book assemble what a
 * scene would hold. Other tests make their objects directly, with no loader.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FTRuntime;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class FixOnboardingTests : EngineTest
    {
        /// <summary>
        /// The custom id used both for the login and for every Server lookup.
        /// </summary>
        const string Me = "fixer";
        /// <summary>
        /// Set by the scene builder in LoadScene; FixButton hands it to each button, and tests wait
        /// on its position.
        /// </summary>
        ScrollingSceneCamera cam;

        /// <summary>
        /// Looked up on each use, so it always reflects the player's current data on the server.
        /// </summary>
        PlayFabPlayer Server => PlayFabServer.Player(Me);

        /// <summary>Logs in, lets the test set the player's stored state, then loads the scene through the
        /// loader with the catalog, read-only data and inventory steps, as the cottage's loads do.</summary>
        void LoadScene(string scene, Action build, Action<PlayFabPlayer> state = null)
        {
            SaveData.ClearSaveData();
            // Starting the garden tutorial flag as true lets the garden test see completion switch
            // it off.
            SaveData.gardentutorialActive = true;
            Persistent();
            LoggedIn(Me);
            EngineHost.RunFrame();
            // The stored data is seeded after login but before the loader runs, so the read-only
            // data and inventory steps fetch the seeded values.
            state?.Invoke(Server);
            SceneManager.SetBuildScenes(scene);
            // The builder runs when the loader opens the scene, so the camera exists before the
            // test's own objects, which read it.
            SceneManager.sceneBuilders[scene] = () =>
            {
                Make<EventSystem>();
                cam = Make<ScrollingSceneCamera>(c =>
                {
                    c.gameObject.AddComponent<Camera>();
                    c.worldBoundsX = c.worldMaximumBoundsX = new Vector2(-20, 20);
                    c.worldBoundsY = c.worldMaximumBoundsY = new Vector2(10, -10);
                });
                build();
            };
            bool done = false;
            // The listener is added before Load so the completion event cannot be missed.
            EventManager.instance.AddEventListener("onLoadingComplete", _ => done = true);
            var settings = new LoaderSettings { loaderPreset = LoaderPreset.COTTAGE, nextScenes = new[] { scene } };
            // The sync steps run in this order: catalog, then read-only data, then inventory.
            settings.loaderFunctionsSync.AddRange(new LoaderStep[] { LoaderManager.getItemCatalog, LoaderManager.getUserReadOnlyData, LoaderManager.getUserInventory });
            LoaderManager.instance.Load(settings);
            Assert.True(EngineHost.RunUntil(() => done));
        }

        /// <summary>A fix button as the scene holds it: its settings, and a cleanup helper with one SWF clip,
        /// one stand-in sprite to fade and the clean object it reveals.</summary>
        FixDialogButton FixButton(string itemId)
        {
            var go = new GameObject(itemId);
            // Kept inactive so the button does not wake until the builder or fix mode switches it
            // on.
            go.SetActive(false);
            var b = go.AddComponent<FixDialogButton>();
            b.fixedDecorationId = itemId;
            b.scrollingCamera = cam;
            b.decorationFixSettings = go.AddComponent<FixSettings>();
            // Clean and Down map to index 1 of the dialog's thumbnail and arrow lists, as the
            // fix-mode test asserts.
            b.decorationFixSettings.thumbnail = fixDialogThumbnailOptions.Clean;
            b.decorationFixSettings.arrowDirection = Direction.Down;
            b.decorationFixSettings.fixDialogText = "Mend the " + itemId;
            // The camera scrolls to this position's x of 3 when the dialog opens.
            b.decorationFixSettings.cameraPosition = new Vector3(3, 1, 0);
            var helper = new GameObject("cleanup " + itemId).AddComponent<CleanupHelper>();
            var clip = new GameObject("clip");
            // Five frames make the fixing clip end within a few frames.
            clip.AddComponent<SwfClip>().frameCount = 5;
            clip.AddComponent<SwfClipController>();
            helper.playWhenFixing = new List<GameObject> { clip };
            helper.hideWhileFixing = new List<GameObject> { new GameObject("broken") };
            helper.hideUntilClean = new List<GameObject> { new GameObject("clean " + itemId) };
            // The sprite in fadeWhenFixing is faded to alpha 0 during the fix.
            helper.fadeWhenFixing = new List<SpriteRenderer> { new GameObject("standin").AddComponent<SpriteRenderer>() };
            helper.cleanupMusic = new AssetReference("fix_sound");
            b.cleanupHelper = helper;
            return b;
        }

        FixManager Fixing(params FixDialogButton[] buttons) => Make<FixManager>(f =>
        {
            f.fixButtons = buttons.ToList();
            // Two sprites and two arrows, with "down" second, so the index each enum picks can be
            // checked.
            f.fixDialog.thumbnailOptions = new List<Sprite> { new Sprite(), new Sprite() };
            f.fixDialog.arrowOptions = new List<GameObject> { new GameObject("up"), new GameObject("down") };
        });

        /// <summary>Like Make, but the test's settings come before the empty fields are filled, so a field
        /// that points at another object of the scene gets no extra child.</summary>
        static T Build<T>(Action<T> setup, bool wire = true) where T : Component
        {
            var go = new GameObject(typeof(T).Name);
            go.SetActive(false);
            var c = go.AddComponent<T>();
            // The setup runs before Wire, so fields it sets are already filled and Wire leaves
            // them alone.
            setup(c);
            if (wire) Wire(c, 2);
            go.SetActive(true);
            return c;
        }

        static Button WithIcon(Component c)
        {
            // The icon is a separate child, and the Button goes on the component's own object.
            new GameObject("icon").AddComponent<Image>().transform.SetParent(c.transform);
            return c.gameObject.AddComponent<Button>();
        }

        /// <summary>An onboarding manager with its steps (screen and world) and the rules the scene pairs it with.</summary>
        CombinedOnboardingManager Onboarding<R>(int steps, Action<R, CombinedOnboardingManager> setup, bool general = false) where R : StepRules
        {
            var m = Make<CombinedOnboardingManager>(o =>
            {
                o.IsGeneralOnboarding = general;
                // Screen and world lists get the same count and are all inactive, so Shown can
                // pair them by index.
                o.ScreenSpaceOnboardingSteps = Enumerable.Range(0, steps).Select(i => Hidden<OnboardingStep>("step " + i)).ToList();
                o.WorldOnboardingSteps = Enumerable.Range(0, steps).Select(i => Hidden<OnboardingStep>("world " + i)).ToList();
            });
            // The rules are built after the manager, so setup can point them back at it; Build
            // then wires any fields still empty.
            m.StepRuleClass = Build<R>(r => setup(r, m));
            return m;
        }

        static T Hidden<T>(string name) where T : Component
        {
            var go = new GameObject(name);
            go.SetActive(false);
            return go.AddComponent<T>();
        }

        /// <summary>The steps on show: the screen-space ones, each checked against its world twin.</summary>
        static int[] Shown(CombinedOnboardingManager m) => Enumerable.Range(0, m.ScreenSpaceOnboardingSteps.Count)
            .Where(i => m.ScreenSpaceOnboardingSteps[i].gameObject.activeSelf && m.WorldOnboardingSteps[i].gameObject.activeSelf).ToArray();

        /// <summary>
        /// Fails unless exactly one step is on show, and returns its index.
        /// </summary>
        static int Step(CombinedOnboardingManager m) => Assert.Single(Shown(m));

        static T Page<T>(Action<T> setup = null) where T : CatalogPage =>
            Make<T>(p => { p.rectTransform = p.gameObject.AddComponent<RectTransform>(); setup?.Invoke(p); });

        /// <summary>The scene's catalog book with its page prefabs: contents, section and a four-item page.</summary>
        static Catalog Book() => Make<Catalog>(c =>
        {
            (c.storeId, c.catalogThumbnailPath) = ("cottage_store", "Catalog");
            // The item page holds four displays, each parented under the page.
            c.defaultCatalogItemPrefab = Page<CatalogItemPage>(p => p.itemDisplays = Enumerable.Range(0, 4)
                .Select(_ => Make<CatalogItemDisplay>(d => d.rectTransform = d.gameObject.AddComponent<RectTransform>(), p.transform)).ToArray());
            c.pagePrefabManager.pagePrefabs = new[] { CatalogPagePrefabID.TableOfContentsStart, CatalogPagePrefabID.TableOfContentsContinue }
                .Select(t => new PagePrefab { pageType = t, pagePrefab = Page<CatalogTableOfContentsPage>() })
                .Append(new PagePrefab { pageType = CatalogPagePrefabID.Section, pagePrefab = Page<CatalogSectionPage>() }).ToList();
        });

        Button FixModeButton() => Make<FixModeButton>(b =>
        {
            // The Button is added inside setup so it exists before FixModeButton wakes.
            b.gameObject.AddComponent<Button>();
            new GameObject("icon").AddComponent<Image>().transform.SetParent(b.transform);
        }).GetComponent<Button>();

        [Fact]
        public void FixModeShowsUnfixedItemsAndBuyingOnePlaysTheFixAndSavesIt()
        {
            FixManager fixer = null; FixDialogButton door = null, roof = null; Button mode = null;
            LoadScene("HomeExterior", () =>
            {
                door = FixButton("ext_door_1"); roof = FixButton("ext_roof_1");
                fixer = Fixing(door, roof);
                mode = FixModeButton();
                door.gameObject.SetActive(true); roof.gameObject.SetActive(true);
            }, p => p.ReadOnlyData["CottageOnboardingStepNumber"] = "14");
            EngineHost.RunFrame();
            // After loading, fix buttons stay hidden until fix mode is switched on.
            Assert.False(door.gameObject.activeSelf);
            mode.onClick.Invoke();
            Assert.True(door.gameObject.activeSelf && roof.gameObject.activeSelf);

            door.onClick();
            var dialog = fixer.fixDialog;
            Assert.True(dialog.gameObject.activeSelf);
            Assert.Equal(("50", "Mend the ext_door_1"), (dialog.price.text, dialog.description.text));
            Assert.Same(dialog.thumbnailOptions[1], dialog.thumbnail.sprite);
            Assert.True(dialog.arrowOptions[1].activeSelf && !dialog.arrowOptions[0].activeSelf);
            // The camera scrolls to the fix settings' position of x = 3.
            Assert.True(EngineHost.RunUntil(() => cam.transform.position.x == 3));

            dialog.onBuyButtonClicked();
            var helper = door.cleanupHelper;
            // Buying starts the cleanup: the helper reports clean, the sprite fades to alpha 0,
            // the clean object shows and the helper hides.
            Assert.True(EngineHost.RunUntil(() => helper.isClean));
            Assert.True(EngineHost.RunUntil(() => helper.fadeWhenFixing[0].color.a == 0f));
            Assert.True(helper.hideUntilClean[0].activeSelf && !helper.gameObject.activeSelf);
            // The door's price of 50 is debited, leaving 450 on the server.
            Assert.Equal(450, Server.VirtualCurrency["CC"]);
            // Owned decorations are grouped by the id without its number, here ext_door.
            Assert.Contains("ext_door_1", SaveData.ownedDecorations["ext_door"]);
            Assert.Equal("ext_door_1", JSONUtils.FromJSON(Server.ReadOnlyData["EquippedDecorations"])["ext_door"]);
            // Only the bought item's button hides; the roof stays on offer.
            Assert.True(roof.gameObject.activeSelf && !door.gameObject.activeSelf);
            Assert.Empty(EngineHost.exceptions);

            // With 100 coins the roof purchase is refused with the budget popup, and nothing is
            // recorded under ext_roof.
            Server.VirtualCurrency["CC"] = 100;
            roof.onClick();
            dialog.onBuyButtonClicked();
            EngineHost.RunFrames(2);
            var modal = GlobalPopUpWindows.instance.modalPopup;
            Assert.True(modal.window.gameObject.activeSelf && modal.message.text.Contains("budget"));
            Assert.False(SaveData.ownedDecorations.ContainsKey("ext_roof"));
        }

        [Fact]
        public void AFixAnimationPlayedAgainShowsTheDecorationOnlyOnceAllItsClipsHaveEnded()
        {
            Make<EventManager>();
            var fix = Make<FixAnimation>(f =>
            {
                f.decoration = new GameObject("decoration");
                // One clip of 3 frames and one of 9 frames, so the two end at different times.
                f.animationControllers = new[] { 3, 9 }.Select(frames =>
                {
                    var clip = new GameObject("clip");
                    clip.transform.SetParent(f.transform);
                    clip.AddComponent<SwfClip>().frameCount = frames;
                    return clip.AddComponent<SwfClipController>();
                }).ToList();
            });
            // One frame lets the animation and its clips wake before the first start.
            EngineHost.RunFrame();
            // Running twice checks that a replay hides the decoration again and waits for both
            // clips anew.
            for (int run = 0; run < 2; run++)
            {
                fix.startAnimation();
                EngineHost.RunFrames(5);                                      // the short clip has ended
                Assert.False(fix.decoration.activeSelf);
                EngineHost.RunFrames(5);
                // After 10 frames the 9-frame clip has ended too; the decoration shows and the
                // clip's object is hidden.
                Assert.True(fix.decoration.activeSelf && !fix.animationControllers[1].gameObject.activeSelf);
            }
        }

        [Fact]
        public void FixingTheLastItemCompletesTheCottageAndStartsGraduation()
        {
            FixManager fixer = null; FixDialogButton door = null; Button mode = null, catalogButton = null, decorate = null;
            FixCompleteDependentObject swap = null; DecorationManager decorating = null; Catalog catalog = null; CombinedOnboardingManager graduation = null;
            LoadScene("HomeExterior", () =>
            {
                door = FixButton("ext_door_1");
                fixer = Fixing(door);
                mode = FixModeButton();
                catalogButton = WithIcon(Make<CatalogButton>());
                decorate = WithIcon(Make<DecorateModeButton>());
                swap = Make<FixCompleteDependentObject>(f => { f.activeOnFixComplete = new List<GameObject> { new GameObject("tidy") }; f.activeOnFixIncomplete = new List<GameObject> { new GameObject("messy") }; });
                // Unwired, with an empty button list, so only decorationMode is checked.
                decorating = Build<DecorationManager>(d => d.decorationButtons = new List<DecorationButton>(), wire: false);
                catalog = Book();
                graduation = Onboarding<GraduationStepRules>(8, (g, m) => { g.graduationOnboardingManager = m; g.CatalogCanvas = catalog; g.DecorateButton = decorate; g.CatalogSectionId = "ext_roof"; });
            }, p =>
            {
                p.ReadOnlyData["CottageOnboardingStepNumber"] = "14";
                // The interior is already fixed, so fixing this one exterior door completes the
                // whole cottage.
                p.ReadOnlyData["PlayerFixStatus"] = "{\"CottageInterior\":true}";
            });
            EngineHost.RunFrame();
            // Until the cottage is complete, the catalog and decorate buttons are hidden and the
            // tidy object is inactive.
            Assert.False(catalogButton.gameObject.activeSelf || decorate.gameObject.activeSelf || swap.activeOnFixComplete[0].activeSelf);
            mode.onClick.Invoke();
            door.onClick();
            fixer.fixDialog.onBuyButtonClicked();
            // A destroyed Unity object compares as false, so this waits for the fix mode button to
            // be destroyed.
            Assert.True(EngineHost.RunUntil(() => !mode));

            Assert.True(SaveData.fixStatus.Cottage && SaveData.fixStatus.CottageExterior);
            Assert.Contains("\"Cottage\":true", Server.ReadOnlyData["PlayerFixStatus"]);
            // Completion grants ext_roof_2 and equips it, along with int_window_2, next to the
            // bought door.
            Assert.Contains(Server.Inventory, i => i.ItemId == "ext_roof_2");
            var equipped = JSONUtils.FromJSON(Server.ReadOnlyData["EquippedDecorations"]);
            Assert.Equal(("ext_door_1", "ext_roof_2", "int_window_2"), (equipped["ext_door"], equipped["ext_roof"], equipped["int_window"]));
            Assert.True(catalogButton.gameObject.activeSelf && decorate.gameObject.activeSelf);
            Assert.True(swap.activeOnFixComplete[0].activeSelf && !swap.activeOnFixIncomplete[0].activeSelf);

            // Graduation starts at its first step once the cottage is complete.
            Assert.Equal(0, Step(graduation));
            for (int i = 0; i < 3; i++) graduation.NextStep();
            // Three steps in, the catalog book is open.
            Assert.True(catalog.catalogUI.catalogBookGameObject.activeSelf);
            for (int i = 0; i < 3; i++) graduation.NextStep();
            Assert.False(catalog.catalogUI.catalogBookGameObject.activeSelf);
            // Six steps in, the book closes again and decoration mode is on.
            Assert.True(decorating.decorationMode);
            Assert.True(EngineHost.RunUntil(() => SaveData.userInventory.Any(i => i.ItemId == "int_window_2")));
            Assert.Empty(EngineHost.exceptions);
        }
    

        [Fact]
        public void ExteriorOnboardingResumesAutoFixesTheDoorRewardsTheFirstRunAndCompletes()
        {
            FixManager fixer = null; CombinedOnboardingManager tour = null; ExteriorStepRules rules = null;
            LoadScene("HomeExterior", () =>
            {
                var door = FixButton("ext_door_1");
                fixer = Fixing(door);
                tour = Onboarding<ExteriorStepRules>(14, (r, m) =>
                {
                    (r.exteriorOnboardingManager, r.DoorFixButton, r.FirstRunFlag) = (m, door, "HomeExteriorFirstRun");
                    r.FirstRunPanelCurrencyUI = new GameObject("reward").AddComponent<TMPro.TextMeshProUGUI>();
                }, general: true);
                rules = (ExteriorStepRules)tour.StepRuleClass;
            }, p => p.ReadOnlyData["CottageOnboardingStepNumber"] = "2");
            EngineHost.RunFrame();
            Assert.Equal(0, Step(tour));                       // a fix step can't resume: back to the first hotspot
            Assert.False(rules.doorSceneNav.gameObject.activeSelf);
            // Going forward then back returns to step 0.
            tour.NextStep(); tour.PrevStep();
            Assert.Equal(0, Step(tour));
            for (int i = 0; i < 4; i++) tour.NextStep();
            // The fourth step opens the door's fix dialog.
            Assert.True(fixer.fixDialog.gameObject.activeSelf);
            fixer.fixDialog.onBuyButtonClicked();
            Assert.True(EngineHost.RunUntil(() => Server.ReadOnlyData.GetValueOrDefault("CottageOnboardingStepNumber") == "5"));
            // Buying the fix moves the tour on and saves step 5.
            Assert.Equal(5, Step(tour));
            Assert.True(rules.doorSceneNav.gameObject.activeSelf && rules.DoorGlow.gameObject.activeSelf);

            // Eight more steps reach the last step, 13.
            for (int i = 5; i < 13; i++) tour.NextStep();
            Assert.True(EngineHost.RunUntil(() => rules.FirstRunPanelCurrencyUI.text == "40")); // the title's first-run reward
            Assert.Contains("HomeExteriorFirstRun", Server.ReadOnlyData["CottageFirstRunFlags"]);
            // The first-run reward of 40 comes on top of the 450 left after the door fix, for 490.
            Assert.Equal(450 + 40, SaveData.fentetiaCoins);
            tour.NextStep();
            // The final step saves 14 and ends the tour.
            Assert.True(EngineHost.RunUntil(() => Server.ReadOnlyData["CottageOnboardingStepNumber"] == "14"));
            Assert.False(SaveData.tutorialActive || tour.OnboardingInProgress() || tour.ScreenSpaceOnboardingCanvas.gameObject.activeSelf);
            Assert.Empty(EngineHost.exceptions);
        }
    

        /// <summary>A tap (press, then release a frame later) on a point of the world, through the main camera.</summary>
        static void Tap(Vector3 world)
        {
            // The world point becomes a viewport point, then screen pixels at 1920x1080.
            var v = Camera.main.WorldToViewportPoint(world);
            Input.mousePosition = new Vector3(v.x * Screen.width, v.y * Screen.height, 0);
            Input.SetMouseButton(0, true);
            // The press and the release each get their own frame, so a tap takes two frames.
            EngineHost.RunFrame();
            Input.SetMouseButton(0, false);
            EngineHost.RunFrame();
        }

        [Fact]
        public void SceneNavigationGoesThroughTheLoaderUnlessAPopupLocksIt()
        {
            var (_, popups, _) = Persistent();
            SceneManager.SetBuildScenes("HomeExterior", "HomeInterior_Art", "WritingDesk");
            Make<EventSystem>();
            Make<Camera>();
            // The navigation collider sits at (2, 1) and leads to the interior.
            Make<SceneNavCollider>(n => { n.sceneToNavigateTo = "HomeInterior_Art"; n.gameObject.AddComponent<BoxCollider2D>(); n.transform.position = new Vector3(2, 1, 0); });
            Button home = null, back = null;
            // Each scene's builder makes the button that leads out of it, and the interior gets
            // its own camera.
            SceneManager.sceneBuilders["HomeInterior_Art"] = () => { Make<Camera>(); home = WithIcon(Make<HomeButton>()); };
            SceneManager.sceneBuilders["HomeExterior"] = () => back = WithIcon(Make<BackToInteriorButton>());
            EngineHost.RunFrame();

            popups.modalPopup.OpenSimpleWindow("Hello", "Ok");
            Tap(new Vector3(2, 1, 0));
            EngineHost.RunFrames(60);
            // While the popup is open, the tap loads no scene even after 60 frames.
            Assert.Empty(SceneManager.loadedSceneNames);
            popups.modalPopup.button.onClick.Invoke();
            Tap(new Vector3(2, 1, 0));
            // The wait also needs the home button to exist, since it is made only when the
            // interior loads.
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "HomeInterior_Art" && home));
            EngineHost.RunFrame();
            home.onClick.Invoke();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "HomeExterior" && back));
            EngineHost.RunFrame();
            back.onClick.Invoke();
            EngineHost.RunFrame();
            // Each load goes through the loader and is recorded in order, three loads in all.
            Assert.Equal(new[] { "HomeInterior_Art", "HomeExterior", "HomeInterior_Art" }, SceneManager.loadedSceneNames);
            Assert.Empty(EngineHost.exceptions);
        }
    

        [Fact]
        public void CameraScrollsToTargetsFollowsDragsAndKeysAndKeepsToItsBounds()
        {
            Make<EventSystem>();
            var view = Make<ScrollingSceneCamera>(c =>
            {
                c.gameObject.AddComponent<Camera>();
                (c.worldBoundsX, c.worldMaximumBoundsX) = (new Vector2(-10, 10), new Vector2(-12, 12));   // camera x within ±1.11, at most ±3.11
                c.worldBoundsY = c.worldMaximumBoundsY = new Vector2(5, -5);
            });
            // An ease-out scroll to x = -1 over 0.35 s, part-way after three frames.
            view.ScrollTo(new Vector3(-1, 0, 0), 0.35f, ScrollingSceneCamera.ScrollType.EaseOut);
            EngineHost.RunFrames(3);
            Assert.True(view.ScrollingToAnimationActive && view.transform.position.x is < 0 and > -1);
            Assert.True(EngineHost.RunUntil(() => !view.ScrollingToAnimationActive));
            Assert.Equal(-1f, view.transform.position.x);
            view.ScrollTo(new Vector3(1, 0, 0), 1f);                        // a second target chosen mid-scroll wins
            EngineHost.RunFrames(3);
            // A third target replaces the second, and the camera settles on it and stays there.
            view.ScrollTo(new Vector3(-1, 0, 0), 0.35f, ScrollingSceneCamera.ScrollType.EaseOut);
            Assert.True(EngineHost.RunUntil(() => !view.ScrollingToAnimationActive));
            EngineHost.RunFrames(60);
            Assert.Equal(-1f, view.transform.position.x);

            // The drag starts at the screen's centre.
            Input.mousePosition = new Vector3(960, 540, 0);
            Input.SetMouseButton(0, true);
            EngineHost.RunFrame();
            Input.mousePosition = new Vector3(1056, 540, 0);                // a twentieth of the screen to the right
            EngineHost.RunFrame();
            // With a view 10 units high at 16:9, a drag of 96 pixels, one twentieth of the width,
            // moves the camera 0.889 units the other way, to -1.889.
            Assert.Equal(-1f - 16f / 9f * 10f / 20f, view.transform.position.x, 3);
            Input.mousePosition = new Vector3(1920, 540, 0);
            EngineHost.RunFrame();
            Assert.Equal(-3.11f, view.transform.position.x, 2);             // held at the hard bound
            Input.SetMouseButton(0, false);
            EngineHost.RunFrames(60);
            Assert.Equal(-1.11f, view.transform.position.x, 2);             // eased back to the soft bound

            // Holding the key pushes the camera 0.5 units past the soft bound of 1.11 to 1.61, and
            // releasing it eases back.
            Input.SetKey(KeyCode.RightArrow, true);
            EngineHost.RunFrames(60);
            Assert.Equal(1.61f, view.transform.position.x, 2);              // pushed into the bleed against the pull back
            Input.SetKey(KeyCode.RightArrow, false);
            EngineHost.RunFrames(60);
            Assert.Equal(1.11f, view.transform.position.x, 2);
            // With a view 10 units high, vertical bounds of 5 and -5 leave no vertical travel.
            Assert.Equal(0f, view.transform.position.y);
        }
    

        /// <summary>An easter egg as the interior holds it: a collider at a point, on a layer, with its tag.</summary>
        static T Egg<T>(float x, float y, string tag, int layer, Action<T> setup = null) where T : Component => Make<T>(e =>
        {
            // The collider is added before the object activates, so taps can hit it.
            e.gameObject.AddComponent<BoxCollider2D>();
            (e.transform.position, e.gameObject.tag, e.gameObject.layer) = (new Vector3(x, y, 0), tag, layer);
            setup?.Invoke(e);
        });

        [Fact]
        public void EasterEggsPlayOnTapOnTheTopLayerUnlessNavigationIsLocked()
        {
            var (_, popups, _) = Persistent();
            // An empty owned list means the fireplace is not mended.
            SaveData.ownedDecorations = new Dictionary<string, List<string>>();
            Make<EventSystem>(); Make<Camera>(); Make<EasterEggInteraction>();
            var fire = Egg<int_Fireplace>(-3, 0, "InteriorToggleEE", 1);
            // The lamp is on layer 5 and the wall at the same point is on layer 0, so the tap must
            // pick the higher layer.
            var lamp = Egg<int_LampOnOff>(3, 0, "InteriorToggleEE", 5);
            Egg<BoxCollider2D>(3, 0, "Untagged", 0);                     // the wall behind the lamp
            var cat = Egg<EE_ClickToPlay>(0, 2, "InteriorClickToPlayEE", 1);
            // The clock's clip is added in setup and its controller afterwards, so the clip exists
            // first.
            var clock = Egg<int_EasterEggPlaySWF>(0, -2, "InteriorClickToPlayEE", 1, c => c.gameObject.AddComponent<SwfClip>());
            clock.gameObject.AddComponent<SwfClipController>();
            EngineHost.RunFrame();

            Tap(new Vector3(3, 0, 0));
            Tap(new Vector3(0, 2, 0));
            Tap(new Vector3(0, -2, 0));
            Tap(new Vector3(-3, 0, 0));
            Assert.True(lamp.lightOn && lamp.lightObject.activeSelf);
            // The cat is started through its animator, with a single trigger and the IsPlaying
            // flag.
            Assert.Equal(new[] { "PlayEE" }, cat.myAnimator.triggers);
            Assert.True(cat.myAnimator.GetBool("IsPlaying"));
            Assert.True(clock.GetComponent<SwfClipController>().isPlaying);
            Assert.True(fire.isActive);                                   // the fireplace only works once mended

            // Once a fireplace is owned, a tap puts it out and its flames and glow fade to alpha
            // 0.
            SaveData.ownedDecorations["int_fireplace"] = new List<string> { "int_fireplace_1" };
            Tap(new Vector3(-3, 0, 0));
            Tap(new Vector3(0, 2, 0));
            Assert.False(fire.isActive);
            Assert.True(EngineHost.RunUntil(() => fire.flames.color.a == 0f && fire.glow.color.a == 0f));
            fire.ApplyCurrentState(0);                                    // put out again: no flames beside the unlit sprite
            Assert.Equal((0f, 0f), (fire.flames.color.a, fire.glow.color.a));
            Assert.Single(cat.myAnimator.triggers);                       // no replay while it plays

            popups.modalPopup.OpenSimpleWindow("Hello", "Ok");
            Tap(new Vector3(3, 0, 0));
            // The open popup blocks the tap, so the lamp stays lit.
            Assert.True(lamp.lightOn);
            popups.modalPopup.button.onClick.Invoke();
            Tap(new Vector3(3, 0, 0));
            Assert.False(lamp.lightOn || lamp.lightObject.activeSelf);
            var at = Camera.main.WorldToViewportPoint(new Vector3(3, 0, 0));   // a tap that moves a few pixels is still a tap
            Input.mousePosition = new Vector3(at.x * Screen.width, at.y * Screen.height, 0);
            Input.SetMouseButton(0, true);
            EngineHost.RunFrame();
            // A drift of 6 by 4 pixels between press and release still counts as a tap.
            Input.mousePosition += new Vector3(6, 4, 0);
            Input.SetMouseButton(0, false);
            EngineHost.RunFrame();
            Assert.True(lamp.lightOn);
            Assert.Empty(EngineHost.exceptions);
        }
    

        [Fact]
        public void FlashSequencerPlaysOneClipChildAtATime()
        {
            var clips = new List<SwfClipController>();
            // Two 3-frame clips and one plain child with no clip sit under the sequencer.
            Make<ambient_FlashSequencer>(s =>
            {
                foreach (var name in new[] { "bird", "cat" })
                {
                    var child = new GameObject(name);
                    child.transform.SetParent(s.transform);
                    child.AddComponent<SwfClip>().frameCount = 3;
                    clips.Add(child.AddComponent<SwfClipController>());
                }
                new GameObject("shadow").transform.SetParent(s.transform);   // a plain sprite beside the clips
            });
            int framesPlayed = 0;
            for (int frame = 0; frame < 20; frame++)
            {
                EngineHost.RunFrame();
                // At most one clip plays and at most one clip object is active on any frame.
                Assert.True(clips.Count(c => c.isPlaying) <= 1 && clips.Count(c => c.gameObject.activeSelf) <= 1);
                framesPlayed += clips.Count(c => c.isPlaying);
            }
            // Playing on more than 10 of the 20 frames shows the clips follow one another rather
            // than idling.
            Assert.True(framesPlayed > 10);
            Assert.Empty(EngineHost.exceptions);
        }
    

        [Fact]
        public void GardenOnboardingKeepsItsOwnStepWaitsForCoinsThenFixesTheFrontage()
        {
            FixManager fixer = null; CombinedOnboardingManager tour = null; GardenStepRules rules = null;
            LoadScene("SummerGarden", () =>
            {
                var (table, frontage) = (FixButton("gdn_table_1"), FixButton("gdn_fgcenter_1"));
                fixer = Fixing(table, frontage);
                tour = Onboarding<GardenStepRules>(10, (r, m) =>
                    (r.gardenOnboardingManager, r.TableFixButton, r.GardenFrontageFixButton, r.FirstRunFlag) = (m, table, frontage, "GardenFirstRun"));
                rules = (GardenStepRules)tour.StepRuleClass;
            }, p => { p.ReadOnlyData["GardenOnboardingStepNumber"] = "4"; p.ReadOnlyData["CottageOnboardingStepNumber"] = "14"; p.VirtualCurrency["CC"] = 100; });
            EngineHost.RunFrame();
            // Unlike the exterior tour, the garden resumes at its saved step.
            Assert.Equal(4, Step(tour));
            Assert.StartsWith("This is starting", rules.GardenCurrencyDynamicStepText.text);
            tour.NextStep();
            // Without funds, the next step shows the not-enough-funds modal and the puzzle glow
            // instead of the fix.
            Assert.True(rules.NotEnoughFundsModal.activeSelf && rules.PuzzleGlow.gameObject.activeSelf);
            // Neither saved step moves while the player lacks coins.
            Assert.Equal((4, 14), (SaveData.gardenOnboardingStepNumber, SaveData.onboardingStepNumber));

            // Both the server and the device balance are raised, so the retry passes the funds
            // check.
            Server.VirtualCurrency["CC"] = SaveData.fentetiaCoins = 500;
            // Going back and forward retries the step, which now opens the fix dialog.
            tour.PrevStep(); tour.NextStep();
            Assert.True(fixer.fixDialog.gameObject.activeSelf);
            fixer.fixDialog.onBuyButtonClicked();
            // Buying the fix saves garden step 6.
            Assert.True(EngineHost.RunUntil(() => Server.ReadOnlyData["GardenOnboardingStepNumber"] == "6"));
            Assert.Equal(6, Step(tour));
            for (int i = 6; i < 10; i++) tour.NextStep();
            // Four more steps reach 10, the end of the garden tour.
            Assert.True(EngineHost.RunUntil(() => Server.ReadOnlyData["GardenOnboardingStepNumber"] == "10"));
            Assert.Contains("GardenFirstRun", Server.ReadOnlyData["CottageFirstRunFlags"]);
            // The cottage step stays at 14; the garden keeps its own counter.
            Assert.Equal("14", Server.ReadOnlyData["CottageOnboardingStepNumber"]);
            Assert.False(SaveData.gardentutorialActive || tour.OnboardingInProgress());
            Assert.Empty(EngineHost.exceptions);
        }
    }
}
