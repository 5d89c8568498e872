using System;
using System.Collections.Generic;
using System.Linq;
using FTRuntime;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class FixOnboardingTests : EngineTest
    {
        const string Me = "fixer";
        ScrollingSceneCamera cam;

        PlayFabPlayer Server => PlayFabServer.Player(Me);

        /// <summary>Logs in, lets the test set the player's stored state, then loads the scene through the
        /// loader with the catalog, read-only data and inventory steps, as the cottage's loads do.</summary>
        void LoadScene(string scene, Action build, Action<PlayFabPlayer> state = null)
        {
            SaveData.ClearSaveData();
            SaveData.gardentutorialActive = true;
            Persistent();
            PlayFabClientAPI.LoginWithCustomID(new LoginWithCustomIDRequest { CustomId = Me, CreateAccount = true }, null, null);
            EngineHost.RunFrame();
            state?.Invoke(Server);
            SceneManager.SetBuildScenes(scene);
            SceneManager.sceneBuilders[scene] = () =>
            {
                cam = Make<ScrollingSceneCamera>(c =>
                {
                    c.gameObject.AddComponent<Camera>();
                    c.worldBoundsX = c.worldMaximumBoundsX = new Vector2(-20, 20);
                    c.worldBoundsY = c.worldMaximumBoundsY = new Vector2(10, -10);
                });
                build();
            };
            bool done = false;
            EventManager.instance.AddEventListener("onLoadingComplete", _ => done = true);
            var settings = new LoaderSettings { loaderPreset = LoaderPreset.COTTAGE, nextScenes = new[] { scene } };
            settings.loaderFunctionsSync.AddRange(new LoaderStep[] { LoaderManager.getItemCatalog, LoaderManager.getUserReadOnlyData, LoaderManager.getUserInventory });
            LoaderManager.instance.Load(settings);
            Assert.True(EngineHost.RunUntil(() => done));
        }

        /// <summary>A fix button as the scene holds it: its settings, and a cleanup helper with one SWF clip,
        /// one stand-in sprite to fade and the clean object it reveals.</summary>
        FixDialogButton FixButton(string itemId)
        {
            var go = new GameObject(itemId);
            go.SetActive(false);
            var b = go.AddComponent<FixDialogButton>();
            b.fixedDecorationId = itemId;
            b.scrollingCamera = cam;
            b.decorationFixSettings = go.AddComponent<FixSettings>();
            b.decorationFixSettings.thumbnail = fixDialogThumbnailOptions.Clean;
            b.decorationFixSettings.arrowDirection = Direction.Down;
            b.decorationFixSettings.fixDialogText = "Mend the " + itemId;
            b.decorationFixSettings.cameraPosition = new Vector3(3, 1, 0);
            var helper = new GameObject("cleanup " + itemId).AddComponent<CleanupHelper>();
            var clip = new GameObject("clip");
            clip.AddComponent<SwfClip>().frameCount = 5;
            clip.AddComponent<SwfClipController>();
            helper.playWhenFixing = new List<GameObject> { clip };
            helper.hideWhileFixing = new List<GameObject> { new GameObject("broken") };
            helper.hideUntilClean = new List<GameObject> { new GameObject("clean " + itemId) };
            helper.fadeWhenFixing = new List<SpriteRenderer> { new GameObject("standin").AddComponent<SpriteRenderer>() };
            helper.cleanupMusic = new AssetReference("fix_sound");
            b.cleanupHelper = helper;
            return b;
        }

        FixManager Fixing(params FixDialogButton[] buttons) => Make<FixManager>(f =>
        {
            f.fixButtons = buttons.ToList();
            f.fixDialog.thumbnailOptions = new List<Sprite> { new Sprite(), new Sprite() };
            f.fixDialog.arrowOptions = new List<GameObject> { new GameObject("up"), new GameObject("down") };
        });

        Button FixModeButton() => Make<FixModeButton>(b =>
        {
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
            Assert.False(door.gameObject.activeSelf);
            mode.onClick.Invoke();
            Assert.True(door.gameObject.activeSelf && roof.gameObject.activeSelf);

            door.onClick();
            var dialog = fixer.fixDialog;
            Assert.True(dialog.gameObject.activeSelf);
            Assert.Equal(("50", "Mend the ext_door_1"), (dialog.price.text, dialog.description.text));
            Assert.Same(dialog.thumbnailOptions[1], dialog.thumbnail.sprite);
            Assert.True(dialog.arrowOptions[1].activeSelf && !dialog.arrowOptions[0].activeSelf);
            Assert.True(EngineHost.RunUntil(() => cam.transform.position.x == 3));

            dialog.onBuyButtonClicked();
            var helper = door.cleanupHelper;
            Assert.True(EngineHost.RunUntil(() => helper.isClean));
            Assert.True(EngineHost.RunUntil(() => helper.fadeWhenFixing[0].color.a == 0f));
            Assert.True(helper.hideUntilClean[0].activeSelf && !helper.gameObject.activeSelf);
            Assert.Equal(450, Server.VirtualCurrency["CC"]);
            Assert.Contains("ext_door_1", SaveData.ownedDecorations["ext_door"]);
            Assert.Equal("ext_door_1", JSONUtils.FromJSON(Server.ReadOnlyData["EquippedDecorations"])["ext_door"]);
            Assert.True(roof.gameObject.activeSelf && !door.gameObject.activeSelf);
            Assert.Empty(EngineHost.exceptions);

            Server.VirtualCurrency["CC"] = 100;
            roof.onClick();
            dialog.onBuyButtonClicked();
            EngineHost.RunFrames(2);
            var modal = GlobalPopUpWindows.instance.modalPopup;
            Assert.True(modal.window.gameObject.activeSelf && modal.message.text.Contains("budget"));
            Assert.False(SaveData.ownedDecorations.ContainsKey("ext_roof"));
        }
    }
}
