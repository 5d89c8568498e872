/*
 * Owns the settings menu for the whole game. At startup it keeps a single persistent instance,
 * builds the desktop or mobile menu under itself, and shows or hides that menu together with the
 * overlay. The Escape key and settings buttons toggle it. A "logout" event goes through a confirm
 * modal that wipes saved data and then loads the login scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/**
    The SettingsManager class is responsible for handling the code for activating/deactivating the settings menu.
    It uses a singleton object to keep things global. Other classes can use that object to dispatch toggle events,
    or even use the functions to toggle it directly
*/
public class SettingsManager : MonoBehaviour {
    public GameObject overlay;
    public GameObject desktopSettingsMenu;
    public GameObject mobileSettingsMenu;
    public ConfirmModal logoutModal;
    GameObject settingsMenu;
    private static SettingsManager settingsManager;

    /// <summary>
    /// Found with FindObjectOfType on first use and then cached; this is null if no SettingsManager
    /// exists in the loaded scenes.
    /// </summary>
    public static SettingsManager instance {
        get {
            if (!settingsManager) {
                settingsManager = FindObjectOfType(typeof(SettingsManager)) as SettingsManager;
            }
            return settingsManager;
        }
    }

    private void Awake() {
        // A SettingsManager that wakes while another already exists destroys itself, so only a
        // lone instance initializes and persists across scene loads.
        if (FindObjectsOfType<SettingsManager>().Length != 1) {
            Destroy(gameObject);
            return;
        }
        init();
        DontDestroyOnLoad(gameObject);
    }

    private void init() {
        overlay.SetActive(false);
        GameObject settingsMenuPrefab;
        if(SystemInfo.deviceType == DeviceType.Handheld) {
            settingsMenuPrefab = mobileSettingsMenu;
        } else {
            settingsMenuPrefab = desktopSettingsMenu;
        }
        // Created as a child with worldPositionStays false so it takes the manager's transform,
        // then initialized and left hidden until first shown.
        settingsMenu = Instantiate(settingsMenuPrefab, transform, false);
        settingsMenu.GetComponent<SettingsMenu>()?.Init();
        settingsMenu.SetActive(false);
        // Registered once, for the lifetime of the persistent instance.
        EventManager.instance.AddEventListener("logout", Logout);
    }

    private void Update() {
        if (Input.GetKeyDown(KeyCode.Escape)) {
            ToggleSettingsMenu();
        }
    }

    public void ShowSettingsMenu() {
        overlay.SetActive(true);
        settingsMenu.SetActive(true);
    }

    public void HideSettingsMenu() {
        overlay.SetActive(false);
        settingsMenu.SetActive(false);
    }

    public void ToggleSettingsMenu() {
        // The direction depends on activeInHierarchy, so the menu counts as hidden whenever a
        // parent is inactive.
        if (settingsMenu.activeInHierarchy) {
            HideSettingsMenu();
        } else {
            ShowSettingsMenu();
        }
    }

    public void Logout(object e) {
        HideSettingsMenu();
        logoutModal.SetupModal(() => {
            // The windowed size is read before DeleteAll and written back afterwards, so logout
            // clears every other preference but keeps the window size. A value of -1 marks a
            // missing entry, and both entries must exist to be restored.
            int prevWindowWidth = PlayerPrefs.GetInt("Windowed_size_width", -1);
            int prevWindowHeight = PlayerPrefs.GetInt("Windowed_size_height", -1);
            PlayerPrefs.DeleteAll();
            SaveData.ClearSaveData();
            if(prevWindowWidth != -1 && prevWindowHeight != -1) {
                PlayerPrefs.SetInt("Windowed_size_width", prevWindowWidth);
                PlayerPrefs.SetInt("Windowed_size_height", prevWindowHeight);
            }

            // Dispatched before the scene load so that listeners can hide the account button and
            // disable the logout buttons.
            EventManager.instance.DispatchEvent("onLogoutSuccessful", new EmptyEvent());
            SceneManager.LoadScene("LoginScene");
        }, () => {
            // Cancelling reopens the settings menu that was hidden when the modal opened.
            ShowSettingsMenu();
        });
        logoutModal.showModal();
    }
}
