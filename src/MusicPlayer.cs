/*
 * Plays background music or ambient tracks listed under two Addressables labels, and plays
 * one-shot sound effects on a second source. Volumes, loop, shuffle and track type persist in
 * PlayerPrefs. Awake restores those settings and starts a coroutine that gathers the track keys,
 * announces them and loads track 0. Each load completes into PlayTrack, which releases the
 * previous clip handle and starts playback. Update advances with Next when a started track has
 * stopped unpaused, and Next, Previous and the track list all go through LoadAndPlay; static
 * helpers fade a separate mixer parameter over time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using PlayFab.ClientModels;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.Purchasing;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.Audio;

/// <summary>
/// Handles the music
/// </summary>
/// 

public enum MusicType
{
    MUSIC = 0,
    AMBIENT = 1,
    NONE = 31415
}

[RequireComponent(typeof(AudioSource))]
public class MusicPlayer : MonoBehaviour
{
    public static MusicPlayer instance;

    public AudioSource musicSource;
    public AudioSource sfxSource;

    /// <summary>
    /// Index into whichever clip name list matches BackgroundAudioType. LoadAndPlay sets it before
    /// the clip finishes loading.
    /// </summary>
    [HideInInspector] public int musicTrack = 0;
    public bool isPaused;
    public bool loop;
    public bool shuffle;

    public AudioMixer audioMixer;
    public GameObject musicPlayerUI;
    public GameObject overlay;

    private MusicType backgroundAudioType;

    [HideInInspector] public List<string> musicClipNames;
    [HideInInspector] public List<string> ambientClipNames;

    [SerializeField] private AssetLabelReference cottageMusicAddressableLabel;
    [SerializeField] private AssetLabelReference cottageAmbientAddressableLabel;

    /// <summary>
    /// Handle of the clip now assigned to musicSource; it is released when the next track replaces
    /// it.
    /// </summary>
    AsyncOperationHandle<AudioClip> currentTrackHandle;
    Coroutine fadeCoroutine;

    //events
    public event Action OnMusicTrackChanged;
    public event Action OnMusicLoaded;

    /// <summary>
    /// True once Play has started a clip. Next clears it so Update does not call Next again while
    /// the following load is still pending.
    /// </summary>
    private bool isMusicLoaded;


    public MusicType BackgroundAudioType
    {
        get
        {
            return backgroundAudioType;
        }

        set
        {
            // PlayerPrefs is written only when the value changes; Awake sets the backing field
            // directly, so the restored value is not written back.
            if (value != backgroundAudioType)
            {
                backgroundAudioType = value;
                PlayerPrefs.SetInt("BackgroundAudioType", (int)backgroundAudioType);
            }
        }
    }

    /// <summary>
    /// Ensures singleton
    /// </summary>
    private void Awake()
    {
        // When the scene holds any other MusicPlayer, this copy destroys itself before registering
        // listeners or loading anything.
        if (FindObjectsOfType<MusicPlayer>().Length != 1)
        {
            Destroy(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);

        instance = this;

        // Stored values are decibels; the default of 0 dB reads back as full volume 1 through
        // GetMusicVolumeNormalized.
        audioMixer.SetFloat("MusicPlayerVolume", PlayerPrefs.GetFloat("MusicPlayerVolume", 0f));
        audioMixer.SetFloat("SFXPlayerVolume", PlayerPrefs.GetFloat("SFXPlayerVolume", 0f));
        // The default of 0 selects MusicType.MUSIC.
        backgroundAudioType = (MusicType)(PlayerPrefs.GetInt("BackgroundAudioType", 0));

        loop = PlayerPrefs.GetInt("musicLoop", 0) == 1 ? true : false;
        shuffle = PlayerPrefs.GetInt("musicShuffle", 0) == 1 ? true : false;

        EventManager.instance.AddEventListener("onLoginSuccessful", onLoginSuccessful);
        EventManager.instance.AddEventListener("onLogoutSuccessful", onLogoutSuccessful);

        musicClipNames = new List<string>();
        ambientClipNames = new List<string>();

        StartCoroutine(LoadMusicTracks());
    }

    IEnumerator LoadMusicTracks()
    {
        // Both location lookups start before either is awaited, so they run side by side.
        AsyncOperationHandle<IList<IResourceLocation>> musicOperationHandle = Addressables.LoadResourceLocationsAsync(cottageMusicAddressableLabel);
        AsyncOperationHandle<IList<IResourceLocation>> ambientOperationHandle = Addressables.LoadResourceLocationsAsync(cottageAmbientAddressableLabel);
        yield return musicOperationHandle;
        yield return ambientOperationHandle;

        // Track order follows the returned locations, and indices into these lists are what
        // LoadAndPlay, Next, Previous and the UI buttons use.
        foreach (IResourceLocation resourceLocation in musicOperationHandle.Result)
        {
            musicClipNames.Add(resourceLocation.PrimaryKey);
        }

        foreach (IResourceLocation resourceLocation in ambientOperationHandle.Result)
        {
            ambientClipNames.Add(resourceLocation.PrimaryKey);
        }

        // Raised before the first load so listeners can build their track lists before
        // OnMusicTrackChanged highlights one.
        OnMusicLoaded?.Invoke();
        LoadAndPlay(0);
    }

    /// <summary>
    /// unpauses music -> will play music if it gets stopped
    /// </summary>
    public void Play()
    {
        isPaused = false;
        if (!musicSource.isPlaying)
        {
            // Marks a track as started so Update will advance to the next one when this clip ends.
            isMusicLoaded = true;
            musicSource.Play();
            musicPlayerUI.GetComponent<MusicPlayerUIElement>().TogglePlayButtonImage();
        }
    }

    /// <summary>
    /// Plays the addressables AudioClip asynchronously. Meant to be used as a callback
    /// for Addressables.LoadAssetAsync
    /// </summary>
    /// <param name="obj">The AsyncOperationHandle objecty that gets automaically passed into the callback</param>
    public void PlayTrack(AsyncOperationHandle<AudioClip> obj)
    {
        // A failed load (no clip, e.g. the empty key of NONE) leaves the current track as it is and
        // is not marked loaded, so Update does not ask for the next track again and again.
        if (obj.Result == null)
        {
            return;
        }
        // Skips the release for a handle that was never assigned, such as the default value held
        // before the first track.
        if (currentTrackHandle.DebugName != "InvalidHandle")
        {
            Addressables.Release(currentTrackHandle);
        }
        currentTrackHandle = obj;
        musicSource.clip = obj.Result;
        OnMusicTrackChanged?.Invoke();
        Play();

    }

    /// <summary>
    /// Plays the addressables AudioClip on the SFX player asynchronously. Meant to be used as a callback
    /// for Addressables.LoadAssetAsync
    /// </summary>
    /// <param name="obj">The AsyncOperationHandle objecty that gets automaically passed into the callback</param>
    public void PlaySFX(AsyncOperationHandle<AudioClip> obj)
    {
        if (obj.Result != null)
        {
            sfxSource.PlayOneShot(obj.Result);
        }
    }

    /// <summary>
    /// Plays a local audio clip on the SFX player.
    /// </summary>
    /// <param name="clip">The clip that you want to play</param>
    public void PlaySFX(AudioClip clip)
    {
        sfxSource.PlayOneShot(clip);
    }

    public void LoadAndPlay(int selectedTrackIndex)
    {
        string trackName = "";
        musicTrack = selectedTrackIndex;
        // selectedTrackIndex must lie within the list for the current type; otherwise the List
        // indexer throws ArgumentOutOfRangeException.
        if (backgroundAudioType == MusicType.MUSIC)
        {
            trackName = musicClipNames[musicTrack];
        }
        else if (backgroundAudioType == MusicType.AMBIENT)
        {
            trackName = ambientClipNames[musicTrack];
        }

        Addressables.LoadAssetAsync<AudioClip>(trackName).Completed += PlayTrack;
    }


    public void LoadAndPlaySFX(AssetReference sfx)
    {
        // The clip plays once through PlaySFX when loading completes; a null result plays nothing.
        Addressables.LoadAssetAsync<AudioClip>(sfx).Completed += PlaySFX;
    }


    /// <summary>
    /// pauses the music
    /// </summary>
    public void Pause()
    {
        isPaused = true;
        if (musicSource.isPlaying)
        {
            musicSource.Pause();
        }
    }

    /// <summary>
    /// stops the music
    /// </summary>
    public void Stop()
    {
        isPaused = true;
        if (musicSource.isPlaying)
        {
            musicSource.Stop();
        }
    }

    /// <summary>
    /// plays music if it's not playing, pauses if it is playing
    /// </summary>
    public void TogglePlay()
    {

        if (!musicSource.isPlaying)
        {
            Play();
        }
        else
        {
            Pause();
        }
    }

    /// <summary>
    /// goes to the next track loaded in the music player
    /// </summary>
    public void Next()
    {
        isMusicLoaded = false;

        // With loop on, the current index is kept, so stopping and reloading replays the same
        // track from the start.
        if (loop)
        {
            musicSource.Stop();
        }
        else if (shuffle)
        {
            int nextMusicTrack = 0;
            if (backgroundAudioType == MusicType.MUSIC)
            {
                do
                {
                    // Draws until the index differs from the current one. With a single track the
                    // while condition fails after one draw, so index 0 is accepted.
                    nextMusicTrack = UnityEngine.Random.Range(0, musicClipNames.Count);
                    if (nextMusicTrack != musicTrack)
                    {
                        break;
                    }

                } while (musicClipNames.Count > 1);

            }
            else if (backgroundAudioType == MusicType.AMBIENT)
            {
                do
                {
                    nextMusicTrack = UnityEngine.Random.Range(0, ambientClipNames.Count);

                } while (nextMusicTrack == musicTrack && ambientClipNames.Count > 1);

            }

            musicTrack = nextMusicTrack;
        }
        else
        {
            if (backgroundAudioType == MusicType.MUSIC)
            {
                // Wraps around: track 4 of 5 gives (4 + 1) % 5 = 0.
                musicTrack = (musicTrack + 1) % musicClipNames.Count;
            }
            else if (backgroundAudioType == MusicType.AMBIENT)
            {
                musicTrack = (musicTrack + 1) % ambientClipNames.Count;
            }

        }

        LoadAndPlay(musicTrack);
    }

    /// <summary>
    /// goes to the previous track loaded in the music player
    /// </summary>
    public void Previous()
    {
        if (loop)
        {
            musicSource.Stop();
        }
        else
        {
            if (backgroundAudioType == MusicType.MUSIC)
            {
                // Adding Count before the modulo keeps the result non-negative: track 0 of 5 gives
                // (0 + 5 - 1) % 5 = 4.
                musicTrack = (musicTrack + musicClipNames.Count - 1) % musicClipNames.Count;
            }
            else if (backgroundAudioType == MusicType.AMBIENT)
            {
                musicTrack = (musicTrack + ambientClipNames.Count - 1) % ambientClipNames.Count;
            }
        }


        LoadAndPlay(musicTrack);

    }

    public void SetMusicVolumeNormalized(float linearVolume)
    {
        linearVolume = Mathf.Clamp01(linearVolume);
        // Converts linear gain to decibels with a -80 dB floor. For example, 0.5 gives about -6.02
        // dB, while 0 gives negative infinity from Log10, which the floor turns into -80.
        float decibels = Mathf.Max(-80f, 20f * Mathf.Log10(linearVolume));
        audioMixer.SetFloat("MusicPlayerVolume", decibels);
        PlayerPrefs.SetFloat("MusicPlayerVolume", decibels);

    }

    public float GetMusicVolumeNormalized()
    {
        float volume;
        if (audioMixer.GetFloat("MusicPlayerVolume", out volume))
        {
            // This is the inverse of the setter: -6.02 dB gives about 0.5, and the -80 dB floor
            // gives 0.0001.
            return Mathf.Pow(10f, volume / 20f);
        }
        return 0f;
    }

    public void SetSFXVolumeNormalized(float linearVolume)
    {
        linearVolume = Mathf.Clamp01(linearVolume);
        float decibels = Mathf.Max(-80f, 20f * Mathf.Log10(linearVolume));
        audioMixer.SetFloat("SFXPlayerVolume", decibels);
        PlayerPrefs.SetFloat("SFXPlayerVolume", decibels);
    }

    public float GetSFXVolumeNormalized()
    {
        float volume;
        if (audioMixer.GetFloat("SFXPlayerVolume", out volume))
        {
            return Mathf.Pow(10f, volume / 20f);
        }
        return 0f;
    }

    private void Update()
    {
        // Next runs automatically only after a clip has started and then stopped by itself; Pause
        // and Stop set isPaused, so they do not trigger it.
        if (isMusicLoaded && !musicSource.isPlaying && !isPaused)
        {
            Next();
        }
    }

    /// <summary>
    /// The panel and overlay are shown and hidden together, based on whether the panel is active in
    /// the hierarchy.
    /// </summary>
    public void ToggleMusicPlayerUI()
    {
        if (musicPlayerUI.activeInHierarchy)
        {
            musicPlayerUI.SetActive(false);
            overlay.SetActive(false);
        }
        else
        {
            musicPlayerUI.SetActive(true);
            overlay.SetActive(true);
        }
    }

    public static void FadeOutMusicPlayerVolume(float time)
    {
        if (instance != null)
        {
            // A running fade is stopped first so two coroutines never write the same parameter at
            // once.
            if (instance.fadeCoroutine != null)
            {
                instance.StopCoroutine(instance.fadeCoroutine);
            }
            instance.fadeCoroutine = instance.StartCoroutine(FadeNormalizationFilter(instance.audioMixer, "MusicPlayerScriptedVolumeControl", time, 0));
        }
    }

    public static void FadeInMusicPlayerVolume(float time)
    {
        if (instance != null)
        {
            if (instance.fadeCoroutine != null)
            {
                instance.StopCoroutine(instance.fadeCoroutine);
            }
            instance.fadeCoroutine = instance.StartCoroutine(FadeNormalizationFilter(instance.audioMixer, "MusicPlayerScriptedVolumeControl", time, 1));
        }
    }

    /// <summary>
    /// Tweens an exposed mixer parameter once per frame from its current value to the target over
    /// fadeTime seconds. It ends without any change when the mixer is null or the parameter cannot
    /// be read.
    /// </summary>
    public static IEnumerator FadeNormalizationFilter(AudioMixer mixer, string audioParam, float fadeTime, float targetNormalization)
    {
        if (mixer == null)
        {
            yield break;
        }

        float initialNormalization;
        if (!mixer.GetFloat(audioParam, out initialNormalization))
        {
            yield break;
        }

        float currentTime = 0;

        while (currentTime < fadeTime)
        {
            currentTime += Time.deltaTime;
            // For example, fading from 1 to 0 over 2 seconds gives 0.75 at 0.5 seconds; Lerp
            // clamps t, so an overshooting last frame still lands on the target.
            float newValue = Mathf.Lerp(initialNormalization, targetNormalization, (currentTime / fadeTime));
            mixer.SetFloat(audioParam, newValue);
            yield return null;
        }

        // Sets the exact target; this is the only write when fadeTime is 0 or less, since the loop
        // is then skipped.
        mixer.SetFloat(audioParam, targetNormalization);
    }


    private void onLoginSuccessful(object e)
    {
        Play();
    }

    /// <summary>
    /// Hides the panel and overlay and stops playback; Stop sets isPaused, so Update does not move
    /// on to the next track.
    /// </summary>
    private void onLogoutSuccessful(object e)
    {
        //Hide UI
        musicPlayerUI.SetActive(false);
        overlay.SetActive(false);

        //Stop Music
        Stop();
    }
}
