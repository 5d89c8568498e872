using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.UI;
using Xunit;

namespace Program.Tests
{
    public class MusicSettingsTests : EngineTest
    {
        /// <summary>The music player as the persistent scene holds it: its mixer, its two labels and
        /// its panel (tabs, play button art) under it; the lists are loaded and track 0 plays.</summary>
        static MusicPlayer Music()
        {
            var player = Make<MusicPlayer>(m =>
            {
                m.audioMixer = new AudioMixer();
                m.audioMixer.SetFloat("MusicPlayerScriptedVolumeControl", 1f); // exposed in the mixer asset
                foreach (var (field, label) in new[] { ("cottageMusicAddressableLabel", "cottage_music"), ("cottageAmbientAddressableLabel", "cottage_ambient") })
                    typeof(MusicPlayer).GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(m, new AssetLabelReference { labelString = label });
                m.musicPlayerUI = Make<MusicPlayerUIElement>(ui =>
                {
                    ui.selectors = Kids(ui, 3); ui.tabs = Kids(ui, 3);
                    ui.playButton.gameObject.AddComponent<Image>();
                    (ui.defaultSprite, ui.selectedSprite, ui.playButtonSprite, ui.pauseButtonSprite) = (new Sprite(), new Sprite(), new Sprite(), new Sprite());
                }, m.transform).gameObject;
            });
            Assert.True(EngineHost.RunUntil(() => player.musicSource.isPlaying));
            return player;
        }

        static GameObject[] Kids(Component parent, int count) => Enumerable.Range(0, count).Select(i =>
        {
            var go = new GameObject("kid" + i);
            go.transform.SetParent(parent.transform);
            return go;
        }).ToArray();

        static string[] Titles(RectTransform list) =>
            list.Cast<Transform>().Select(t => t.GetComponent<MusicPlayerUITrackButton>().title.text).ToArray();

        [Fact]
        public void MusicPlaysItsLabelsAndTheUiDrivesIt()
        {
            Make<EventManager>();
            var player = Music();
            var ui = player.musicPlayerUI.GetComponent<MusicPlayerUIElement>();
            Assert.Equal("music/track01", player.musicSource.clip.name);
            Assert.False(ui.gameObject.activeSelf);
            Assert.Equal(new[] { "Morning by the Hearth", "Garden Gate Waltz", "Rainy Window" }, Titles(ui.musicTrackListContent));
            Assert.Equal(new[] { "Crackling Fire", "Summer Crickets" }, Titles(ui.ambientTrackListContent));

            Make<MusicPlayerButton>().onClick();
            Assert.True(ui.gameObject.activeSelf && player.overlay.activeSelf);
            ui.prevButton.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal("music/track03", player.musicSource.clip.name);
            Assert.Equal(ui.selectedSprite, ui.musicTrackListContent.GetChild(2).GetComponent<MusicPlayerUITrackButton>().background.sprite);
            player.musicSource.Stop(); // the track ends: the next one follows
            EngineHost.RunFrames(2);
            Assert.Equal("music/track01", player.musicSource.clip.name);
            ui.playButton.onClick.Invoke();
            Assert.True(player.isPaused && !player.musicSource.isPlaying);
            Assert.Equal(ui.playButtonSprite, ui.playButton.GetComponent<Image>().sprite);

            ui.ambientTrackListContent.GetChild(1).GetComponent<MusicPlayerUITrackButton>().button.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal(("ambient/track02", true), (player.musicSource.clip.name, player.musicSource.isPlaying));
            Assert.Equal((int)MusicType.AMBIENT, PlayerPrefs.GetInt("BackgroundAudioType"));
            ui.loopToggle.isOn = true;
            ui.nextButton.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal(("ambient/track02", 1), (player.musicSource.clip.name, PlayerPrefs.GetInt("musicLoop")));
            ui.loopToggle.isOn = false; ui.shuffleToggle.isOn = true;
            ui.nextButton.onClick.Invoke();
            EngineHost.RunFrame();
            Assert.Equal("ambient/track01", player.musicSource.clip.name);
            Assert.Empty(EngineHost.exceptions);
        }

        [Fact]
        public void MusicVolumeGoesToMixerAndPrefsAndFades()
        {
            Make<EventManager>();
            PlayerPrefs.SetFloat("MusicPlayerVolume", -80f);
            var player = Music();
            var ui = player.musicPlayerUI.GetComponent<MusicPlayerUIElement>();
            Assert.Equal(0.0001f, ui.musicSlider.value, 5);
            Assert.Equal(1f, ui.sfxSlider.value);
            ui.musicSlider.value = 0.5f;
            player.audioMixer.GetFloat("MusicPlayerVolume", out float db);
            Assert.Equal(-6.02f, db, 2);
            Assert.Equal(-6.02f, PlayerPrefs.GetFloat("MusicPlayerVolume"), 2);

            MusicPlayer.FadeOutMusicPlayerVolume(0.5f);
            EngineHost.RunFrames(10);
            player.audioMixer.GetFloat("MusicPlayerScriptedVolumeControl", out float mid);
            Assert.InRange(mid, 0.1f, 0.9f);
            EngineHost.RunFrames(30);
            player.audioMixer.GetFloat("MusicPlayerScriptedVolumeControl", out float end);
            Assert.Equal(0f, end);
        }
    }
}
