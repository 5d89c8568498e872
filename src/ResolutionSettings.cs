/*
 * Builds the resolution and screen-mode menus from the monitor's reported resolutions, and applies
 * the player's choices through Screen.SetResolution. pickAcceptableResList filters the reported
 * list, and updateDropdownList turns it into dropdown options. The index chosen in the dropdown
 * points straight into supportedResolutions. Switching mode rebuilds the list, applies a
 * resolution for the new mode, then rebuilds the dropdown so it highlights the size just applied.
 * Windowed sizes are kept in PlayerPrefs and restored when the player returns to windowed mode.
 */
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

public class ResolutionSettings : MonoBehaviour
{
    public TMP_Dropdown dropdown;
    public TMP_Dropdown fullscreenDropdown;
    public TextMeshProUGUI screenModeText;
    public Sprite selectedButtonSprite;
    public Sprite unselectedButtonSprite;
    public static string[] supportedAspectRatios = new string[] { "4:3", "5:4", "8:5", "16:9", "16:10", "21:9" };
    public static int minWidthResolution = 800;
    /// <summary>
    /// Kept in the same order as the dropdown options, so option i always means
    /// supportedResolutions[i].
    /// </summary>
    List<Resolution> supportedResolutions;
    List<TMP_Dropdown.OptionData> dropdownData;
    Resolution currentPickedRes;
    float currentAR;
    bool isFullScreen;
    bool isNewMonitor;


    private void Awake()
    {
        // Read from Screen before the lists are built, so updateDropdownList can preselect the
        // size already in use.
        isFullScreen = Screen.fullScreen;
        currentPickedRes.width = Screen.width;
        currentPickedRes.height = Screen.height;
        supportedResolutions = pickAcceptableResList();
        // Runs before the listener below is attached, so preselecting the current size here does
        // not call Screen.SetResolution.
        updateDropdownList(supportedResolutions);
        dropdown.onValueChanged.AddListener(SelectNewResolution);
        fullscreenDropdown.onValueChanged.AddListener(SelectNewScreeMode);
        // Set after its listener is attached, so a changed value runs SelectNewScreeMode and fills
        // screenModeText. The toggle it calls does nothing because isFullScreen already matches
        // the screen.
        if (isFullScreen)
            fullscreenDropdown.value = 0;
        else
            fullscreenDropdown.value = 1;
    }

    public static List<Resolution> pickAcceptableResList()
    {
        List<Resolution> acceptableResolutions = new List<Resolution>();
        // Only width and height are copied, so entries that differ only in refresh rate become
        // equal and Distinct keeps one of each. Sizes narrower than minWidthResolution are then
        // dropped.
        Resolution[] picked = Screen.resolutions
            .Select(resolution => new Resolution { width = resolution.width, height = resolution.height })
            .ToArray().Distinct().ToArray().Where(resolution => resolution.width >= minWidthResolution).ToArray();
        // The ratio of the last reported size is always accepted, even if it is not in
        // supportedAspectRatios.
        Resolution currentAspectRatioRes = picked[picked.Length - 1];
        string arString = GetAspectRatio(currentAspectRatioRes.width, currentAspectRatioRes.height);
        foreach (var currentRes in picked)
        {
            string currentRes_AR = GetAspectRatio(currentRes.width, currentRes.height);
            // Example: 1920x1080 reduces to "16:9" and is kept. 1024x600 reduces to "128:75" and
            // is kept only if that is also the last size's ratio.
            if ((arString == currentRes_AR) || (System.Array.IndexOf(supportedAspectRatios, currentRes_AR) != -1))
            {
                acceptableResolutions.Add(currentRes);
            }
        }
        // Reversed so the last reported size becomes index 0, which is the index
        // fullscreenResUpdate applies.
        acceptableResolutions.Reverse();
        return acceptableResolutions;
    }

    void updateDropdownList(List<Resolution> supported)
    {
        dropdown.ClearOptions();
        int activeIndex = 0;
        dropdownData = new List<TMP_Dropdown.OptionData>();
        for (int i = 0; i < supported.Count; i++)
        {
            dropdownData.Add(new TMP_Dropdown.OptionData() { text = $"{supported[i].width}x{supported[i].height}" });
            // If no option matches the current size, activeIndex stays 0 and the first option is
            // shown.
            if (currentPickedRes.width == supported[i].width)
            {
                if (currentPickedRes.height == supported[i].height)
                    activeIndex = i;
            }
        }
        dropdown.AddOptions(dropdownData);
        // Once Awake has attached the listener, assigning value can call SelectNewResolution for
        // the shown index.
        dropdown.value = activeIndex;
    }

