/*
 * Drives the account and settings panel. Each time the panel is enabled it refreshes the account
 * text and opens the first tab. Init subscribes to login and logout events so that the account
 * navigation button and the logout buttons follow the signed-in state. Link buttons open external
 * pages, and editing the display name swaps two panels. Close and logout requests go back through
 * SettingsManager and the event system.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/**
    The SettingsMenu class is responsible for the GameObject in charge of the account page.
*/
public class SettingsMenu : MonoBehaviour {
    public TextMeshProUGUI playerName;
    public TextMeshProUGUI playfabID;
    public TextMeshProUGUI cottageDate;
    public TextMeshProUGUI version;
    public GameObject[] selectors;
    public GameObject[] tabs;
    public GameObject accountMenu;
    public GameObject displayNameMenu;
    public GameObject accountNavButton;
    public Button[] logoutButtons;

    private void OnEnable() {
        UpdateAccountPageText();
        SelectTab(0);
    }
    public void UpdateAccountPageText() {
        // A null or empty value is shown as "---".
        playerName.text = String.IsNullOrEmpty(SaveData.playerDisplayName) ? "---" : SaveData.playerDisplayName;
        playfabID.text = String.IsNullOrEmpty(SaveData.playFabID) ? "---" : SaveData.playFabID ;
        // The created date is gated on playFabID, so createdDate must hold a value whenever an ID
        // is set, because .Value is read directly.
        cottageDate.text = String.IsNullOrEmpty(SaveData.playFabID) ? "---" : SaveData.createdDate.Value.ToShortDateString();
        version.text = Application.version;
    }

    public void Init() {
        // Login and logout each get two listeners; the check below sets the starting state for a
        // player who was already signed in before Init ran.
        EventManager.instance.AddEventListener("onLoginSuccessful", ShowAccountButton);
        EventManager.instance.AddEventListener("onLoginSuccessful", EnableLogoutButtons);
        EventManager.instance.AddEventListener("onLogoutSuccessful", HideAccountButton);
        EventManager.instance.AddEventListener("onLogoutSuccessful", DisableLogoutButtons);

        if(String.IsNullOrEmpty(SaveData.playFabID)) {
            HideAccountButton();
            DisableLogoutButtons();
        } else {
            ShowAccountButton();
            EnableLogoutButtons();
        }
    }

    /// <summary>
    /// The object parameter lets these methods act as event listeners; it is ignored, and its
    /// default allows direct calls.
    /// </summary>
    public void ShowAccountButton(object e = null) {
        accountNavButton?.SetActive(true);
    }

    public void HideAccountButton(object e = null) {
        accountNavButton?.SetActive(false);
    }

    public void EnableLogoutButtons(object e = null) {
        foreach (Button button in logoutButtons) {
            button.interactable = true;
        }
    }

    public void DisableLogoutButtons(object e = null) {
        foreach (Button button in logoutButtons) {
            button.interactable = false;
        }
    }

    public void onHelpClicked() {
        Application.OpenURL("https://www.greetings-maker.example/faq/?section=2");
    }

    public void onJLLinkClicked() {
        Application.OpenURL("https://www.greetings-maker.example/");
    }

    public void onSendAsGiftClicked() {
        Application.OpenURL("https://www.greetings-maker.example/cottage");
    }

    public void onTermsClicked() {
        Application.OpenURL("https://www.greetings-maker.example/terms.asp");
    }

    public void onPrivacyPolicyClicked() {
        Application.OpenURL("https://www.greetings-maker.example/privacy.asp");
    }

    public void onExpansionsClicked() {
        Debug.Log("Expansions Clicked");
    }
    
    public void onEditDisplayNameClicked() {
        accountMenu.SetActive(false);
        displayNameMenu.SetActive(true);
    }
    
    public void onDisplayNameBackClicked() {
        accountMenu.SetActive(true);
        displayNameMenu.SetActive(false);
        // Refreshed on return so that a display name changed in the other panel shows immediately.
        UpdateAccountPageText();
    }

    public void onCopyPlayfabIDClicked() {
        // Puts the ID on the system clipboard.
        GUIUtility.systemCopyBuffer = SaveData.playFabID;
    }

    public void SelectTab(int tab) {
        // Indexes tabs with the same i as selectors, so tabs needs at least as many entries as
        // selectors. For example, SelectTab(1) with three tabs activates only selector 1 and tab
        // 1, and an out-of-range index hides them all.
        for (int i = 0; i < selectors.Length; i++) {
            bool value = i == tab;
            selectors[i].SetActive(value);
            tabs[i].SetActive(value);
        }
    }

    public void closeSettingsMenu() {
        SettingsManager.instance.HideSettingsMenu();
    }

    public void logout() {
        // Handled by SettingsManager.Logout, which hides this menu and asks the player for
        // confirmation.
        EventManager.instance.DispatchEvent("logout", new EmptyEvent());
    }

    public void quit() {
        Application.Quit();
    }
}
