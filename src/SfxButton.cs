/*
 * Toggles sound effects through audio mixer snapshots, storing the choice in PlayerPrefs and
 * updating the button icon.
 */
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public class SfxButton : MonoBehaviour
{
    private static bool IsOn
    {
        // A missing key defaults to on; any stored value other than 1 reads as off.
        get { return PlayerPrefs.GetInt("Sfx", 1) == 1; }
        set { PlayerPrefs.SetInt("Sfx", value ? 1 : 0); }
    }

    [System.Serializable]
    public class State
    {
        public AudioMixerSnapshot snapshot;
        public Sprite sprite;
    }

    public Image icon;
    public State sfxOn;
    public State sfxOff;

    private void Start()
    {
        UpdateState();
    }

    public void ChangeState()
    {
        IsOn = !IsOn;
        UpdateState();
    }

    private void UpdateState()
    {
        var state = IsOn ? sfxOn : sfxOff;
        // A transition time of 0 switches to the snapshot at once.
        state.snapshot.TransitionTo(0);

        if (icon)
        {
            icon.sprite = state.sprite;
        }
    }
}
