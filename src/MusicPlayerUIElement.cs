/*
 * Drives the music player panel: its buttons, toggles and sliders forward to a MusicPlayer, and
 * two lists get one button per music or ambient track. Start connects to the MusicPlayer found in
 * the scene, opens the tab matching its saved track type and then hides the panel. Connecting
 * reads a Resources text file that maps track keys to display titles, wires every control, and
 * copies the player's current settings into the controls. It also subscribes to the player's load
 * and track-change events, which rebuild the lists and highlight the playing track.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using TMPro;
using System;

public class MusicPlayerUIElement : MonoBehaviour
{
    MusicPlayer musicPlayer;

    public Button playButton;
    public Button prevButton;
    public Button nextButton;
    public Slider musicSlider;
    public Image musicIconImage;
    public Slider sfxSlider;
    public Image sfxIconImage;
    public Toggle loopToggle;
    public Toggle shuffleToggle;
    public RectTransform musicTrackListContent;
    public RectTransform ambientTrackListContent;
    public GameObject[] selectors;
    public GameObject[] tabs;
    public GameObject musicControls;
    public MusicPlayerUITrackButton trackButtonPrefab;
    public Sprite defaultSprite;
    public Sprite selectedSprite;
    public Sprite playButtonSprite;
    public Sprite pauseButtonSprite;
    public Sprite volumeOffSprite;
    public Sprite volumeHalfSprite;
    public Sprite volumeFullSprite;

    Image playButtonImage;

    /// <summary>
    /// Maps a track's Addressables key to the title shown on its button; LoadMusicTrackNames fills
    /// it.
    /// </summary>
    Dictionary<string, string> musicTrackNames;

    private void Start()
    {
        MusicPlayer musicPlayer = FindObjectOfType<MusicPlayer>();
        if (musicPlayer != null)
        {
            ConnectToMusicPlayer(musicPlayer);
        }

        // select the tab that was previously selected when the UI is created
        if (this.musicPlayer.BackgroundAudioType == MusicType.MUSIC)
        {
            SelectTab(0);
        }
        else
        {
            SelectTab(1);
        }


        gameObject.SetActive(false);
    }

    /// <summary>
    /// The MusicPlayer survives scene loads, so its events are unsubscribed here to stop it calling
    /// into this destroyed panel.
    /// </summary>
    private void OnDestroy()
    {
        if (musicPlayer != null)
        {
            musicPlayer.OnMusicLoaded -= UpdateTrackListButtons;
            musicPlayer.OnMusicTrackChanged -= HighLightTrackButton;
        }
    }

    public void ConnectToMusicPlayer(MusicPlayer musicPlayer)
    {
        this.musicPlayer = musicPlayer;
        LoadMusicTrackNames();

        playButton.onClick.AddListener(TogglePlay);
        prevButton.onClick.AddListener(musicPlayer.Previous);
        nextButton.onClick.AddListener(musicPlayer.Next);

        loopToggle.onValueChanged.AddListener(OnLoopToggle);
        shuffleToggle.onValueChanged.AddListener(OnShuffleToggle);

        musicSlider.onValueChanged.AddListener(onMusicVolumeChange);
        sfxSlider.onValueChanged.AddListener(onSFXVolumeChange);

        // These values are set after the listeners are added, so a changed value fires
        // onMusicVolumeChange and onSFXVolumeChange, which write the same level back through the
        // player.
        musicSlider.value = musicPlayer.GetMusicVolumeNormalized();
        sfxSlider.value = musicPlayer.GetSFXVolumeNormalized();
        updateMusicSliderIcon();
        updateSFXSliderIcon();

        loopToggle.isOn = musicPlayer.loop;
        shuffleToggle.isOn = musicPlayer.shuffle;

        musicPlayer.OnMusicLoaded += UpdateTrackListButtons;
        musicPlayer.OnMusicTrackChanged += HighLightTrackButton;

        playButtonImage = playButton.GetComponent<Image>();
    }

    public void UpdateTrackListButtons()
    {
        UpdateMusicTrackListButtons();
        UpdateAmbientTrackListButtons();
        HighLightTrackButton();
    }

    public void UpdateMusicTrackListButtons()
    {
        HelperMethods.DestroyAllChildren(musicTrackListContent);

        int trackIndex = 0;
        foreach (string trackName in musicPlayer.musicClipNames)
        {
            // Copies the loop counter so each button's closure keeps its own index rather than the
            // final count.
            int newTrackIndex = trackIndex;
            MusicPlayerUITrackButton musicTrack = Instantiate(trackButtonPrefab, musicTrackListContent);
            // Every key supplied by the player must appear in the names file, or the dictionary
            // lookup throws KeyNotFoundException.
            musicTrack.title.text = musicTrackNames[trackName];
            musicTrack.button.onClick.AddListener(() =>
                {
                    // The type is set before loading so LoadAndPlay reads the music list that this
                    // index was built from.
                    musicPlayer.BackgroundAudioType = MusicType.MUSIC;
                    musicPlayer.LoadAndPlay(newTrackIndex);
                }
            );
            
            trackIndex++;
        }
    }

    public void UpdateAmbientTrackListButtons()
    {
        HelperMethods.DestroyAllChildren(ambientTrackListContent);

        int trackIndex = 0;
        foreach (string trackName in musicPlayer.ambientClipNames)
        {
            int newTrackIndex = trackIndex;
            MusicPlayerUITrackButton musicTrack = Instantiate(trackButtonPrefab, ambientTrackListContent);
            musicTrack.title.text = musicTrackNames[trackName];
            musicTrack.button.onClick.AddListener(() =>
                {
                    musicPlayer.BackgroundAudioType = MusicType.AMBIENT;
                    musicPlayer.LoadAndPlay(newTrackIndex);
                }
            );

            trackIndex++;
        }
    }

    public void HighLightTrackButton()
    {
        string trackName;
        if (musicPlayer.BackgroundAudioType == MusicType.MUSIC)
        {
            // Uses the player's current type and index, which LoadAndPlay set before the clip
            // finished loading.
            trackName = musicPlayer.musicClipNames[musicPlayer.musicTrack];
        }
        else
        {
            trackName = musicPlayer.ambientClipNames[musicPlayer.musicTrack];
        }

        // Buttons are matched by display title, so every button in either list showing this title
        // gets the selected sprite and all others get the default.
        trackName = musicTrackNames[trackName];
        
        // switch sprite of highlighted track to selected sprite
        foreach (Transform child in musicTrackListContent)
        {
            MusicPlayerUITrackButton musicTrack = child.GetComponent<MusicPlayerUITrackButton>();
            if (musicTrack != null)
            {
                if (musicTrack.title.text == trackName)
                {
                    musicTrack.background.sprite = selectedSprite;
                }
                else
                {
                    musicTrack.background.sprite = defaultSprite;
                }
            }
        }

        // switch sprite of highlighted track to selected sprite
        foreach (Transform child in ambientTrackListContent)
        {
            MusicPlayerUITrackButton musicTrack = child.GetComponent<MusicPlayerUITrackButton>();
            if (musicTrack != null)
            {
                if (musicTrack.title.text == trackName)
                {
                    musicTrack.background.sprite = selectedSprite;
                }
                else
                {
                    musicTrack.background.sprite = defaultSprite;
                }
            }
        }
    }


    public void TogglePlay()
    {
        musicPlayer.TogglePlay();
        // The icon is refreshed right after toggling, because MusicPlayer.Pause does not update
        // it.
        TogglePlayButtonImage();
    }

    public void TogglePlayButtonImage()
    {
        if (musicPlayer.musicSource.isPlaying)
        {
            playButtonImage.sprite = pauseButtonSprite;
        }
        else
        {
            playButtonImage.sprite = playButtonSprite;
        }
    }

    public void OnLoopToggle(bool isOn)
    {
        musicPlayer.loop = isOn;
        // Saved under the same PlayerPrefs keys that MusicPlayer.Awake reads on the next start.
        PlayerPrefs.SetInt("musicLoop", isOn ? 1 : 0);
    }

    public void OnShuffleToggle(bool isOn)
    {
        musicPlayer.shuffle = isOn;
        PlayerPrefs.SetInt("musicShuffle", isOn ? 1 : 0);
    }

    public void onMusicVolumeChange(float linearVolume)
    {
        musicPlayer.SetMusicVolumeNormalized(linearVolume);
        updateMusicSliderIcon();
    }


    public void onSFXVolumeChange(float linearVolume)
    {
        musicPlayer.SetSFXVolumeNormalized(linearVolume);
        updateSFXSliderIcon();
    }

    public void onMusicSliderIconClicked()
    {
        // Setting the slider value fires onMusicVolumeChange, which mutes through the player and
        // updates the icon.
        musicSlider.value = 0f;
    }

    public void onSFXSliderIconClicked()
    {
        sfxSlider.value = 0f;
    }

    public void updateMusicSliderIcon()
    {
        // A floored volume of -80 dB reads back as 0.0001, so it shows the off icon; values up to
        // 0.5 show the half icon.
        if (musicSlider.value <= 0.0001)
        {
            musicIconImage.sprite = volumeOffSprite;
        }
        else if (musicSlider.value <= 0.5)
        {
            musicIconImage.sprite = volumeHalfSprite;
        }
        else
        {
            musicIconImage.sprite = volumeFullSprite;
        }
    }

    public void updateSFXSliderIcon()
    {
        if (sfxSlider.value <= 0.0001)
        {
            sfxIconImage.sprite = volumeOffSprite;
        }
        else if (sfxSlider.value <= 0.5)
        {
            sfxIconImage.sprite = volumeHalfSprite;
        }
        else
        {
            sfxIconImage.sprite = volumeFullSprite;
        }
    }

    public void SelectTab(int tab)
    {
        // Shows the selector and tab whose index matches and hides the rest; Start uses 0 for
        // music and 1 for ambient, and index 2 also hides the playback controls.
        for (int i = 0; i < selectors.Length; i++)
        {
            bool isSelected = i == tab;
            selectors[i].SetActive(isSelected);
            tabs[i].SetActive(isSelected);
        }

        if (tab == 2)
        {
            musicControls.SetActive(false);
        }
        else
        {
            musicControls.SetActive(true);
        }
    }

    private void LoadMusicTrackNames()
    {
        string data = Resources.Load<TextAsset>("musicTrackNames").text;
        string[] splitData = data.Split('\n');
        musicTrackNames = new Dictionary<string, string>();
        foreach (string pair in splitData)
        {
            // Each line is split at its last '|', so a key may itself contain '|': "a|b|Song" maps
            // the key "a|b" to "Song". Both parts are trimmed, which also drops a trailing '\r'.
            int index = pair.LastIndexOf('|');
            string key = pair.Substring(0, index).Trim();
            string value = pair.Substring(index + 1).Trim();
            // Add throws ArgumentException on a repeated key.
            musicTrackNames.Add(key, value);
        }
    }
}
