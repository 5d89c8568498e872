/*
 * Drives the audio and settings components through the test engine host and checks what they leave
 * in the mixer, PlayerPrefs, SaveData, the active scene and the fake PlayFab server. The Music
 * helper builds a music player with its mixer, addressable labels and UI, then runs frames until
 * track 0 plays, and several tests start from it. Tests that rely on events create the
 * EventManager first, and the debug tests register build scenes and a scene builder before signing
 * in. Dispose clears save data and puts the catalog version back after each test, because the
 * debug tools change both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PlayFab;
using PlayFab.ClientModels;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MusicSettingsTests : EngineTest
    {
        public override void Dispose()
        {
            // Resets static state that tests share: save data is cleared and catalogVersion
            // returns to 2.0.0, the value the debug test expects to read before it edits the
            // catalog.
            SaveData.ClearSaveData();
            CottageData.catalogVersion = "2.0.0";
            base.Dispose();
        }

        /// <summary>The music player as the persistent scene holds it: its mixer, its two labels and
        /// its panel (tabs, play button art) under it; the lists are loaded (whileLoading runs before they
        /// are) and track 0 plays.</summary>
        static MusicPlayer Music(Action whileLoading = null)
        {
            // Everything the player needs once it starts loading is assigned inside the Make
            // callback, rather than after Make returns.
            var player = Make<MusicPlayer>(m =>
            {
                m.audioMixer = new AudioMixer();
                // Starting the scripted control at 1 gives the fade test a full level to fade
                // from; that test expects it to end at 0.
                m.audioMixer.SetFloat("MusicPlayerScriptedVolumeControl", 1f); // exposed in the mixer asset
                // Each tuple pairs a private serialized field with the addressable label whose
                // assets fill the music and ambient lists; Set writes the private field by name.
                foreach (var (field, label) in new[] { ("cottageMusicAddressableLabel", "cottage_music"), ("cottageAmbientAddressableLabel", "cottage_ambient") })
                    Set(m, field, new AssetLabelReference { labelString = label });
                m.musicPlayerUI = Make<MusicPlayerUIElement>(ui =>
                {
                    // Three selectors and three tabs are created as children of the UI object.
                    ui.selectors = Kids(ui, 3); ui.tabs = Kids(ui, 3);
                    // The play button needs an Image so its sprite can switch between play and
                    // pause art.
                    ui.playButton.gameObject.AddComponent<Image>();
                    (ui.defaultSprite, ui.selectedSprite, ui.playButtonSprite, ui.pauseButtonSprite) = (new Sprite(), new Sprite(), new Sprite(), new Sprite());
                }, m.transform).gameObject;
            });
            // Runs after construction but before any frame is pumped, so the call sees the player
            // before its track lists exist.
            whileLoading?.Invoke();
            // The assertion fails if RunUntil reports that the source never started playing.
            Assert.True(EngineHost.RunUntil(() => player.musicSource.isPlaying));
            return player;
        }

        /// <summary>
        /// Makes count empty GameObjects named kid0, kid1 and so on, parented in order under the
        /// given component's transform.
        /// </summary>
        static GameObject[] Kids(Component parent, int count) => Enumerable.Range(0, count).Select(i =>
        {
            var go = new GameObject("kid" + i);
            go.transform.SetParent(parent.transform);
            return go;
        }).ToArray();

        /// <summary>
        /// Reads each track button's title in child order, so the array matches the order of the
        /// list on screen.
        /// </summary>
        static string[] Titles(RectTransform list) =>
            list.Cast<Transform>().Select(t => t.GetComponent<MusicPlayerUITrackButton>().title.text).ToArray();

        [Fact]
        public void MusicPlaysItsLabelsAndTheUiDrivesIt()
        {
            Make<EventManager>();
            var player = Music();
            var ui = player.musicPlayerUI.GetComponent<MusicPlayerUIElement>();
            // Track 0 of the music label is music/track01.
            Assert.Equal("music/track01", player.musicSource.clip.name);
            // The panel starts hidden until the music button opens it.
            Assert.False(ui.gameObject.activeSelf);
            Assert.Equal(new[] { "Morning by the Hearth", "Garden Gate Waltz", "Rainy Window" }, Titles(ui.musicTrackListContent));
            Assert.Equal(new[] { "Crackling Fire", "Summer Crickets" }, Titles(ui.ambientTrackListContent));

            // Opening the panel also shows the player's overlay.
            Make<MusicPlayerButton>().onClick();
            Assert.True(ui.gameObject.activeSelf && player.overlay.activeSelf);
            // From track index 0, previous wraps to the last of the three music tracks, track03,
            // and that button takes the selected sprite.
            ui.prevButton.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal("music/track03", player.musicSource.clip.name);
            Assert.Equal(ui.selectedSprite, ui.musicTrackListContent.GetChild(2).GetComponent<MusicPlayerUITrackButton>().background.sprite);
            // Next from the last track wraps back to track01.
            ui.nextButton.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal("music/track01", player.musicSource.clip.name);
            player.musicSource.Stop(); // the track ends: the next one follows
            // Frames must run after the stop before the next track is picked; Stop alone changes
            // nothing.
            EngineHost.RunFrames(2);
            Assert.Equal("music/track02", player.musicSource.clip.name);
            // Pressing play while a track plays pauses it, and the button then shows the play art
            // for the next press.
            ui.playButton.onClick.Invoke();
            Assert.True(player.isPaused && !player.musicSource.isPlaying);
            Assert.Equal(ui.playButtonSprite, ui.playButton.GetComponent<Image>().sprite);

            // Choosing an ambient button switches the source to the ambient list, starts that clip
            // and saves the audio type in PlayerPrefs.
            ui.ambientTrackListContent.GetChild(1).GetComponent<MusicPlayerUITrackButton>().button.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal(("ambient/track02", true), (player.musicSource.clip.name, player.musicSource.isPlaying));
            Assert.Equal((int)MusicType.AMBIENT, PlayerPrefs.GetInt("BackgroundAudioType"));
            // With loop on, next replays the same ambient track and the loop choice is saved as 1.
            ui.loopToggle.isOn = true;
            ui.nextButton.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal(("ambient/track02", 1), (player.musicSource.clip.name, PlayerPrefs.GetInt("musicLoop")));
            // With loop off and shuffle on, next moves off track02; with two ambient tracks the
            // expected pick is track01.
            ui.loopToggle.isOn = false; ui.shuffleToggle.isOn = true;
            ui.nextButton.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal("ambient/track01", player.musicSource.clip.name);
            player.BackgroundAudioType = MusicType.NONE;                    // no track to load: the one playing goes on
            ui.nextButton.onClick.Invoke();
            // Three frames give any pending load time to finish; the source must keep its clip and
            // keep playing, and no exception may be logged.
            EngineHost.RunFrames(3);
            Assert.Equal(("ambient/track01", true), (player.musicSource.clip?.name, player.musicSource.isPlaying));
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void MusicVolumeGoesToMixerAndPrefsAndFades()
        {
            Make<EventManager>();
            // A saved level of -80 dB is shown on the slider as 10^(-80/20) = 0.0001.
            PlayerPrefs.SetFloat("MusicPlayerVolume", -80f);
            var player = Music(() => MusicPlayer.FadeInMusicPlayerVolume(0.5f));   // a fade at start leaves the tracks to load
            var ui = player.musicPlayerUI.GetComponent<MusicPlayerUIElement>();
            Assert.Equal(0.0001f, ui.musicSlider.value, 5);
            // No SFX level is saved, so that slider starts at full, 1.
            Assert.Equal(1f, ui.sfxSlider.value);
            // The slider writes decibels: 20·log10(0.5) ≈ -6.02, both to the mixer's
            // MusicPlayerVolume and to PlayerPrefs.
            ui.musicSlider.value = 0.5f;
            player.audioMixer.GetFloat("MusicPlayerVolume", out float db);
            Assert.Equal(-6.02f, db, 2);
            Assert.Equal(-6.02f, PlayerPrefs.GetFloat("MusicPlayerVolume"), 2);

            // The fade runs on the scripted control parameter, apart from the user's volume: after
            // 10 frames it is partway, after 40 it is at 0.
            MusicPlayer.FadeOutMusicPlayerVolume(0.5f);
            EngineHost.RunFrames(10);
            player.audioMixer.GetFloat("MusicPlayerScriptedVolumeControl", out float mid);
            Assert.InRange(mid, 0.1f, 0.9f);
            EngineHost.RunFrames(30);
            player.audioMixer.GetFloat("MusicPlayerScriptedVolumeControl", out float end);
            Assert.Equal(0f, end);
        }

        [Fact]
        public void SoundEffectsPlayByEnumAndSfxButtonSwitchesTheMixer()
        {
            // The effects component plays clips by the SoundEffect enum; here Loss resolves to the
            // only clip in the array.
            var loss = new AudioClip();
            var effects = Make<SoundEffectsComponent>(s =>
            {
                s.gameObject.name = "SoundEffects";
                Set(s, "clips", new[] { loss });
            });
            // source is a private field read by name; its oneShots list records the clips passed
            // to PlayOneShot.
            var source = Get<AudioSource>(effects, "source");
            // One frame lets the component start before the static PlayEffect call.
            EngineHost.RunFrame();
            SoundEffectsComponent.PlayEffect(SoundEffect.Loss);
            Assert.Equal(new[] { loss }, source.oneShots);

            // PlaySfx plays on creation with a random pitch that must lie in the configured 0.8 to
            // 1.2 range.
            var sfx = Make<PlaySfx>(p => (p.minPitch, p.maxPitch) = (0.8f, 1.2f));
            Assert.True(sfx.source.isPlaying);
            Assert.InRange(sfx.source.pitch, 0.8f, 1.2f);

            // Gives each button state its own snapshot and sprite so the assertions can tell the
            // two states apart.
            SfxButton.State State() => new SfxButton.State { snapshot = new AudioMixerSnapshot(), sprite = new Sprite() };
            var button = Make<SfxButton>(b => (b.sfxOn, b.sfxOff) = (State(), State()));
            EngineHost.RunFrame();
            // After one frame with no saved preference, the on state applies: its snapshot is
            // active and its sprite shows.
            Assert.Equal((button.sfxOn.snapshot, button.sfxOn.sprite), (AudioMixerSnapshot.active, button.icon.sprite));
            // One toggle switches to the off state and saves Sfx as 0; the default of 1 in GetInt
            // shows the key was really written.
            button.ChangeState();
            Assert.Equal((button.sfxOff.snapshot, button.sfxOff.sprite, 0), (AudioMixerSnapshot.active, button.icon.sprite, PlayerPrefs.GetInt("Sfx", 1)));
        }

        [Fact]
        public void SettingsShowTheAccountAndLogoutClearsAllButTheWindowSize()
        {
            Make<EventManager>();
            // Logout ends in LoginScene, so it must be among the build scenes.
            SceneManager.SetBuildScenes("Portal", "LoginScene");
            (SaveData.playerDisplayName, SaveData.playFabID, SaveData.createdDate) = ("Rosa", "A1B2C3", new DateTime(2023, 4, 5));
            var prefabs = new GameObject("prefabs");
            // Keeping the holder inactive stops the prefab from starting by itself; the manager's
            // copy is found with GetComponentInChildren(true) because it starts hidden.
            prefabs.SetActive(false);
            // Two selectors, two tabs and one logout button whose interactable state is checked
            // after logout.
            var prefab = Make<SettingsMenu>(m => (m.selectors, m.tabs, m.logoutButtons) = (Kids(m, 2), Kids(m, 2), new[] { Kids(m, 1)[0].AddComponent<Button>() }), prefabs.transform);
            var settings = Make<SettingsManager>(s => s.desktopSettingsMenu = prefab.gameObject);
            var menu = settings.GetComponentInChildren<SettingsMenu>(true);
            // A playing music player is built so logout can be shown to stop it.
            var music = Music();

            // Escape opens the menu with its overlay; with the account fields set, the account
            // navigation shows too.
            Input.SetKey(KeyCode.Escape, true);
            EngineHost.RunFrame();
            Assert.True(menu.gameObject.activeSelf && settings.overlay.activeSelf && menu.accountNavButton.activeSelf);
            // The created date is shown in the current culture's short date format.
            Assert.Equal(("Rosa", "A1B2C3", new DateTime(2023, 4, 5).ToShortDateString()), (menu.playerName.text, menu.playfabID.text, menu.cottageDate.text));
            menu.onCopyPlayfabIDClicked();
            Assert.Equal("A1B2C3", GUIUtility.systemCopyBuffer);
            menu.onHelpClicked(); menu.onJLLinkClicked(); menu.onSendAsGiftClicked(); menu.onTermsClicked(); menu.onPrivacyPolicyClicked();
            // The five link handlers each open a distinct https address.
            Assert.Equal(5, Application.openedURLs.Distinct().Count(u => u.StartsWith("https://")));
            // The settings button toggles, so with the menu open a click closes it and its
            // overlay.
            Make<SettingsButton>().onClick();
            Assert.False(menu.gameObject.activeSelf || settings.overlay.activeSelf);

            // Window size, CustomID and a saved game state are stored to check what logout keeps
            // and what it clears.
            PlayerPrefs.SetInt("Windowed_size_width", 1280); PlayerPrefs.SetInt("Windowed_size_height", 720); PlayerPrefs.SetString("CustomID", "rosa");
            UserProgress.Current.SetGameState("1010", new GameState { Score = 26 });
            // logout only opens the confirmation modal; nothing is cleared until onConfirm.
            menu.logout();
            Assert.True(settings.logoutModal.gameObject.activeSelf && PlayerPrefs.HasKey("CustomID"));
            // Confirming removes CustomID, the player id and saved game states, stops the music
            // and disables account controls, keeps the window size, and loads LoginScene within a
            // frame.
            settings.logoutModal.onConfirm();
            EngineHost.RunFrame();
            Assert.Equal("LoginScene", SceneManager.GetActiveScene().name);
            Assert.Equal((false, 1280, 720, ""), (PlayerPrefs.HasKey("CustomID"), PlayerPrefs.GetInt("Windowed_size_width"), PlayerPrefs.GetInt("Windowed_size_height"), SaveData.playFabID));
            Assert.False(menu.accountNavButton.activeSelf || menu.logoutButtons[0].interactable || music.musicSource.isPlaying);
            Assert.Null(UserProgress.Current.GetGameState<GameState>("1010"));
        }

        [Fact]
        public void ResolutionDropdownsSetTheScreenAndSaveTheWindowSize()
        {
            // The fullscreen dropdown needs its two options before start-up so the component can
            // select index 1, windowed.
            var settings = Make<ResolutionSettings>(r => r.fullscreenDropdown.AddOptions(new List<string> { "Fullscreen", "Windowed" }));
            // The resolution options follow the engine's screen modes, largest first.
            Assert.Equal(new[] { "1920x1080", "1600x900", "1280x720", "1024x768" }, settings.dropdown.options.Select(o => o.text));
            // At start the largest size is selected and the mode is windowed, which the mode text
            // states.
            Assert.Equal((0, 1), (settings.dropdown.value, settings.fullscreenDropdown.value));
            Assert.Contains("windowed mode", settings.screenModeText.text);

            // Picking index 2, 1280x720, applies it windowed and saves it as the window size.
            settings.dropdown.value = 2;
            Assert.Equal((1280, 720, false), (Screen.width, Screen.height, Screen.fullScreen));
            Assert.Equal((1280, 720), (PlayerPrefs.GetInt("Windowed_size_width"), PlayerPrefs.GetInt("Windowed_size_height")));
            // Fullscreen jumps to the largest mode, 1920x1080, selects index 0 and leaves the
            // saved window size at 1280x720.
            settings.fullscreenDropdown.value = 0;
            Assert.Equal((1920, 1080, true, 0), (Screen.width, Screen.height, Screen.fullScreen, settings.dropdown.value));
            Assert.Equal(1280, PlayerPrefs.GetInt("Windowed_size_width"));
            // Going back to windowed restores the saved 1280x720 and reselects index 2.
            settings.fullscreenDropdown.value = 1;
            Assert.Equal((1280, 720, false, 2), (Screen.width, Screen.height, Screen.fullScreen, settings.dropdown.value));

            // Screen.resolutions is swapped and restored in finally, so later tests see the full
            // list even if an assertion fails.
            var modes = Screen.resolutions;
            Screen.resolutions = new[] { new Resolution { width = 1920, height = 1080, refreshRate = 60 } }; // a monitor with one mode
            try
            {
                Screen.SetResolution(1920, 1080, true);
                var single = Make<ResolutionSettings>(r => r.fullscreenDropdown.AddOptions(new List<string> { "Fullscreen", "Windowed" }));
                // Although 1280x720 was saved above, on a one-mode monitor windowed mode keeps
                // 1920x1080.
                single.fullscreenDropdown.value = 1;
                Assert.Equal((1920, 1080, false), (Screen.width, Screen.height, Screen.fullScreen));
            }
            finally { Screen.resolutions = modes; }
        }

        /// <summary>A signed-in player and the debug scene's manager (its modal holds the question text).</summary>
        static PlayFabPlayer DebugSetup(System.Action<DebugManager> opened)
        {
            // HomeExterior is where the debug scene's back button leads; LoginScene is where its
            // reset tools end.
            SceneManager.SetBuildScenes("LoginScene", "DebugScene", "HomeExterior");
            // The builder runs each time DebugScene loads, so every visit makes a fresh
            // DebugManager and the caller's captured reference follows the latest one.
            SceneManager.sceneBuilders["DebugScene"] = () => opened(Make<DebugManager>(d => d.confirmModal.AddComponent<Text>()));
            var player = LoggedIn("tester");
            // One frame lets sign-in finish before the test goes on.
            EngineHost.RunFrame();
            return player;
        }

        [Fact]
        public void DebugChordOpensTheDebugSceneWhoseToolsReachPlayFabAndGoBack()
        {
            Persistent();
            DebugManager debug = null;
            var player = DebugSetup(d => debug = d);
            // The debug button starts hidden; the trigger shows it when the key chord is held.
            var trigger = Make<DebugButtonTrigger>(t => { t.DebugButton.AddComponent<DebugButton>(); t.DebugButton.SetActive(false); });
            foreach (var key in new[] { KeyCode.LeftAlt, KeyCode.LeftShift, KeyCode.D }) Input.SetKey(key, true);
            EngineHost.RunFrame();
            Assert.True(trigger.DebugButton.activeSelf);
            // Pressing it loads DebugScene within two frames; the catalog field shows the current
            // version.
            trigger.DebugButton.GetComponent<DebugButton>().DebugButtonPressed();
            EngineHost.RunFrames(2);
            Assert.Equal(("DebugScene", "2.0.0"), (SceneManager.GetActiveScene().name, debug.catalogVersionInput.text));

            // These calls reach the fake server: 99999 CC on top of the starting 500, one
            // gameComplete event, and version 1.0.0 whose catalog has no items.
            debug.grantVirtualCurrency();
            debug.customEventTest();
            debug.catalogVersionInput.text = "1.0.0";
            debug.updateCatalog();
            EngineHost.RunFrame();
            Assert.Equal((500 + 99999, "gameComplete", 0), (player.VirtualCurrency["CC"], player.Events.Single().EventName, CottageData.itemCatalog.Count));
            // Switching back to 2.0.0 reloads a non-empty catalog.
            debug.catalogVersionInput.text = "2.0.0";
            debug.updateCatalog();
            EngineHost.RunFrame();
            Assert.NotEmpty(CottageData.itemCatalog);

            // back returns to HomeExterior, after which SaveData's coin count catches up with the
            // granted balance.
            debug.back();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "HomeExterior"));
            Assert.True(EngineHost.RunUntil(() => SaveData.fentetiaCoins == 500 + 99999));
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void DebugConfirmedToolsDeletePrefsOrResetTheAccountThenGoToLogin()
        {
            Persistent();
            DebugManager debug = null;
            var player = DebugSetup(d => debug = d);
            // CC is set to 7 so the reset's return to 500 can be seen.
            player.VirtualCurrency["CC"] = 7;
            PlayerPrefs.SetString("CustomID", "tester");
            Make<DebugButton>().DebugButtonPressed();
            EngineHost.RunFrames(2);
            // Each destructive tool first opens the confirm modal; No closes it and leaves the
            // prefs alone.
            debug.deletePlayerPrefs();
            Assert.True(debug.confirmModal.activeSelf);
            debug.onConfirmDialogNo();
            Assert.True(PlayerPrefs.HasKey("CustomID") && !debug.confirmModal.activeSelf);
            // Confirming the reset restores 500 CC and moves to LoginScene.
            debug.resetPlayfabAccount();
            debug.onConfirmDialogYes();
            Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "LoginScene"));
            Assert.Equal(500, player.VirtualCurrency["CC"]);

            // The debug scene opens again from LoginScene, and the builder hands over the new
            // manager.
            Make<DebugButton>().DebugButtonPressed();
            EngineHost.RunFrames(2);
            debug.deletePlayerPrefs();
            // Confirming deletion removes CustomID and leaves the player on LoginScene.
            debug.onConfirmDialogYes();
            EngineHost.RunFrame();
            Assert.Equal((false, "LoginScene"), (PlayerPrefs.HasKey("CustomID"), SceneManager.GetActiveScene().name));
        }
    }
}
