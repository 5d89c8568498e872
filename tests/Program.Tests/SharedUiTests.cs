/*
 * Tests shared UI pieces one at a time, each built through the EngineTest helpers and driven by
 * calling handlers, setting fake input or screen values and running engine frames. The pieces are
 * a confirm modal, radio buttons, tab navigation, platform layout and safe area, game stats, the
 * event bus and a modal popup. A component that needs a frame to react gets one before its visible
 * result is checked.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class SharedUiTests : EngineTest
    {
        [Fact]
        public void ConfirmModalRunsTheChosenActionAndHides()
        {
            var modal = Make<ConfirmModal>();
            string chosen = null;
            modal.SetupModal(() => chosen = "yes", () => chosen = "no");
            // Declining runs only the second callback and hides the modal, so showModal has to
            // bring it back before the confirm path is checked.
            modal.onDecline();
            Assert.Equal("no", chosen);
            Assert.False(modal.gameObject.activeSelf);
            modal.showModal();
            modal.onConfirm();
            Assert.Equal("yes", chosen);
        }

        [Fact]
        public void RadioButtonsCheckOneAndReportTheSelection()
        {
            var controller = Make<RadioButtonController>(c =>
            {
                c.checkedSprite = new Sprite(); c.uncheckedSprite = new Sprite();
                c.checkedTextColor = Color.green; c.uncheckedTextColor = Color.red;
                c.defaultSelectionIndex = 5;
            });
            // selectionAction is set before the first frame, so the start-up selection lands in
            // picked.
            controller.buttons = new[] { 0, 1, 2 }.Select(_ => Make<RadioButton>(b => b.radioController = controller)).ToArray();
            var picked = new List<int>();
            controller.selectionAction = picked.Add;
            EngineHost.RunFrame();
            // The default index of 5 lies past the three buttons, yet the reported start selection
            // is 2, the last valid index.
            Assert.Equal(new[] { 2 }, picked);
            controller.Select(0);
            // Selecting 0 gives it the checked sprite and puts the other buttons back to the
            // unchecked sprite and red text.
            Assert.Equal(controller.checkedSprite, controller.buttons[0].buttonBG.sprite);
            Assert.Equal(controller.uncheckedSprite, controller.buttons[2].buttonBG.sprite);
            Assert.Equal(Color.red, controller.buttons[2].buttonText.color);
        }

        [Fact]
        public void TabCyclesTheFieldsAndReturnPressesTheEnterButton()
        {
            var events = Make<EventSystem>();
            var fields = new List<GameObject> { new GameObject("email"), new GameObject("password") };
            int presses = 0;
            var menu = Make<MenuTabbingSelect>(m => { m.selectableUIObjects = fields; m.allowEnterButton = true; });
            menu.enterButton.onClick.AddListener(() => presses++);
            // Each pass holds Tab for one frame and then releases it. Three passes go email,
            // password, email, so focus wraps at the end of the list.
            foreach (var expected in new[] { "email", "password", "email" })
            {
                Input.SetKey(KeyCode.Tab, true);
                EngineHost.RunFrame();
                Input.SetKey(KeyCode.Tab, false);
                Assert.Equal(expected, events.currentSelectedGameObject.name);
            }
            // While the enter button is not interactable, a held Return presses nothing.
            menu.enterButton.interactable = false;
            Input.SetKey(KeyCode.Return, true);
            EngineHost.RunFrame();
            Assert.Equal(0, presses);
            menu.enterButton.interactable = true;
            // Return is set off and on again before the next frame, and with the button
            // interactable exactly one press is counted.
            Input.SetKey(KeyCode.Return, false); Input.SetKey(KeyCode.Return, true);
            EngineHost.RunFrame();
            Assert.Equal(1, presses);
        }

        [Fact]
        public void SmallHandheldGetsMobileLayoutAndSafeAreaAnchors()
        {
            SystemInfo.deviceType = DeviceType.Handheld;
            // 1080 by 2200 pixels at 440 dpi is about 2451 / 440 ≈ 5.6 inches on the diagonal. The
            // safe area starts 100 pixels up and is 2000 tall.
            Screen.SetResolution(1080, 2200, true);
            Screen.dpi = 440;
            Screen.safeArea = new Rect(0, 100, 1080, 2000);
            var target = new GameObject("panel");
            Make<AdjustScalePerPlatform>(a => a.goToAdjust = new List<GameObject> { target });
            var picker = Make<CanvasPickerPerPlatform>();
            var area = Make<SafeArea>(s => s.gameObject.AddComponent<RectTransform>());
            Assert.Equal(0.9f, target.transform.localScale.x);
            Assert.True(picker.MobileCanvas.gameObject.activeSelf && !picker.DesktopCanvas.gameObject.activeSelf);
            var rt = (RectTransform)area.transform;
            // The anchors are the safe area as fractions of the height: 100 / 2200 ≈ 0.0455 at the
            // bottom and (100 + 2000) / 2200 ≈ 0.9545 at the top.
            Assert.Equal(100f / 2200, rt.anchorMin.y, 4);
            Assert.Equal(2100f / 2200, rt.anchorMax.y, 4);

            Screen.dpi = 96; // a large screen, even on a handheld, keeps the desktop layout
            Make<AdjustScalePerPlatform>(a => a.goToAdjust = new List<GameObject> { target });
            // At 96 dpi the same pixels span about 25.5 inches, and a second scaler sets the panel
            // to 0.6 rather than 0.9.
            Assert.Equal(0.6f, target.transform.localScale.x);
        }

        [Fact]
        public void StatsCountGamesAndKeepWinsAtMostPlayed()
        {
            var stats = Make<StatsComponent>();
            // A win recorded before any play is not kept. "klondike.txt" and "klondike" count as
            // the same game.
            stats.IncrementGamesWon("klondike.txt");
            Assert.Equal(0, stats.GetGamesWon("klondike"));
            stats.IncrementGamesPlayed("klondike.txt");
            stats.IncrementGamesWon("klondike");
            stats.IncrementGamesWon("klondike");
            // Two wins after one play leave the won count at 1.
            Assert.Equal((1, 1), (stats.GetGamesPlayed("klondike"), stats.GetGamesWon("klondike.txt")));
            stats.ResetGame("klondike");
            Assert.Equal(0, stats.GetGamesPlayed("klondike"));
        }

        [Fact]
        public void EventManagerDeliversToListenersAndOnlyOneSurvives()
        {
            var first = Make<EventManager>();
            var copy = Make<EventManager>();
            EngineHost.RunFrame();
            // After one frame the second manager is destroyed, which Unity's bool conversion of
            // objects reports as false.
            Assert.False(copy);
            var got = new List<object>();
            EventManager.eventDelegate listener = got.Add;
            EventManager.instance.AddEventListener("ping", listener);
            // got.Add makes a second delegate, distinct from listener. Both receive the first
            // dispatch, and removing listener leaves this one, giving 7, 7, then 8.
            EventManager.instance.AddEventListener("ping", got.Add);
            EventManager.instance.DispatchEvent("ping", 7);
            EventManager.instance.RemoveEventListener("ping", listener);
            EventManager.instance.DispatchEvent("ping", 8);
            Assert.Equal(new object[] { 7, 7, 8 }, got);
        }
    

        [Fact]
        public void PopupLocksTheSceneUntilItsButtonIsPressed()
        {
            var (events, popups, _) = Persistent();
            var navigation = new List<bool>();
            events.AddEventListener("setSceneNavigation", e => navigation.Add(((SceneNavEnableEvent)e).enableSceneNavigation));
            bool cancelled = false;
            CommonModalPopups.DisplayInsufficientFundsModal(() => cancelled = true);
            Assert.True(popups.modalPopup.window.gameObject.activeSelf && popups.background.gameObject.activeSelf);
            // The expected x works out to -401.5.
            Assert.Equal((100f - 903f) / 2, popups.modalPopup.message.rectTransform.anchoredPosition.x); // kept centred
            popups.modalPopup.button.onClick.Invoke();
            Assert.True(cancelled);
            Assert.False(popups.modalPopup.window.gameObject.activeSelf || popups.background.gameObject.activeSelf);
            // Navigation is switched off when the popup opens and back on when its button closes
            // it.
            Assert.Equal(new[] { false, true }, navigation);
        }
    }
}