    private void fullscreenResUpdate()
    {
        SelectNewResolution(0);
    }

    private void windowedResUpdate()
    {
        // Index 1 (index 0 when only one size is listed) is the default when no windowed size is
        // saved, and is picked after the loop when the saved size is no longer listed.
        int fallback = Mathf.Min(1, supportedResolutions.Count - 1);
        // The fallback entry's size is the default when no windowed size has been saved yet.
        int saved_width = PlayerPrefs.GetInt("Windowed_size_width", supportedResolutions[fallback].width);
        int saved_height = PlayerPrefs.GetInt("Windowed_size_height", supportedResolutions[fallback].height);
        for (int i = 0; i < supportedResolutions.Count; i++)
        {
            if (supportedResolutions[i].width == saved_width)
            {
                if (supportedResolutions[i].height == saved_height)
                {
                    SelectNewResolution(i);
                    return;
                }
            }
        }
        SelectNewResolution(fallback);
    }

    public void SelectNewResolution(int option)
    {
        // Indices outside the list are ignored, so an empty list applies nothing.
        if (option < 0 || option >= supportedResolutions.Count)
            return;
        currentPickedRes = supportedResolutions[option];
        // Only windowed sizes are saved, so windowedResUpdate can restore the last windowed size
        // after a spell in fullscreen.
        if (!isFullScreen)
        {
            PlayerPrefs.SetInt("Windowed_size_width", currentPickedRes.width);
            PlayerPrefs.SetInt("Windowed_size_height", currentPickedRes.height);
        }
        // Always requests a 60 Hz refresh rate, together with the current mode flag.
        Screen.SetResolution(currentPickedRes.width, currentPickedRes.height, isFullScreen, 60);
    }

    public void ToggleFullScreen()
    {
        if (isFullScreen == false)
        {
            // The flag is set before fullscreenResUpdate, so the chosen size is applied in
            // fullscreen and is not saved as the windowed size.
            isFullScreen = true;
            Screen.fullScreen = true;
            supportedResolutions = pickAcceptableResList();
            fullscreenResUpdate();
            // Rebuilt after the size is applied, so the dropdown preselects the new
            // currentPickedRes.
            updateDropdownList(supportedResolutions);
        }
    }

    public void ToggleWindowed()
    {
        if (isFullScreen == true)
        {
            // Cleared before windowedResUpdate, so SelectNewResolution applies the restored size
            // in windowed mode and saves it again.
            isFullScreen = false;
            Screen.fullScreen = false;
            supportedResolutions = pickAcceptableResList();
            windowedResUpdate();
            updateDropdownList(supportedResolutions);
        }
    }

    public void SelectNewScreeMode(int option)
    {
        // Option 0 is fullscreen and any other index is windowed, matching how Awake sets
        // fullscreenDropdown.
        if (option == 0)
        {
            ToggleFullScreen();
            screenModeText.text = "The application is currently in fullscreen mode for an immersive experience. Switch to windowed mode by selecting that option above.";
        }
        else
        {
            ToggleWindowed();
            screenModeText.text = "The application is currently in windowed mode, allowing you to move the application. Switch to fullscreen mode by selecting that option above.";
        }
    }

    public static string GetAspectRatio(int width, int height)
    {
        int divisor = greatestCommonDenominator(width, height);
        int x = width / divisor;
        int y = height / divisor;

        // 8:5 is relabeled, so for example 1280x800 (divisor 160) is reported as "16:10".
        if (x == 8 && y == 5)
        {
            x = 16;
            y = 10;
        }
        return string.Format("{0}:{1}", x, y);
    }

    // We want to find the common factor between the width and height, so we know the 
    // reduced form of the aspect ratio (and so we can compare later)
    static int greatestCommonDenominator(int a, int b)
    {
        // Euclid's method. For 1920 and 1080 the calls go (1920,1080), (1080,1920), (840,1080),
        // (240,840), (120,240), (0,120) and return 120, which gives 16:9.
        return a == 0 ? b : greatestCommonDenominator(b % a, a);
    }

    static int lowestCommonDenominator(int a, int b)
    {
        return a * b / greatestCommonDenominator(a, b);
    }

    public void Refresh()
    {
        supportedResolutions = pickAcceptableResList();
        // In fullscreen only the list is rebuilt. The applied size is left as it is unless
        // updateDropdownList's index assignment triggers the listener.
        if (isFullScreen == false)
        {
            windowedResUpdate();
        }
        updateDropdownList(supportedResolutions);
    }

    public void OnEnable()
    {
        // Rebuilt on every enable, so the options reflect Screen.resolutions at that moment.
        supportedResolutions = pickAcceptableResList();
        updateDropdownList(supportedResolutions);
    }
}
