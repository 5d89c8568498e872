/*
 * Forwards a click to the shared SettingsManager, which shows the menu if hidden and hides it if
 * shown.
 */
using UnityEngine;

public class SettingsButton : MonoBehaviour {
    public void onClick() {
        SettingsManager.instance.ToggleSettingsMenu();
    }
}
